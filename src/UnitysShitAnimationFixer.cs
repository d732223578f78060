/*
 * Each frame shows the sprite at the truncated Current index, so 2.7 shows Sprites[2].
 */
using UnityEngine;

namespace WelneDor.BitPit
{
	public class UnitysShitAnimationFixer : MonoBehaviour
	{
		public SpriteRenderer SpriteRenderer;
		public Sprite[] Sprites;
		public float Current;

		private void Start()
		{
		}

		private void Update()
		{
			SpriteRenderer.sprite = Sprites[(int)Current];
		}
	}
}
