/*
 * Returns a pooled score popup to the Other pool once Lifetime seconds of scaled time have passed
 * since it was spawned.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

namespace WelneDor.BitPit
{
	public class ScoreParticle : MonoBehaviour
	{
		public Text Text;
		public float Lifetime = 1f;

		private float timer;

		private void OnSpawned()
		{
			timer = Lifetime;
		}

		private void Update()
		{
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				PoolManager.Pools["Other"].Despawn(transform);
			}
		}
	}
}
