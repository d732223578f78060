// Stand-in for the InControl input package: action sets read the stand-in keyboard and the pads
// that the host plugs in. Written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public enum Key
    {
        None, A, C, D, E, F, G, H, Q, S, W, X, Key0,
        LeftArrow, RightArrow, UpArrow, DownArrow, Return, Backspace, Space, Escape
    }

    public enum InputControlType
    {
        None,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight,
        Action1, Action2, Action3, Action4,
        LeftBumper, RightBumper, LeftTrigger, RightTrigger, Command
    }

    public enum BindingSourceType
    {
        None, DeviceBindingSource, KeyBindingSource
    }

    public class InputControl
    {
        private readonly Func<bool> now;
        private readonly Func<bool> before;

        internal InputControl(Func<bool> now, Func<bool> before)
        {
            this.now = now;
            this.before = before;
        }

        public bool WasPressed { get { return now() && !before(); } }
    }

    /// <summary>A pad: the host presses its controls, and each frame's input phase makes them current.</summary>
    public class InputDevice
    {
        internal HashSet<InputControlType> held = new HashSet<InputControlType>();
        internal HashSet<InputControlType> previous = new HashSet<InputControlType>();
        internal readonly HashSet<InputControlType> next = new HashSet<InputControlType>();

        internal static readonly InputDevice Null = new InputDevice("None");

        public string Name;
        public float Vibration;

        public InputDevice(string name)
        {
            Name = name;
            AnyButton = new InputControl(() => held.Count > 0, () => previous.Count > 0);
        }

        public InputControl AnyButton { get; private set; }

        public void SetControl(InputControlType control, bool down)
        {
            if (down)
                next.Add(control);
            else
                next.Remove(control);
        }

        public void Vibrate(float intensity) { Vibration = intensity; }
        public void StopVibration() { Vibration = 0f; }
    }

    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();
        private static InputDevice active = InputDevice.Null;

        static InputManager()
        {
            Engine.InputPhase += () =>
            {
                foreach (InputDevice d in devices)
                {
                    if (!d.next.SetEquals(d.held))
                        active = d;
                    d.previous = d.held;
                    d.held = new HashSet<InputControlType>(d.next);
                }
            };
        }

        public static event Action<InputDevice> OnDeviceDetached;

        public static IList<InputDevice> Devices { get { return devices.AsReadOnly(); } }
        public static InputDevice ActiveDevice { get { return active; } }
        public static bool AnyKeyIsPressed { get { return Input.anyKey; } }

        public static void AttachDevice(InputDevice device) { devices.Add(device); }

        public static void DetachDevice(InputDevice device)
        {
            devices.Remove(device);
            if (active == device)
                active = InputDevice.Null;
            try
            {
                if (OnDeviceDetached != null)
                    OnDeviceDetached(device);
            }
            catch (Exception e)
            {
                // As the engine does, a handler's error is printed and the detach goes on.
                Engine.Output.WriteLine("error: " + e);
            }
        }
    }

    public class PlayerActionSet
    {
        private bool destroyed;

        public bool Enabled = true;
        public InputDevice Device;
        public BindingSourceType LastInputType { get; internal set; }

        protected PlayerAction CreatePlayerAction(string name) { return new PlayerAction(name, this); }

        /// <summary>
        /// The four actions are ignored and the returned two-axis action holds no state, unlike
        /// InControl, where the two-axis action reads its X and Y from those actions.
        /// </summary>
        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            return new PlayerTwoAxisAction();
        }

        public void Destroy() { destroyed = true; }

        internal bool Reads { get { return Enabled && !destroyed; } }
    }

    /// <summary>Pressed while any of its bindings is: a Key reads the keyboard, a control the set's Device (or the active one).</summary>
    public class PlayerAction
    {
        private readonly PlayerActionSet owner;
        private readonly List<KeyCode> keys = new List<KeyCode>();
        private readonly List<InputControlType> controls = new List<InputControlType>();

        internal PlayerAction(string name, PlayerActionSet owner)
        {
            this.owner = owner;
        }

        /// <summary>A Key is the stand-in keyboard's KeyCode of the same name, Key0 to Key9 being Alpha0 to Alpha9.</summary>
        public void AddDefaultBinding(Key key) { keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), key.ToString().Replace("Key", "Alpha"))); }
        public void AddDefaultBinding(InputControlType control) { controls.Add(control); }

        public bool IsPressed { get { return Read(false); } }
        public bool WasPressed { get { return Read(false) && !Read(true); } }
        public bool WasReleased { get { return !Read(false) && Read(true); } }

        private bool Read(bool previous)
        {
            if (!owner.Reads)
                return false;
            foreach (KeyCode code in keys)
            {
                bool down = previous ? (Input.GetKey(code) && !Input.GetKeyDown(code)) || Input.GetKeyUp(code) : Input.GetKey(code);
                if (down)
                {
                    if (!previous)
                        owner.LastInputType = BindingSourceType.KeyBindingSource;
                    return true;
                }
            }
            InputDevice device = owner.Device ?? InputManager.ActiveDevice;
            foreach (InputControlType control in controls)
            {
                if ((previous ? device.previous : device.held).Contains(control))
                {
                    if (!previous)
                        owner.LastInputType = BindingSourceType.DeviceBindingSource;
                    return true;
                }
            }
            return false;
        }
    }

    public class PlayerTwoAxisAction
    {
    }

    /// <summary>The UI input module: holds the actions that InputController hands it.</summary>
    public class InControlInputModule : MonoBehaviour
    {
        public PlayerTwoAxisAction MoveAction;
        public PlayerAction SubmitAction;
        public PlayerAction CancelAction;
    }
}
