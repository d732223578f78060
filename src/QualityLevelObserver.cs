/*
 * Turns the listed objects and behaviours on when the quality level is at least AtLeast and off
 * below it; with AtLeast 2, level 1 disables them. Nothing changes until the first
 * QualityLevelChanged event.
 */
using UnityEngine;

namespace WelneDor.BitPit
{
	public class QualityLevelObserver : MonoBehaviour
	{
		public GameObject[] GameObjects;
		public Behaviour[] Behaviours;

		[Range(1, 3)]
		public int AtLeast = 1;

		private void Start()
		{
			OptionsController.QualityLevelChanged += QualityLevelChanged;
		}

		void OnDestroy()
		{
			if(OptionsController.Instance != null)
			{
				OptionsController.QualityLevelChanged -= QualityLevelChanged;
			}
		}

		private void QualityLevelChanged(int qualityLevel)
		{
			foreach(var go in GameObjects)
				go.SetActive(qualityLevel >= AtLeast);

			foreach(var b in Behaviours)
				b.enabled = qualityLevel >= AtLeast;
		}
	}
}
