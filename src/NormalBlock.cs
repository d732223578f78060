/*
 * A pooled pit block that plays sounds when spawned and when landing. When killed, it awards its
 * Score through PitController and despawns into the "Blocks" pool. Despawning also removes it from
 * Spawner's list of live blocks.
 */
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityEngine;

namespace WelneDor.BitPit
{
    public class NormalBlock : Block
    {
        [SoundGroup]
        public string SpawnSound;
        [SoundGroup]
        public string LandedSound;
        [SoundGroup]
        public string BreakSound;

        public ParticleSystem BreakEffect;

        /// <summary>
        /// Reset in OnSpawned because pooled blocks are reused; it stops a second Kill before
        /// despawning from scoring twice.
        /// </summary>
        private bool dying;

        private void OnSpawned()
        {
            dying = false;
            MasterAudio.PlaySoundAndForget(SpawnSound);
        }

        private void OnDespawned()
        {
            Spawner.Instance.SpawnedBlocks.Remove(this);
        }

        /// <summary>
        /// A kill whose source is the Base object still scores and despawns, but skips the break
        /// sound and particles.
        /// </summary>
        public override void Kill(GameObject source)
        {
            if (!dying)
            {
                // Give score
                PitController.Instance.AddScore(Score);

                // Mark the block as dying
                dying = true;

                // If it wasn't killed by the pit and the pit only
                if (source != Base.Instance.gameObject)
                {
                    // Play a sound
                    MasterAudio.PlaySoundAndForget(BreakSound);

                    // Show the break effect
                    PoolManager.Pools["Particles"].Spawn(BreakEffect, Pos, Quaternion.identity);
                }
 
                // Despawn
                PoolManager.Pools["Blocks"].Despawn(transform);
            }
        }

        public override void Landed()
        {
            MasterAudio.PlaySoundAndForget(LandedSound);
        }
    }
}
