using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace WelneDor.BitPit
{
	public class ZigZagBlock : Block
	{
		[SoundGroupAttribute]
		public string SpawnSound;
		[SoundGroupAttribute]
		public string LandedSound;
		[SoundGroupAttribute]
		public string BreakSound;

		public ParticleSystem BreakEffect;

		public Vector2 Interval;
		public Vector2 TransitionSpeed;
		public AnimationCurve Ease;

		private bool dying;
		private bool landed;
		private float moveTimer;
		private float direction;
		private float fromX;
		private float toX;
		private float transition;
		private float transitionSpeed;
		private BlockMover mover;

		/// <summary>
		/// The dying flag is reset here because pooled instances are reused, and so is the zigzag.
		/// </summary>
		private void OnSpawned()
		{
			dying = false;
			landed = false;
			moveTimer = Random.Range(Interval.x, Interval.y);
			direction = Random.value >= 0.5f ? 1f : -1f;
			transition = 1f;
			MasterAudio.PlaySoundAndForget(SpawnSound);
		}
		private void OnDespawned()
		{
			Spawner.Instance.SpawnedBlocks.Remove(this);
		}
		
		private void Awake()
		{
			mover = GetComponent<BlockMover>();
		}

		/// <summary>
		/// Until it has landed, steps one column sideways every Interval seconds, alternating
		/// direction, into a free cell only. Only X is moved here; BlockMover keeps Y.
		/// </summary>
		private void Update()
		{
			if(transition < 1f)
			{
				// TransitionSpeed is in columns per second, and a step is one column.
				transition = Mathf.Min(1f, transition + transitionSpeed * Time.deltaTime);
				// The step ends exactly on the column, whatever the curve gives at 1.
				X = transition == 1f ? toX : Mathf.Lerp(fromX, toX, Ease.Evaluate(transition));
				return;
			}

			if(landed)
				return;

			moveTimer = Mathf.Max(0f, moveTimer - Time.deltaTime);
			if(moveTimer == 0f)
			{
				transitionSpeed = Random.Range(TransitionSpeed.x, TransitionSpeed.y);
				moveTimer = Random.Range(Interval.x, Interval.y);
				// A taken cell turns the block back; with both sides taken it waits.
				if(!IsFree(direction))
					direction = -direction;
				if(IsFree(direction))
				{
					fromX = X;
					toX = X + direction;
					direction = -direction;
					transition = 0f;
				}
			}
		}

		/// <summary>
		/// True when no block lies in the cell on that side, down to where this block falls
		/// during the step.
		/// </summary>
		private bool IsFree(float side)
		{
			float fall = mover.Speed / transitionSpeed;
			return Physics2D.OverlapAreaAll(new Vector2(X + side - 0.4f, Y + 0.4f), new Vector2(X + side + 0.4f, Y - 0.4f - fall), mover.Blocks).Length == 0;
		}

		public override void Kill(GameObject source)
		{
			// Prevents a second despawn if Kill is called again. This block gives no score.
			if(!dying)
			{
				dying = true;

				// No break sound or particles when the source is Base.Instance.
				if(source != Base.Instance.gameObject)
				{
					MasterAudio.PlaySoundAndForget(BreakSound);
					PoolManager.Pools["Particles"].Spawn(BreakEffect, Pos, Quaternion.identity);
				}
				PoolManager.Pools["Blocks"].Despawn(transform);
			}
		}

		public override void Landed()
		{
			landed = true;
			// A step under way ends at once, on the column whose centre is nearer.
			if(transition < 1f)
				X = Mathf.Abs(X - fromX) < Mathf.Abs(X - toX) ? fromX : toX;
			transition = 1f;
			MasterAudio.PlaySoundAndForget(LandedSound);
		}
	}
}
