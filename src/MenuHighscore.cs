/*
 * Appends the stored highscore to the label's existing text when it starts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelneDor.BitPit
{
    public class MenuHighscore : MonoBehaviour
    {
        public Text Text;

        private void Start()
        {
            Text.text += MasterController.Highscore;
        }
    }
}
