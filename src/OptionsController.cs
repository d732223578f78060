/*
 * Loads display and audio settings from PlayerPrefs once per run and applies them. Missing keys
 * are first written with defaults. Afterwards, number keys 1–9 change a setting and save it
 * immediately. The current values live in static properties so they survive scene changes. The
 * initialized flag limits the load step to the first Awake. The quality level is never applied
 * here; it is only announced through QualityLevelChanged for listeners to act on. Both volumes are
 * pushed to the "Sfx" and "Music" buses every frame.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace WelneDor.BitPit
{
    /// <summary>
    /// Handles player options.
    /// </summary>
    public class OptionsController : MonoBehaviour
    {
        public static OptionsController Instance { get; set; }

        public delegate void QualityLevelHandler(int qualityLevel);
        /// <summary>
        /// Static, but cleared in OnDestroy, so listeners must subscribe again after a new scene's
        /// controller appears; the raise in Awake reaches only listeners already attached.
        /// </summary>
        public static event QualityLevelHandler QualityLevelChanged;

        public static Resolution[] Resolutions { get; private set; }
        public static int ResolutionIndex { get; private set; }

        public static bool IsFullscreen { get; private set; }

        public static float SfxVolume { get; private set; }

        public static float MusicVolume { get; private set; }

        public static int QualityLevel { get; private set; }

        public static int VSync { get; private set; }

        private static bool initialized;

        private void Awake()
        {
            Instance = this;

            if (!initialized)
            {
                // Get all supported resolutions
                Resolutions = Screen.resolutions;

                // Get the player's resolution index (the highest resolution by default)
                if (!PlayerPrefs.HasKey("Resolution Index"))
                    PlayerPrefs.SetInt("Resolution Index", Resolutions.Length - 1);
                // The saved index is clamped below in case the list of supported resolutions is
                // shorter on this run than when it was saved.
                ResolutionIndex = PlayerPrefs.GetInt("Resolution Index");

                // Make sure index is within bounds
                ResolutionIndex = Mathf.Clamp(ResolutionIndex, 0, Resolutions.Length - 1);

                // Apply that resolution
                Resolution r = Resolutions[ResolutionIndex];
                // The current fullscreen flag is passed here; the saved fullscreen choice is
                // applied just after.
                Screen.SetResolution(r.width, r.height, Screen.fullScreen);

                // Get if the player is fullscreen, false if not and true if so (is 1 by default)
                if (!PlayerPrefs.HasKey("Is Fullscreen"))
                    PlayerPrefs.SetInt("Is Fullscreen", 1);
                IsFullscreen = PlayerPrefs.GetInt("Is Fullscreen") == 1;

                // Apply fullscreen value
                Screen.fullScreen = IsFullscreen;

                // Get the player's quality level
                if (!PlayerPrefs.HasKey("Quality Level"))
                    PlayerPrefs.SetInt("Quality Level", 3);
                // Quality 3 is the default; the 9 key later toggles between 2 and 3.
                QualityLevel = PlayerPrefs.GetInt("Quality Level");

                // Apply the player's quality level
                if (QualityLevelChanged != null)
                    QualityLevelChanged(QualityLevel);

                // Get the player's vsync option
                if (!PlayerPrefs.HasKey("VSync"))
                    PlayerPrefs.SetInt("VSync", 0);
                // vSyncCount is stored as 0, 1 or 2; the 8 key cycles through them.
                VSync = PlayerPrefs.GetInt("VSync");

                // Apply the player's VSync option
                QualitySettings.vSyncCount = VSync;

                // Get the player's sfx volume
                if (!PlayerPrefs.HasKey("Sfx Volume"))
                    PlayerPrefs.SetFloat("Sfx Volume", 1f);
                SfxVolume = PlayerPrefs.GetFloat("Sfx Volume");

                // Get the player's music volume
                if (!PlayerPrefs.HasKey("Music Volume"))
                    PlayerPrefs.SetFloat("Music Volume", 1f);
                MusicVolume = PlayerPrefs.GetFloat("Music Volume");

                // Mark the controller as initialized so we don't run the first
                // frame code again
                initialized = true;
            }
        }

        private void Start()
        {

        }

        private void OnDestroy()
        {
            Instance = null;
            // Drops every listener along with this controller, whatever object added them.
            QualityLevelChanged = null;
        }

        private void Update()
        {
            // Key pressses
            bool volMinus = Input.GetKeyDown(KeyCode.Alpha1);
            bool volPlus = Input.GetKeyDown(KeyCode.Alpha2);
            bool musVolMinus = Input.GetKeyDown(KeyCode.Alpha3);
            bool musVolPlus = Input.GetKeyDown(KeyCode.Alpha4);
            bool resMinus = Input.GetKeyDown(KeyCode.Alpha5);
            bool resPlus = Input.GetKeyDown(KeyCode.Alpha6);
            bool fs = Input.GetKeyDown(KeyCode.Alpha7);
            bool vsync = Input.GetKeyDown(KeyCode.Alpha8);
            bool lowGraphics = Input.GetKeyDown(KeyCode.Alpha9);

            // Change resolution
            if ((resPlus && ResolutionIndex < Resolutions.Length - 1) || (resMinus && ResolutionIndex > 0))
            {
                // A decrease is checked first, so if both keys are pressed in one frame the index
                // goes down.
                if (resMinus)
                    ResolutionIndex--;
                else
                    ResolutionIndex++;

                Resolution r = Resolutions[ResolutionIndex];
                // The new index is applied and saved at once; Screen.fullScreen keeps the current
                // mode.
                Screen.SetResolution(r.width, r.height, Screen.fullScreen);

                // Set player pref
                PlayerPrefs.SetInt("Resolution Index", ResolutionIndex);
            }

            // Fullscreen toggle
            if (fs)
            {
                // Saved as 1 or 0, matching how Awake reads the "Is Fullscreen" key.
                IsFullscreen = !IsFullscreen;
                Screen.fullScreen = IsFullscreen;

                // Set player pref
                PlayerPrefs.SetInt("Is Fullscreen", IsFullscreen ? 1 : 0);            
            }

            // Change sfx volume
            if (volPlus || volMinus)
            {
                // Steps of 0.1, then clamped to 0..1: 0.95 raised gives 1.05, stored as 1.
                if (volMinus)
                    SfxVolume -= 0.1f;
                else
                    SfxVolume += 0.1f;

                SfxVolume = Mathf.Clamp01(SfxVolume);

                // Set pref
                PlayerPrefs.SetFloat("Sfx Volume", SfxVolume);
            }

            // Change music volume
            if (musVolMinus || musVolPlus)
            {
                if (musVolMinus)
                    MusicVolume -= 0.1f;
                else
                    MusicVolume += 0.1f;

                MusicVolume = Mathf.Clamp01(MusicVolume);

                PlayerPrefs.SetFloat("Music Volume", MusicVolume);
            }
            
            // Apply the volumes
            MasterAudio.SetBusVolumeByName("Sfx", SfxVolume);
            // Applied every frame whether or not a volume changed.
            MasterAudio.SetBusVolumeByName("Music", MusicVolume);

            // Toggle low graphics
            if (lowGraphics)
            {
                // Any level other than 2 becomes 2, and 2 becomes 3, so this toggles only between
                // those two levels.
                QualityLevel = QualityLevel == 2 ? 3 : 2;
                PlayerPrefs.SetInt("Quality Level", QualityLevel);
                if (QualityLevelChanged != null)
                    QualityLevelChanged(QualityLevel);
            }

            // Toggle VSync
            if (vsync)
            {
                // Cycles 0 → 1 → 2 → 0.
                VSync++;
                if (VSync > 2)
                    VSync = 0;
                QualitySettings.vSyncCount = VSync;
                PlayerPrefs.SetInt("VSync", VSync);
            }
        }
    }
}
