/*
 * A pooled block that, the first time Kill is called, adds its Score, shows break effects unless
 * the Base object caused the kill, and despawns. The dying flag blocks repeat kills until
 * OnSpawned clears it on reuse.
 */
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace WelneDor.BitPit
{
	public class SpikeBlock : Block
	{
		[SoundGroupAttribute]
		public string SpawnSound;
		[SoundGroupAttribute]
		public string LandedSound;
		[SoundGroupAttribute]
		public string BreakSound;

		public Transform Sprite;
		public ParticleSystem BreakEffect;

		private bool dying;
		
		private void OnSpawned()
		{
			dying = false;
			MasterAudio.PlaySoundAndForget(SpawnSound);
		}
		private void OnDespawned()
		{
			// Keeps Spawner's list limited to blocks still in play.
			Spawner.Instance.SpawnedBlocks.Remove(this);
		}

		public override void Kill(GameObject source)
		{
			if(!dying)
			{
				dying = true;
				PitController.Instance.AddScore(Score);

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
