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

		/// <summary>
		/// The dying flag is reset here because pooled instances are reused.
		/// </summary>
		private void OnSpawned()
		{
			dying = false;
			MasterAudio.PlaySoundAndForget(SpawnSound);
		}
		private void OnDespawned()
		{
			Spawner.Instance.SpawnedBlocks.Remove(this);
		}
		
		private void Update()
		{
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
			MasterAudio.PlaySoundAndForget(LandedSound);
		}
	}
}
