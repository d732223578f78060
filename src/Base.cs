/*
 * Lowers this object by one unit over a period that depends on score, pit width and how full the
 * spawner is. When the full unit is reached, it kills each block on its starting line and snaps
 * back up. Instance is exposed so that blocks can tell when a kill came from here.
 */
using UnityEngine;

namespace WelneDor.BitPit
{
	public class Base : MonoBehaviour 
	{
        public static Base Instance { get; set; }
        public float BlocksMod { get; private set; }

        public float WidthMod = 1f;
		public Vector2[] SinkSpeeds;
		public Vector2 BlockCountMod;

		private Vector2 start;
		private float t;
		
        private void Awake()
        {
            Instance = this;
        }

        private void Start()
		{
			start = transform.position;
		}

		private void Update()
		{
			float sinkSpeed = 0;

			// Entries are checked in order, and the y of the first entry whose x is at least the
			// score is used; with (100,0.1),(500,0.2) and score 250 the speed is 0.2, and if none
			// match it stays 0.
			foreach(var i in SinkSpeeds)
			{
				if(MasterController.Score <= i.x)
				{
					sinkSpeed = i.y;
					break;
				}
			}

			// With WidthMod 1, a pit 30 wide gives 1 and a pit 15 wide gives 2, so narrower pits
			// sink faster.
			float widthmod = 30f / MasterController.PitWidth * WidthMod;

            // The fill fraction is spawned blocks over PitWidth times (ColumnLimit - 1);
            // Mathf.Lerp clamps it to 0..1.
            float blocksmod = Mathf.Lerp(BlockCountMod.x, BlockCountMod.y, (float)Spawner.Instance.SpawnedBlocks.Count / (MasterController.PitWidth * (Spawner.Instance.ColumnLimit - 1)));
            BlocksMod = blocksmod;

			sinkSpeed *= widthmod;
			sinkSpeed *= blocksmod;

			t = Mathf.Min(1, t + sinkSpeed * Time.deltaTime);

			if(t == 1)
			{
				var hits = Physics2D.LinecastAll(new Vector2(-16.5f, start.y), new Vector2(16.5f, start.y));
				foreach(var i in hits)
				{
					var b = i.collider.GetComponent<Block>();
					b.Kill(gameObject);
				}
				t = 0;
			}

			transform.position = Vector2.Lerp(start, start + Vector2.down, t);
		}
	}
}
