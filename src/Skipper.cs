/*
 * Starts loading NextLevel in the background as soon as the object starts but holds back the scene
 * switch. Space, Return, Escape, any InControl device button, or a direct call to Activate lets
 * the switch happen once loading is done.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace WelneDor.BitPit
{
    public class Skipper : MonoBehaviour
    {
        public string NextLevel;

        private bool activate;

        private AsyncOperation loadOperation;

        private void Start()
        {
            loadOperation = SceneManager.LoadSceneAsync(NextLevel);
            // While activation is held, Unity leaves the load waiting at 0.9 progress.
            loadOperation.allowSceneActivation = false;
        }

        public void Activate()
        {
            loadOperation.allowSceneActivation = true;
        }

        private void Update()
        {
            if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape) ||
                InControl.InputManager.ActiveDevice.AnyButton.WasPressed) {
                Activate();
            }
        }
    }
}
