/*
 * A block that breaks instead of carrying weight. It kills itself when a player or another block
 * touching its trigger comes within one unit of its centre, or when it falls below y -15; each
 * kill adds score and returns it to the "Blocks" pool. The break overlay gets a random quarter
 * turn on each spawn.
 */
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace WelneDor.BitPit
{
	public class FakeBlock : Block 
	{
        [SoundGroup]
        public string SpawnSound;
        [SoundGroup]
        public string LandedSound;
        [SoundGroup]
        public string BreakSound;

        public ParticleSystem BreakEffect;

        public Transform Break;

        private bool dying;

        private void OnSpawned()
        {
            dying = false;
            float[] vals = new float[] { 0, 90, 180, 270 };
            // Random.Range with int arguments leaves out the maximum, so the index is 0 to 3.
            Break.eulerAngles = new Vector3(0, 0, vals[Random.Range(0, 4)]);
            MasterAudio.PlaySoundAndForget(SpawnSound);
        }

        private void OnDespawned()
        {
            Spawner.Instance.SpawnedBlocks.Remove(this);
        }

        public override void Kill(GameObject source)
        {
            if (!dying)
            {
                dying = true;

                PitController.Instance.AddScore(Score);

                // A kill from the Base still scores, but skips the break sound and particles.
                if (source != Base.Instance.gameObject)
                {
                    MasterAudio.PlaySoundAndForget(BreakSound);
                    PoolManager.Pools["Particles"].Spawn(BreakEffect, Pos, Quaternion.identity);
                }

                PoolManager.Pools["Blocks"].Despawn(transform);
            }
        }

        public override void Landed()
        {
            MasterAudio.PlaySoundAndForget(LandedSound);
        }

        private void Update()
        {
            // Below -15 the block removes itself rather than falling forever.
            if(Y < -15)
            {
                Kill(gameObject);
            }
        }

        private void OnTriggerStay2D(Collider2D c)
        {
            var p = c.GetComponent<Player>();
            var b = c.GetComponent<Block>();
            if(p || b)
            {
                // Touching the trigger is not enough on its own; the centres must be within 1, as
                // when a block rests directly on top.
                if (Vector2.Distance(Pos, c.transform.position) <= 1f)
                {
                    Kill(gameObject);
                }
            }
        }
	}
}
