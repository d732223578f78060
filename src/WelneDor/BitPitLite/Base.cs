/*
 * Sinks one unit from its start over 1/SinkSpeed seconds, which is ten seconds at 0.1. When t
 * reaches 1, it destroys each Block on the line from x -16.5 to 16.5 at the start height and snaps
 * back up.
 */
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace WelneDor.BitPitLite
{
	public class Base : MonoBehaviour
	{
		public float SinkSpeed = 0.1f;

		private Vector2 start;
		private float t;
		
		private void Start()
		{
			start = transform.position;
		}

		private void Update()
		{
			t = Mathf.Min(1f, t + SinkSpeed * Time.deltaTime);
			if(t == 1f)
			{
				// Check for blocks
				var blocks = Physics2D.LinecastAll(new Vector2(-16.5f, start.y), new Vector2(16.5f, start.y));
				foreach(var b in blocks)
				{
					// Kill block
					if(b.collider && b.collider.GetComponent<Block>())
					{
						Destroy(b.collider.gameObject);
					}
				}

				t = 0f;
			}
			
			transform.position = Vector2.Lerp(start, start + Vector2.down, t);
		}
	}
}
