/*
 * Moves a Block down each frame once a grace delay ends. While it falls it crushes players below
 * it; it stops on any block underneath and reports the first landing. It also stretches a trail to
 * match fall speed and kills the block once it reaches either pit wall. The landed flag switches
 * the Warning object on while falling and off once resting.
 */
using UnityEngine;

namespace WelneDor.BitPit
{
	public class BlockMover : MonoBehaviour 
	{
		public Block Block;
		public float Speed = 10;
		public Transform Trail;
		public float TrailSmoothTime = 1;
		public LayerMask Blocks;
        public LayerMask Players;
        public GameObject Warning;
        public float GraceTime = 1;
        public Vector4 Shake;

        private bool landed;
        private float prevPos;
        private float trailLen;
        private float trailVel;
        private float graceTimer;

        /// <summary>
        /// Pool spawn message: it restarts the grace delay each time a pooled block is reused.
        /// </summary>
        private void OnSpawned()
        {
            graceTimer = GraceTime;

            if(Warning != null)
                Warning.SetActive(true);
        }

        private void Start()
        {
        }

        private void Update()
        {
            graceTimer = Mathf.Max(0, graceTimer - Time.deltaTime);

            if (graceTimer != 0)
                return;

            Vector2 pos1 = Block.Pos;
            Vector2 pos2 = pos1 + Vector2.down * Speed * Time.deltaTime;
            // The probe reaches 0.6 past this frame's step, so a block underneath is found before
            // the two overlap.
            pos2.y -= 0.6f;

            if(!landed)
            {
                // While falling, a 1 by 0.05 box is swept down by the step plus 0.6, and the
                // Player on any collider it hits is killed.
                var cast = Physics2D.BoxCast(pos1, new Vector2(1, 0.05f), 0, Vector2.down, Vector2.Distance(pos1, pos2), Players);
                if(cast.collider)
                {
                    cast.collider.GetComponent<Player>().Kill();
                }
            }

            var hit = Physics2D.Linecast(pos1, pos2, Blocks);

            if (hit.collider)
            {
                // Snaps to exactly one unit above the block that was hit, which keeps stacks on
                // whole-unit heights.
                Block.Pos = new Vector3(Block.Pos.x, hit.collider.transform.position.y + 1f);

                if (!landed)
                {
                    Block.Landed();
                    CameraController.Shake(Shake, Shake.w);
                    landed = true;

                    if (Warning != null)
                        Warning.SetActive(false);
                }
            }
            else
            {
                Block.Pos += Vector3.down * Speed * Time.deltaTime;

                // If the support vanishes the block falls again, and it must report a fresh
                // landing when it next stops.
                if (landed)
                {
                    landed = false;
                    if (Warning != null)
                        Warning.SetActive(true);
                }
            }

            if (Trail != null)
            {
                // Distance fallen per unscaled second, divided by 20, is the target y scale of the
                // trail; falling at 10 units per second gives 0.5.
                var d = Mathf.Abs(Block.Pos.y - prevPos) / Time.unscaledDeltaTime / 20;
                var s = Trail.localScale;
                s.y = Mathf.SmoothDamp(s.y, d, ref trailVel, TrailSmoothTime);
                Trail.localScale = s;
            }

            prevPos = Block.Pos.y;

            // Reaching or passing either wall kills the block, with that wall named as the source.
            if(Block.X <= PitController.Instance.LeftWall.position.x)
                Block.Kill(PitController.Instance.LeftWall.gameObject);
            else if(Block.X >= PitController.Instance.RightWall.position.x)
                Block.Kill(PitController.Instance.RightWall.gameObject);
        }
	}
}
