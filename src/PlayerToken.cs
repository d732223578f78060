/*
 * Shows a joined player's token in the lobby. OnSpawned plays the join sound. Unjoin activates
 * Block, which Update drops at BlockSpeed local units per second until it reaches Visual; it then
 * hides the visual, plays the explosion and returns the token to its pool two seconds later, where
 * OnDespawned resets it for reuse. While the player holds Join, the sprite flashes and a gamepad
 * vibrates.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;

namespace WelneDor.BitPit
{
	public class PlayerToken : MonoBehaviour
	{
		public float BlockSpeed = 75f;

		public JoinedPlayer Player;
		public Transform Visual;
		public GameObject Block;
		public ParticleSystem Explosion;
		public Color FlashColor;
		public float FlashInterval = 0.05f;

		[SoundGroupAttribute]
		public string JoinSound;
		[SoundGroupAttribute]
		public string UnjoinSound;
		[SoundGroupAttribute]
		public string ExplosionSound;

		private Vector2 blockStart;
		private SpriteRenderer sr;
		private Color original;
		private float flashTimer;
		private bool flash;
		
		private void Start()
		{
			// Captured once per instance; on pooled reuse, OnDespawned puts the block back here.
			blockStart = Block.transform.localPosition;

			sr = Visual.Find("Sprite").GetComponent<SpriteRenderer>();
			original = sr.color;
		}

		private void OnSpawned()
		{
			MasterAudio.PlaySoundAndForget(JoinSound);
		}

		private void OnDespawned()
		{
			Block.SetActive(false);
			Block.transform.localPosition = blockStart;
			Visual.gameObject.SetActive(true);
			flash = false;
		}

		public void Unjoin()
		{
			Block.SetActive(true);
			MasterAudio.PlaySoundAndForget(UnjoinSound);
		}

		private void Update()
		{
			// Block logic
			if(Block.activeSelf)
			{
				var pos = Block.transform.localPosition;
				pos.y -= BlockSpeed * Time.deltaTime;
				Block.transform.localPosition = pos;

				// Checking Visual's active state makes the impact fire once, since the block keeps
				// falling during the two-second despawn delay.
				if(Block.transform.position.y <= Visual.transform.position.y && Visual.gameObject.activeSelf)
				{
					// Hit ground
					MasterAudio.PlaySoundAndForget(ExplosionSound);
					
					Visual.gameObject.SetActive(false);
					CameraController.Shake(Vector3.one);

					PoolManager.Pools["Particles"].Spawn(Explosion, Visual.transform.position, Quaternion.identity);
					PoolManager.Pools["Player Tokens"].Despawn(transform, 2f);
				}
			}

			// Player logic
			if(Player.Controls.Join.WasPressed)
			{
				flash = true;
				if(Player.Controls.Device != null)
					Player.Controls.Device.Vibrate(1f);
			}
			
			if(Player.Controls.Join.WasReleased)
			{
				flash = false;
				sr.color = original;
				if(Player.Controls.Device != null)
					Player.Controls.Device.StopVibration();
			}

			if(flash)
			{
				// Uses unscaled time so flashing keeps pace during pause or slow motion. With flashTimer
				// at 0, the first toggle happens immediately.
				flashTimer = Mathf.Max(0f, flashTimer - Time.unscaledDeltaTime);
				if(flashTimer == 0f)
				{
					// Toggles by comparing against FlashColor, so each interval swaps between the
					// two colours.
					sr.color = sr.color == FlashColor ? original : FlashColor;
					flashTimer = FlashInterval;
				}
			}
		}
	}
}
