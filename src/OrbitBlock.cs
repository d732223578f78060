/*
 * A pooled pit block with the same score, sound and despawn handling as NormalBlock. It adds an
 * orbit animation whose speed and direction are drawn on each spawn. After Landed has been called,
 * any Player entering its trigger is marked for kill. Both flags are reset on spawn because pooled
 * blocks are reused.
 */
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityEngine;

namespace WelneDor.BitPit
{
    public class OrbitBlock : Block
    {
        [SoundGroup]
        public string SpawnSound;
        [SoundGroup]
        public string LandedSound;
        [SoundGroup]
        public string BreakSound;

        public ParticleSystem BreakEffect;
        public Animator Anim;
        public Vector2 OrbitSpeed;

        private bool dying;
        /// <summary>
        /// Set only by Landed, so the orbit cannot harm players while the block is still falling.
        /// </summary>
        private bool landed;

        private void OnSpawned()
        {
            // Magnitude is drawn from OrbitSpeed.x to OrbitSpeed.y and the sign from a coin flip:
            // OrbitSpeed (1, 3) can give, say, -2.4, which spins the orbit the other way.
            Anim.SetFloat("Speed", (Random.value >= 0.5f ? -1f : 1f) * Random.Range(OrbitSpeed.x, OrbitSpeed.y));
            dying = false;
            landed = false;
            MasterAudio.PlaySoundAndForget(SpawnSound);
        }

        private void OnDespawned()
        {
            Spawner.Instance.SpawnedBlocks.Remove(this);
        }

        private void OnTriggerEnter2D(Collider2D c)
        {
            if (landed)
            {
                // Mark the player for kill
                Player p = c.GetComponent<Player>();
                // Colliders without a Player component, such as other blocks, are ignored.
                if (p)
                    p.MarkForKill();
            }
        }

        public override void Kill(GameObject source)
        {
            // dying is set before scoring, so any later Kill on this spawn does nothing until
            // OnSpawned resets it.
            if (!dying)
            {
                // Mark the block as dying
                dying = true;

                // Give score
                PitController.Instance.AddScore(Score);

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
            // Landing both arms the trigger check and plays the landing sound.
            landed = true;
            MasterAudio.PlaySoundAndForget(LandedSound);
        }
    }
}
