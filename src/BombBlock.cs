/*
 * A block that arms when a Player enters its trigger, counts down with faster blinking and a
 * growing fill sprite, and then explodes. The explosion kills the blocks in a square around it,
 * marks players in that square for kill, adds score, shakes the camera and returns the bomb to the
 * "Blocks" pool. A kill whose source is the Base skips the explosion and only scores and despawns.
 * The dying flag stops the chained Kill calls between nearby bombs from running twice.
 */
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace WelneDor.BitPit
{
	public class BombBlock : Block 
	{
        [SoundGroup]
        public string SpawnSound;
        [SoundGroup]
        public string LandedSound;
        [SoundGroup]
        public string ExplosionSound;
        [SoundGroup]
        public string TriggerSound;

        public Transform FillSprite;
        public Transform RangeSprite;
        public ParticleSystem Explosion;

        public float TimeToExplosion = 3;
        public float Range = 3;
        public float Blinkspeed = 5;
        public Vector4 ExplosionShake;

        public Animator Anim;

        private bool dying;
        private bool triggered;
        private float timer;

        /// <summary>
        /// Pooled instances are reused, so each spawn resets the bomb to unarmed, with no fill and
        /// the range sprite hidden until it lands.
        /// </summary>
        private void OnSpawned()
        {
            dying = false;
            RangeSprite.gameObject.SetActive(false);
            triggered = false;
            timer = 0;

            FillSprite.localScale = Vector3.zero;
            RangeSprite.localScale = Vector3.one * Range;

            MasterAudio.PlaySoundAndForget(SpawnSound);
            Anim.SetTrigger("Idle");
            Anim.SetFloat("Speed", 1f);
        }

        private void OnDespawned()
        {
            Spawner.Instance.SpawnedBlocks.Remove(this);
        }

        private void Update()
        {
            if(triggered)
            {
                // timer runs from TimeToExplosion down to 0, so the ratio goes from 1 to 0. Blink
                // speed climbs from 1 to Blinkspeed and the fill grows from 0 to 0.75.
                Anim.SetFloat("Speed", Mathf.Lerp(Blinkspeed, 1f, timer / TimeToExplosion));
                timer = Mathf.Max(0, timer - Time.deltaTime);
                FillSprite.localScale = Vector2.Lerp(Vector2.one * 0.75f, Vector2.zero, timer / TimeToExplosion);

                if (timer == 0)
                {
                    Kill(gameObject);
                }
            }
        }

        public override void Kill(GameObject source)
        {
            // dying is set before any neighbour is killed, so if another bomb in range calls Kill
            // back on this one, that call returns at once.
            if (!dying)
            {
                dying = true;

                PitController.Instance.AddScore(Score);

                if (source != Base.Instance.gameObject)
                {
                    MasterAudio.PlaySoundAndForget(ExplosionSound);
                    PoolManager.Pools["Particles"].Spawn(Explosion, Pos, Quaternion.identity);

                	float range = Range - 0.1f;
                    // The square is Range - 0.1 wide and centred on the block; with Range 3 it
                    // reaches 1.45 in each direction.
                    var hit = Physics2D.OverlapAreaAll(new Vector2(X - range / 2, Y + range / 2), new Vector2(X + range / 2, Y - range / 2));
                    int bonus = 0;

                    foreach (var i in hit)
                    {
                        var b = i.GetComponent<Block>();

                        // The overlap also returns this bomb's own collider, and the b != this
                        // check skips it.
                        if (b && b != this)
                        {
                            b.Kill(gameObject);
                            // Each block caught in the blast adds 5 to the bonus.
                            bonus += 5;
                        }
                        else
                        {
                            var p = i.GetComponent<Player>();
                            if (p)
                                p.MarkForKill();
                        }
                    }

                    PitController.Instance.AddScore(Score + bonus);

                    CameraController.Shake(ExplosionShake, ExplosionShake.w);
                }

                PoolManager.Pools["Blocks"].Despawn(transform);
            }
        }

        public override void Landed()
        {
            MasterAudio.PlaySoundAndForget(LandedSound);
            RangeSprite.gameObject.SetActive(true);
        }

        private void OnTriggerEnter2D(Collider2D c)
        {
            var p = c.GetComponent<Player>();
            if (!triggered && p)
            {
                Anim.SetTrigger("Triggered");
                triggered = true;
                // Later entries are ignored once armed, so a second player does not restart the
                // countdown.
                timer = TimeToExplosion;
                MasterAudio.PlaySoundAndForget(TriggerSound);
            }
        }
    }
}
