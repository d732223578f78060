/*
 * Sets a menu label to CanPlay, scaled to 1.2, while at least one player has joined, and to
 * CantPlay at normal size otherwise. It refreshes on MasterController's join and unjoin events.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelneDor.BitPit
{
    public class PlayButton : MonoBehaviour
    {
        public Text text;
        public string CanPlay;
        public string CantPlay;

        private void Start()
        {
            MasterController.Instance.PlayerJoined += EventUpdate;
            MasterController.Instance.PlayerUnjoined += EventUpdate;
            // Called once directly so the label is right before any join event; the slot argument
            // is not read.
            EventUpdate(-1);
        }

        private void OnDestroy()
        {
            // Instance is null once MasterController's OnDestroy has run, so unsubscribing is
            // skipped then.
            if (MasterController.Instance != null)
            {
                MasterController.Instance.PlayerJoined -= EventUpdate;
                MasterController.Instance.PlayerUnjoined -= EventUpdate;
            }
        }

        private void EventUpdate(int slot)
        {
            bool enableText = MasterController.JoinedPlayers.Count > 0;
            text.text = enableText ? CanPlay : CantPlay;
            text.rectTransform.localScale = enableText ? new Vector3(1.2f, 1.2f, 1.2f) : Vector3.one;
        }
    }
}
