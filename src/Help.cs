/*
 * Starts a web request for credits text and shows the text if it arrives without error. Each frame
 * it rebuilds a settings readout from OptionsController values and the camera hue, using rich-text
 * color tags with the Highlight value. The panel is shown only while the Help action is held.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace WelneDor.BitPit
{
    public class Help : MonoBehaviour
    {
        public GameObject Panel;
        public Text Settings;
        public string Highlight;
        public Text Credits;
        public string url = "http://pitgame.example/bitpit/beginningtext.txt";

        private IEnumerator Start()
        {
            WWW www = new WWW(url);
            // Start runs as a coroutine; yielding the WWW waits for the download across frames,
            // and if there is an error Credits keeps its current text.
            yield return www;

            if(string.IsNullOrEmpty(www.error))
            {
                Credits.text = www.text;
            }
            www.Dispose();
        }

        private void Update()
        {
            // ResolutionIndex must be within the bounds of Resolutions, or this lookup throws
            // every frame.
            var res = OptionsController.Resolutions[OptionsController.ResolutionIndex];
            // The readout is rebuilt every frame, so option changes show at once; a QualityLevel
            // of 2 displays as "Low" and any other value as "Normal".
            Settings.text = "Sfx Volume: <color=" + Highlight + ">" + OptionsController.SfxVolume.ToString("0.0") + "</color>" +
                            "\n" + "1 to lower. 2 to raise." +

                            "\n\n" + "Music Volume: <color=" + Highlight + ">" + OptionsController.MusicVolume.ToString("0.0") + "</color>" +
                            "\n" + "3 to lower. 4 to raise." +

                            "\n\n" + "Resolution: <color="+ Highlight + ">" + res.width + "x" + res.height + "</color>" +
                            "\n" + "5 to decrease. 6 to increase." +

                            "\n\n" + "Fullscreen: <color="+ Highlight + ">" + OptionsController.IsFullscreen + "</color>" +
                            "\n" + "7 to toggle." +

                            "\n\n" + "VSync: <color="+ Highlight + ">" + OptionsController.VSync + "</color>" +
                            "\n" + "8 to change." +

                            "\n\n" + "Quality Level: <color=" + Highlight + ">" + (OptionsController.QualityLevel == 2 ? "Low" : "Normal") + "</color>" +
                            "\n" + "9 to toggle." +

                            "\n\n" + "Hue: <color=" + Highlight + ">" + CameraController.Hue.ToString("0.0") + "</color>" +
                            "\n" + "0 to randomize."
                            ;

            // WasPressed and WasReleased each fire for a single frame, so together they show the
            // panel only while the action is held.
            if(InputController.GlobalControls.Help.WasPressed)
            {
                Panel.SetActive(true);
            }

            if (InputController.GlobalControls.Help.WasReleased)
            {
                Panel.SetActive(false);
            }
        }
    }
}
