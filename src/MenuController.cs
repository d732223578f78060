/*
 * Runs the main menu. Number-of-cell changes to the pit width move the walls and rescale the
 * title. Decorative blocks rain down in columns not covered by a player token. Holding Cancel or
 * Submit fills a bar that quits or starts the game. Start hooks the Play/Join texts to
 * MasterController's join events, so a MasterController must already be alive. Start also begins
 * loading the "Pit" scene with activation held back, which GoToPit releases after the curtain
 * fade.
 */
using DarkTonic.MasterAudio;
using InControl;
using PathologicalGames;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WelneDor.BitPit
{
    public class MenuController : MonoBehaviour
    {
        public Transform LeftPitWall;
        public Transform RightPitWall;

        public Transform BlockPrefab;
        public Transform SpawnPoint;

        public float MinInterval;
        public float MaxInterval;

        public Transform Title;
        public Vector2[] TitleScales;

        /// <summary>
        /// In the Unity Editor, if this doesn't show Player Tokens, go into the Player Token
        /// prefab and assign the later referenced gameobject, and then assign that prefab
        /// to this again.
        /// </summary>
        public PlayerTokenController TokenController;

        public Animator CurtainAnimator;

        public GameObject PlayText;
        public GameObject JoinText;
        /// <summary>
        /// Seconds Submit must be held to fill PlayBar; QuitTimer does the same for Cancel and
        /// QuitBar.
        /// </summary>
        public float PlayTimer = 3f;
        public float QuitTimer = 2f;
        public Image PlayBar;
        public Image QuitBar;

        [SoundGroup]
        public string WallMoveSound;
        [SoundGroup]
        public string MenuMusic;
        [SoundGroup]
        public string PlaySound;

        private float blockTimer;
        private float quitTimer;
        private float playTimer;

        /// <summary>
        /// Handle of the background "Pit" load started in Start; GoToPit flips its activation flag.
        /// </summary>
        private AsyncOperation pit;

        /// <summary>
        /// The slot parameter only lets this method subscribe to PlayerJoinedHandler events; the
        /// texts depend on the roster count alone.
        /// </summary>
        private void UpdatePlayJoinTexts(int slot = 0)
        {
            // Show Play if there's at least one joined player
            bool show = MasterController.JoinedPlayers.Count > 0;
            PlayText.SetActive(show);
            JoinText.SetActive(!show);
        }

        private void Start()
        {
            InputController.GlobalControls.Enabled = false;
            MasterController.Instance.PlayerJoined += UpdatePlayJoinTexts;
            MasterController.Instance.PlayerUnjoined += UpdatePlayJoinTexts;
            UpdateWalls();
            
            // Start loading the next level async
            pit = SceneManager.LoadSceneAsync("Pit");
            // Without this the Pit scene would replace the menu as soon as loading finished.
            pit.allowSceneActivation = false;
        }

        private void UpdateWalls()
        {
            // Right pit wall
            Vector2 pos = RightPitWall.position;
            // Walls sit half a cell outside the pit: half width 10 puts them at x = ±10.5.
            pos.x = MasterController.PitHalfWidth + 0.5f;
            RightPitWall.position = pos;

            // Left pit wall
            pos = LeftPitWall.position;
            pos.x = -(MasterController.PitHalfWidth + 0.5f);
            LeftPitWall.position = pos;

            // Title
            pos = Title.localScale;
            // Each entry pairs a pit width (x) with a uniform title scale (y); when no entry
            // matches the current width, the title keeps its scale.
            foreach (Vector2 scale in TitleScales)
            {
                if (scale.x == MasterController.PitWidth)
                {
                    pos.x = pos.y = scale.y;
                    break;
                }
            }
            Title.localScale = pos;
        }

        private void Update()
        {
            // Change pit sizes
            int pitHalfWidth = MasterController.PitHalfWidth;
            // The setter clamps, so at a limit the width does not change and the shake, sound and
            // wall update below are skipped.
            if (InputController.GlobalControls.NarrowPit.WasPressed)
                MasterController.PitHalfWidth--;
            if (InputController.GlobalControls.WidenPit.WasPressed)
                MasterController.PitHalfWidth++;
            if (pitHalfWidth != MasterController.PitHalfWidth)
            {
                CameraController.Shake(Vector3.one * 2f, 0.2f);
                MasterAudio.PlaySoundAndForget(WallMoveSound);
                UpdateWalls();
            }

            // Spawn blocks
            blockTimer = Mathf.Max(0f, blockTimer - Time.deltaTime);
            // The timer is clamped at 0 rather than going negative, so this test fires once and
            // then a new interval is drawn.
            if (blockTimer == 0f)
            {
                blockTimer = UnityEngine.Random.Range(MinInterval, MaxInterval);

                float x;
                // Picks a cell centre: with half width 10, r in 0..19 gives x from -9.5 to 9.5; it
                // redraws while a player token occupies that column.
                do
                {
                    // Select a random pit position
                    int r = UnityEngine.Random.Range(0, MasterController.PitWidth);
                    x = -MasterController.PitHalfWidth + r + 0.5f;
                }
                while (TokenController.IsTokenAtPosition(x));

                PoolManager.Pools["Blocks"].Spawn(BlockPrefab, new Vector2(x, SpawnPoint.position.y), Quaternion.identity);
            }

            // Quit the game
            if (InputController.GlobalControls.Cancel.IsPressed)
                quitTimer = Mathf.Min(1f, quitTimer + (Time.unscaledDeltaTime / QuitTimer));
            else
                quitTimer = Mathf.Max(0f, quitTimer - Time.unscaledDeltaTime);
            // Held Cancel fills the bar at 1/QuitTimer per second (2 s when QuitTimer is 2);
            // released, it drains at 1 per second. Unscaled time keeps this independent of
            // Time.timeScale.
            QuitBar.fillAmount = quitTimer;
            // QuitGame zeroes quitTimer straight away, so one full bar starts the coroutine only
            // once.
            if (quitTimer == 1f)
                StartCoroutine(QuitGame());
            
            // Go to the pit!
            if (InputController.GlobalControls.Submit.IsPressed && MasterController.JoinedPlayers.Count > 0)
                playTimer = Mathf.Min(1f, playTimer + (Time.unscaledDeltaTime / PlayTimer));
            else
                playTimer = Mathf.Max(0f, playTimer - Time.unscaledDeltaTime);
            // The bar can only grow while at least one player has joined; otherwise it drains.
            PlayBar.fillAmount = playTimer;
            if (playTimer == 1f)
                StartCoroutine(GoToPit());
        }

        private IEnumerator QuitGame()
        {
            // Reset before yielding so the next Update cannot start a second quit.
            quitTimer = 0f;
            CurtainAnimator.SetTrigger("Fade Out");
            MasterAudio.FadeOutAllOfSound(MenuMusic, 0.25f);
            // Waits for the fade and the 0.25 s music fade before closing the application.
            yield return new WaitForSeconds(0.5f);
            Application.Quit();
        }

        private IEnumerator GoToPit()
        {
            MasterAudio.PlaySoundAndForget(PlaySound);
            MasterAudio.StopAllOfSound(MenuMusic);
            InputController.GlobalControls.Enabled = false;
            // Same single-start reset as in QuitGame.
            playTimer = 0f;
            CurtainAnimator.SetTrigger("Fade Out");

            // Rumbles are stopped only after the wait, just before the switch, so vibration
            // started during the fade is cleared too.
            yield return new WaitForSeconds(3.5f);

            // Stop all rumbles
            foreach (InputDevice device in InputManager.Devices)
                device.StopVibration();
        
            // The preloaded Pit scene now activates and replaces the menu.
            pit.allowSceneActivation = true;
        }
    }
}
