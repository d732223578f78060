/*
 * Moves a player without a physics body. Each Update sums gravity, left and right input, the jump
 * curve and AddForce pushes into one displacement, places the player by box casts against Blocks,
 * and then clears the sum. MarkForKill defers death to the next Update, where Kill plays effects,
 * removes the player from the pit's player list and destroys the object.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;
using System.Collections.Generic;

namespace WelneDor.BitPit
{
	public class Player : MonoBehaviour
	{
		public Animator Anim;
		public float Gravity = 20f;
		public float Speed = 10f;
		public float JumpStrength = 30f;
		public float MaxJumpTime = 0.2f;
		public AnimationCurve JumpCurve;
		public float GroundedGrace = 0.1f;
		public LayerMask Blocks;
		public Vector2 DownCastSize;
		public Vector2 FrontCastSize;
		public float FrontCastDistance;
		
		public float IdleTime;
		public float IdleDistance;
		/// <summary>
		/// idlePos is resampled every IdleTime seconds, and Idle holds while the player stays
		/// within IdleDistance of it; with IdleTime 2 and IdleDistance 0.5, that means at most 0.5
		/// units from the last sample.
		/// </summary>
		private float idleTimer;
		private Vector2 idlePos;

		public JoinedPlayer Driver;
		public SpriteRenderer Sprite;
		public TrailRenderer Trail;
		public Vector2 Pos { get { return transform.position; } set { transform.position = value; } }
		public float X { get { return Pos.x; } set { var pos = Pos; pos.x = value; Pos = pos; } }
		public float Y { get { return Pos.y; } set { var pos = Pos; pos.y = value; Pos = pos; } }
		public bool Idle
		{
			get
			{
				return Vector2.Distance(idlePos, Pos) <= IdleDistance;
			}
		}

		[SoundGroupAttribute]
		public string JumpSound;
		[SoundGroupAttribute]
		public string LandingSound;
		[SoundGroupAttribute]
		public string DeathSound;
		[SoundGroupAttribute]
		public string ExplosionSound;

		public ParticleSystem ExplosionPrefab;
		
		/// <summary>
		/// This is a per-frame displacement, not a velocity: it is zeroed at the end of every
		/// Update, so falls run at a steady Gravity units per second and walking at Speed.
		/// </summary>
		private Vector2 frameForce;
		private bool grounded;
		private bool jumping;
		private float jumpTimer;
		/// <summary>
		/// Set to GroundedGrace only on landing, then counted down each frame even while the player
		/// stays grounded.
		/// </summary>
		private float groundedGraceTimer;
		private bool kill;

		private int facing;
		
		public void AddForce(Vector2 force)
		{
			frameForce += force;
		}

		public void MarkForKill()
		{
			kill = true;
		}

		public void Kill()
		{
			PoolManager.Pools["Particles"].Spawn(ExplosionPrefab, Pos, Quaternion.identity);

			MasterAudio.PlaySoundAndForget(ExplosionSound);
			MasterAudio.PlaySoundAndForget(DeathSound);

			CameraController.Shake(Vector2.one);

			PitController.Instance.Players.Remove(this);
			TimeController.WarpTimescale(0.05f, 0f, 1f, 1f);
			Destroy(gameObject);
		}

		private void Start()
		{
			Trail.sortingLayerName = Sprite.sortingLayerName;
			Trail.sortingOrder = Sprite.sortingOrder - 10;
			
			facing = 1;
		}

		private void OnTriggerEnter2D() {
			
		}

		private void Update()
		{
			if(kill)
				Kill();
			
			idleTimer = Mathf.Max(0f, idleTimer - Time.deltaTime);
			if(idleTimer == 0f)
			{
				idleTimer = IdleTime;
				idlePos = Pos;
			}
			
			// Gravity
			frameForce += Vector2.down * Gravity * Time.deltaTime;

			// Controls
			if(Driver.Controls.Right.IsPressed)
				 {frameForce += Vector2.right * Speed * Time.deltaTime; facing = 1;}
			if(Driver.Controls.Left.IsPressed)
				 {frameForce += Vector2.left * Speed * Time.deltaTime; facing = -1;}

			// A jump starts only when grounded or inside the landing grace, and ends on release or
			// once jumpTimer reaches MaxJumpTime.
			if(Driver.Controls.Jump.IsPressed && !jumping)
			{
				if(grounded || groundedGraceTimer > 0f)
				{
					jumping = true;
					MasterAudio.PlaySoundAndForget(JumpSound);
				}
			}

			if(jumpTimer == MaxJumpTime || Driver.Controls.Jump.WasReleased)
			{
				jumping = false;
				jumpTimer = 0f;
			}

			if(jumping)
			{
				// Capping at MaxJumpTime lets the equality test above end the jump on the next
				// frame; the upward push follows JumpCurve from 0 to 1 and works against constant
				// gravity.
				jumpTimer = Mathf.Min(MaxJumpTime, jumpTimer + Time.deltaTime);
				frameForce.y += JumpCurve.Evaluate(jumpTimer / MaxJumpTime) * JumpStrength * Time.deltaTime;
			}

			// Downwards raycast
			if(frameForce.y < 0f)
			{
				// Reach is 0.6 plus this frame's fall, so a fast fall still finds a block it would
				// otherwise pass through.
				var hit = Physics2D.BoxCast(Pos, DownCastSize, 0, Vector2.down, 0.6f + -frameForce.y, Blocks);
				Debug.DrawRay(Pos, Vector2.down * (0.6f + -frameForce.y), Color.red);

				if(hit.collider)
				{
					// Stands the player one unit above the block's centre instead of applying the
					// fall; the sound and state change happen only on the first grounded frame.
					Y = hit.collider.transform.position.y + 1f;

					if(!grounded)
					{
						MasterAudio.PlaySoundAndForget(LandingSound);
						
						jumping = false;
						grounded = true;
						groundedGraceTimer = GroundedGrace;
					}
				}
				else
				{
					Y += frameForce.y;
					grounded = false;
				}
			}
			else
			{
				Y += frameForce.y;
				grounded = false;
			}

			// Forward boxcast
			if(Mathf.Abs(frameForce.x) > 0f)
			{
				var hit = Physics2D.BoxCast(Pos, FrontCastSize, 0, Vector2.right * Mathf.Sign(frameForce.x), FrontCastDistance, Blocks);
				Debug.DrawRay(Pos, Vector2.right * Mathf.Sign(frameForce.x) * FrontCastDistance, Color.cyan);

				if(hit.collider) { frameForce.x = 0f; }
			}
			X += frameForce.x;

			var scale = Sprite.transform.localScale;
			scale.x = facing;
			Sprite.transform.localScale = scale;

			groundedGraceTimer = Mathf.Max(0f, groundedGraceTimer - Time.deltaTime);

			Anim.SetFloat("Y", frameForce.y);
			Anim.SetFloat("X", Mathf.Abs(frameForce.x));
			Anim.SetBool("Grounded", grounded);

			frameForce = Vector2.zero;
		}
	}
}
