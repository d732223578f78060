/*
 * Eases Time.timeScale between values along SlowmoEase in unscaled time and keeps the audio
 * mixer's master pitch equal to it. A pause freezes this and restores the saved scale when lifted.
 */
using UnityEngine;
using System.Collections;

namespace WelneDor.BitPit
{
	public class TimeController : MonoBehaviour
	{
		public static TimeController Instance { get; set; }
		
		public AnimationCurve SlowmoEase;
		public UnityEngine.Audio.AudioMixer Mixer;

		private float warpDurationTimer;
		private float warpDuration = 1f;
		private float prevTimeScale = 1f;
		private float nextTimeScale = 1f;

		public bool Paused
		{
			get { return paused; }
			set
			{
				if(paused != value)
				{
					paused = value;

					if(paused)
					{
						savedTimeScale = Time.timeScale;
						Time.timeScale = 0f;
					}
					else
					{
						Time.timeScale = savedTimeScale;
					}
				}
			}
		}
		private bool paused;

		private float savedTimeScale;
		private bool warping;

		public static void WarpTimescale(float targetScale, float warpDuration)
		{
			Instance.warpDurationTimer = 0f;
			Instance.prevTimeScale = Time.timeScale;
			// A zero or negative duration gets 0.1 added, so 0 becomes 0.1 seconds.
			if(warpDuration <= 0f)
				warpDuration += 0.1f;
			Instance.warpDuration = warpDuration;
			Instance.nextTimeScale = targetScale;
		}

		public static void WarpTimescale(float targetScale, float warpDuration1, float holdDuration, float warpDuration2)
		{
			Instance.StartCoroutine(Instance._Warp(targetScale, warpDuration1, holdDuration, warpDuration2));
		}

		/// <summary>
		/// The hold is counted in unscaled time from the start of the first warp, so it includes
		/// warpDuration1, and the scale captured at the start is restored afterwards. Player.Kill's
		/// call (0.05, 0, 1, 1) reaches 0.05 in 0.1 s, then eases back over 1 s starting one second
		/// in.
		/// </summary>
		private IEnumerator _Warp(float targetScale, float warpDuration1, float holdDuration, float warpDuration2)
		{
			float scale = Time.timeScale;
			WarpTimescale(targetScale, warpDuration1);

			float t = 0f;
			while(t < holdDuration)
			{
				t += Time.unscaledDeltaTime;
				yield return null;
			}

			WarpTimescale(scale, warpDuration2);
		}
		
		private void Awake()
		{
			Instance = this;
		}
		void OnDestroy()
		{
			Instance = null;
		}

		private void Update()
		{
			if(!Paused)
			{
				Time.timeScale = Mathf.Lerp(prevTimeScale, nextTimeScale, SlowmoEase.Evaluate(warpDurationTimer / warpDuration));
				warpDurationTimer = Mathf.Min(warpDuration, warpDurationTimer + Time.unscaledDeltaTime);
				Mixer.SetFloat("Master Group Pitch", Time.timeScale);
			}
		}
	}
}
