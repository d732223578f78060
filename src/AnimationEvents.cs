/*
 * Public methods that take one parameter each, used as animation event targets, pass calls on to
 * the camera shake, the MasterAudio sound calls, a Skipper found in the scene and the two intro
 * objects.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace WelneDor.BitPit
{
    public class AnimationEvents : MonoBehaviour
    {
        public GameObject Intro;
        public GameObject Intro2;

        public void Shake(float t)
        {
            // Amplitude is fixed at 2 on every axis; only the duration t comes from the event.
            CameraController.Shake(Vector3.one * 2, t);
        }

        public void PlaySound( string s)
        {
            MasterAudio.PlaySoundAndForget(s);
        }

        public void StopSound(string s)
        {
            MasterAudio.FadeOutAllOfSound(s);
        }

        public void LoadLevel(string l)
        {
            FindObjectOfType<Skipper>().Activate();
        }

        public void SetActive(string name)
        {
            Intro2.SetActive(true);
        }

        public void SetInactive(string name)
        {
            Intro.SetActive(false);
        }
    }
}
