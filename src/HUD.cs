/*
 * Runs the in-game overlay: a hold-to-quit bar, a hold-to-restart bar, the pause toggle, the score
 * labels and the end panel. At Start it loads the "Pit" scene in the background but holds its
 * activation until the restart bar fills, so the switch happens without waiting for a load. The
 * bars use unscaled time, so they still fill while the game is paused.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace WelneDor.BitPit
{
    public class HUD : MonoBehaviour
    {
        public Image QuitBar;
        public Animator CurtainAnimator;
        public Text Score;
        public Text Highscore;
        public GameObject PausePanel;
        public GameObject EndPanel;
        public GameObject GameControls;
        public GameObject EndGameControls;
        public GameObject Stuff;
        public Image RestartBar;

        private float quitTimer;
        public float QuitTimer = 2;
        private float restartTimer;
        private AsyncOperation pit;

        public static HUD Instance { get; set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        public void EndScreen()
        {
            PausePanel.SetActive(false);
            EndPanel.SetActive(true);
            GameControls.SetActive(false);
            Stuff.SetActive(false);
            EndGameControls.SetActive(true);
        }

        private void Start()
        {
            // With allowSceneActivation false the load stalls before switching scenes; setting it
            // true later completes the switch.
            pit = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Pit");
            pit.allowSceneActivation = false;
        }

        private void Update()
        {
            if(InputController.GlobalControls.Cancel.IsPressed)
            {
                // Fills at 1/QuitTimer per second, so with QuitTimer 2, holding Cancel for two
                // seconds fills the bar; releasing drains it at 1 per second.
                quitTimer = Mathf.Min(1, quitTimer + Time.unscaledDeltaTime / QuitTimer);
            }
            else
            {
                quitTimer = Mathf.Max(0, quitTimer - Time.unscaledDeltaTime);
            }

            QuitBar.fillAmount = quitTimer;

            // The coroutine resets quitTimer to 0 in its first step, which runs before
            // StartCoroutine returns, so a full bar starts it only once.
            if(quitTimer == 1)
            {
                StartCoroutine(GoToMainMenu());
            }

            if (InputController.GlobalControls.Submit.IsPressed && PitController.Instance.GameOver)
            {
                // Holding Submit fills the bar in one second, and only once PitController reports
                // GameOver.
                restartTimer = Mathf.Min(1, restartTimer + Time.unscaledDeltaTime / 1);
            }
            else
            {
                restartTimer = Mathf.Max(0, restartTimer - Time.unscaledDeltaTime);
            }

            RestartBar.fillAmount = restartTimer;

            if (restartTimer == 1)
            {
                pit.allowSceneActivation = true;
            }

            // Pause cannot be toggled after game over, so the pause panel never covers the end
            // panel.
            if(InputController.GlobalControls.Command.WasPressed && !PitController.Instance.GameOver)
            {
                TimeController.Instance.Paused = !TimeController.Instance.Paused;
                PausePanel.SetActive(TimeController.Instance.Paused);
            }

            Score.text = MasterController.Score + string.Empty;
            Highscore.text = "Hi-Score: " + MasterController.Highscore;
        }

        private IEnumerator GoToMainMenu()
        {
            float t = 0;
            // Input is switched off for the fade; the curtain and music fade out, and "Main Menu"
            // loads after 0.5 seconds.
            InputController.GlobalControls.Enabled = false;
            quitTimer = 0;
            CurtainAnimator.SetTrigger("Fade Out");
            DarkTonic.MasterAudio.MasterAudio.FadeOutAllOfSound(PitController.Instance.Music, 0.5f);

            // The wait counts unscaled time, so it still finishes while the game is paused.
            while(t < 0.5f)
            {
                t += Time.unscaledDeltaTime;
                yield return null;
            }

            UnityEngine.SceneManagement.SceneManager.LoadScene("Main Menu");
        }
    }
}
