/*
 * Owns the camera rig through a static Instance. Every 0.3 seconds it letterboxes the camera to a
 * target aspect, and it applies the static Hue to the colour effect. It also shakes around its
 * Awake position and eases its roll toward random targets. Shake requests from any caller merge by
 * keeping the larger amplitude per axis and the longer time. Shake runs on unscaled time, so
 * Time.timeScale does not affect it, while roll uses scaled time.
 */
using UnityEngine;
using System.Collections;

namespace WelneDor.BitPit
{
	public class CameraController : MonoBehaviour 
	{
		public static CameraController Instance { get; set; }
        public static float Hue = 0;

		public Camera MainCamera;
		public CC_HueSaturationValue HSV;
        public Vector2 RotLimit;
        public Vector2 RotInterval;
        public float RotSmooth;
        public float TargetWidth = 16;
        public float TargetHeight = 9;

        public float Rot
        {
            get
            {
                return transform.eulerAngles.z;
            }
            set
            {
                var vec = transform.eulerAngles;
                vec.z = value;
                transform.eulerAngles = vec;
            }
        }

        private float rotTimer;
        private float rotTarget;
        private float rotVel;
        private Vector3 start;
        private Vector3 shakeAmplitude;
		private float shakeTime;

		private Vector3 pos { get { return transform.position; } set { transform.position = value; } }

        public float spp;

        private void RandomizeHue()
        {
            // Picks a hue offset between -180 and 180 and pushes it to the effect.
            Hue = Random.Range(-180f, 180f);
            SetHue();
        }

        public static void Shake(Vector3 s, float t = 1f)
		{
			// Static call: Instance must already be set by Awake, so every caller relies on a
			// CameraController being in the scene.
			Instance.shakeAmplitude = Vector3.Max(Instance.shakeAmplitude, s);
			Instance.shakeTime = Mathf.Max(Instance.shakeTime, t);
		}

        public static void SetHue()
        {
            Instance.HSV.hue = Hue;
        }

        private IEnumerator SetTargetAspect()
        {
            while (true)
            {
                // Example: a 1280x1024 window gives 1.25 / 1.778 ≈ 0.70, so the camera uses full
                // width and 70% height with bars of about 15% above and below; wider windows get
                // bars on the sides instead.
                float targetaspect = Instance.TargetWidth / Instance.TargetHeight;
                float windowaspect = (float)Screen.width / Screen.height;
                float scaleheight = windowaspect / targetaspect;

                Rect rect = Instance.MainCamera.rect;

                if (scaleheight < 1.0f)
                {
                    rect.width = 1.0f;
                    rect.height = scaleheight;
                    rect.x = 0;
                    rect.y = (1.0f - scaleheight) / 2.0f;
                }
                else
                {
                    float scalewidth = 1.0f / scaleheight;
                    rect.width = scalewidth;
                    rect.height = 1.0f;
                    rect.x = (1.0f - scalewidth) / 2.0f;
                    rect.y = 0;
                }

                Instance.MainCamera.rect = rect;

                // The check repeats every 0.3 seconds, so a resized window is picked up shortly
                // afterwards.
                yield return new WaitForSeconds(0.3f);
            }
        }

        private void Awake()
		{
			Instance = this;

            // start is captured once; shake offsets are added to it, and the camera returns to it
            // when the shake ends.
            start = pos;
            StartCoroutine(SetTargetAspect());
		}

        private void Start()
        {
            // Only the scene named "Main Menu" rolls a new hue; other scenes reuse the static Hue,
            // which persists across scene loads.
            if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main Menu")
            {
                RandomizeHue();
            }

            SetHue();
        }

        private void OnDestroy()
		{
			Instance = null;
        }

		private void Update()
		{
            if(InputController.GlobalControls.RandomizeHue.WasPressed)
            {
                RandomizeHue();
            }

			shakeTime = Mathf.Max(0, shakeTime - Time.unscaledDeltaTime);

			if(shakeTime > 0)
            {
				// Amplitude fades out over the final second as shakeTime drops below 1.
				pos = start + new Vector3(Random.Range(-shakeAmplitude.x, shakeAmplitude.x),
                                          Random.Range(-shakeAmplitude.y, shakeAmplitude.y),
                                          Random.Range(-shakeAmplitude.z, shakeAmplitude.z)) * Mathf.Clamp01(shakeTime);
            }
			else
			{
                pos = start;
                // Clearing the amplitude lets a later, weaker shake take effect, since Shake keeps
                // the maximum.
                shakeAmplitude = Vector3.zero;
			}

            rotTimer = Mathf.Max(0, rotTimer - Time.deltaTime);

            // When the wait runs out, a new roll target is chosen from RotLimit and a new wait
            // from RotInterval; SmoothDampAngle eases toward the target and handles the wrap at
            // 360.
            if(rotTimer == 0)
            {
                rotTarget = Random.Range(RotLimit.x, RotLimit.y);
                rotTimer = Random.Range(RotInterval.x, RotInterval.y);
            }

            Rot = Mathf.SmoothDampAngle(Rot, rotTarget, ref rotVel, RotSmooth);
		}
	}
}
