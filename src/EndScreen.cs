/*
 * Shows the final score each frame and a title that depends on whether a new high score was set.
 * When no vote is stored and at least three games have been played, it also asks a yes/no question
 * answered with Join or Unjoin. The answer is stored as a "Voted" PlayerPrefs key so the question
 * is not asked again, sent to Unity Analytics, and the question is swapped for one of two reply
 * panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace WelneDor.BitPit
{
    public class EndScreen : MonoBehaviour
    {
        public Text Title;
        public Text Score;

        public Transform ScoreStuff;
        public Transform Vote;
        public Transform Question;
        public Transform ThankYou;
        public Transform FuckYou;
        public bool deletekey;

        private bool voted;
        private bool yes;

        private void Start()
        {
            // When deletekey is set, the stored vote and game count are cleared at start, so the
            // question can show again.
            if(deletekey)
            {
                PlayerPrefs.DeleteKey("Voted");
                PlayerPrefs.DeleteKey("Games Played");
            }

            if(!PlayerPrefs.HasKey("Voted"))
            {
                if(MasterController.GamesPlayed >= 3)
                {
                    Vote.gameObject.SetActive(true);
                    // Moves the score group up by 40 to make room for the vote panel.
                    ScoreStuff.localPosition = new Vector3(0, 40, 0);
                }
            }
        }

        private void Update()
        {
            Title.text = MasterController.Instance.NewHighscore ? "New Hi-Score!" : "Score";
            Score.text = MasterController.Score + string.Empty;

            // Answers are only read while Question is active, and Question is hidden as soon as a
            // vote is made, so the key is written and the event sent once.
            if(Question.gameObject.activeInHierarchy)
            {
                if(InputController.GlobalControls.Join.WasPressed)
                {
                    voted = true;
                    yes = true;
                }
                else if(InputController.GlobalControls.Unjoin.WasPressed)
                {
                    voted = true;
                    yes = false;
                }

                if(voted)
                {
                    PlayerPrefs.SetInt("Voted", 1);

                    Analytics.CustomEvent("Vote", new Dictionary<string, object>
                    {
                        {"Answer", yes}
                    });

                    Question.gameObject.SetActive(false);
                    ThankYou.gameObject.SetActive(yes);
                    FuckYou.gameObject.SetActive(!yes);
                }
            }
        }
    }
}
