/*
 * Creates the shared GlobalControls once per run in a static field and wires it into the UI input
 * module when one is assigned. On each scene's Awake it switches input off, then turns it back on
 * after EnableInputAt seconds of unscaled time. Also defines JoinedPlayer, a plain holder for a
 * player's controls, slot and visual.
 */
using UnityEngine;
using InControl;

namespace WelneDor.BitPit
{
    public class InputController : MonoBehaviour
    {
        public static InputController Instance { get; set; }
        public InControlInputModule InControlInputModule;
        public static GlobalControls GlobalControls;
        public float EnableInputAt = 3;

        private static bool initialized;
        private float inputTimer;
        private bool enabledInput;

        private void Awake()
        {
            Instance = this;

            // The static flag keeps a single action set across scene loads, so each Awake does not
            // build a new one.
            if(!initialized)
            {
                GlobalControls = new GlobalControls();
                initialized = true;
            }

            if(InControlInputModule != null)
            {
                InControlInputModule.MoveAction = GlobalControls.Move;
                InControlInputModule.SubmitAction = GlobalControls.Submit;
                InControlInputModule.CancelAction = GlobalControls.Cancel;
            }

            // Switched off on every Awake so that input does not carry over from the previous
            // scene; HUD's quit also switches it off, and the next scene's controller turns it
            // back on.
            GlobalControls.Enabled = false;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        private void Update()
        {
            // With EnableInputAt 3, input turns on three seconds after the scene starts;
            // enabledInput makes that happen only once.
            inputTimer = Mathf.Min(EnableInputAt, inputTimer + Time.unscaledDeltaTime);

            if (inputTimer == EnableInputAt && !enabledInput)
            {
                enabledInput = GlobalControls.Enabled = true;
            }
        }
    }

    public class JoinedPlayer
    {
        // A reference to the player's controls.
        public PlayerControls Controls;

        // The slot the player controls.
        public int Slot;

        public int Visual;

        // Constructor.
        public JoinedPlayer(PlayerControls controls, int slot, int visual)
        {
            Controls = controls;
            Slot = slot;
            Visual = visual;
        }
    }
}
