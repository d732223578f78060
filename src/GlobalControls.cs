/*
 * Defines the shared InControl action set used by menus and global shortcuts, with default gamepad
 * and keyboard bindings for each action. InputController creates a single instance and gives Move,
 * Submit and Cancel to the UI input module. Other scripts read actions such as Command, Help, Join
 * and RandomizeHue through InputController.GlobalControls.
 */
using UnityEngine;
using InControl;

namespace WelneDor.BitPit
{
    public class GlobalControls : PlayerActionSet
    {
        public PlayerAction Left;
        public PlayerAction Right;
        public PlayerAction Up;
        public PlayerAction Down;
        public PlayerAction Submit;
        public PlayerAction Cancel;
        public PlayerAction Join;
        public PlayerAction Unjoin;
        public PlayerAction NarrowPit;
        public PlayerAction WidenPit;
        public PlayerAction Command;
        public PlayerAction Help;
        public PlayerAction RandomizeHue;
        public PlayerTwoAxisAction Move;

        public GlobalControls()
        {
            Left = CreatePlayerAction("Left");
            Left.AddDefaultBinding(InputControlType.DPadLeft);
            Left.AddDefaultBinding(InputControlType.LeftStickLeft);
            Left.AddDefaultBinding(InputControlType.RightStickLeft);
            Left.AddDefaultBinding(Key.A);
            Left.AddDefaultBinding(Key.LeftArrow);

            Right = CreatePlayerAction("Right");
            Right.AddDefaultBinding(InputControlType.DPadRight);
            Right.AddDefaultBinding(InputControlType.LeftStickRight);
            Right.AddDefaultBinding(InputControlType.RightStickRight);
            Right.AddDefaultBinding(Key.D);
            Right.AddDefaultBinding(Key.RightArrow);

            Up = CreatePlayerAction("Up");
            Up.AddDefaultBinding(InputControlType.DPadUp);
            Up.AddDefaultBinding(InputControlType.LeftStickUp);
            Up.AddDefaultBinding(InputControlType.RightStickUp);
            Up.AddDefaultBinding(Key.W);
            Up.AddDefaultBinding(Key.UpArrow);

            Down = CreatePlayerAction("Down");
            Down.AddDefaultBinding(InputControlType.DPadDown);
            Down.AddDefaultBinding(InputControlType.LeftStickDown);
            Down.AddDefaultBinding(InputControlType.RightStickDown);
            Down.AddDefaultBinding(Key.S);
            Down.AddDefaultBinding(Key.DownArrow);

            // Move combines the four directions into a two-axis action; the arguments are in the
            // order negative x, positive x, negative y, positive y.
            Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);

            Submit = CreatePlayerAction("Submit");
            // When held after game over, Submit also fills the restart bar in HUD.
            Submit.AddDefaultBinding(InputControlType.Action1);
            Submit.AddDefaultBinding(Key.Return);
            Submit.AddDefaultBinding(Key.F);

            Cancel = CreatePlayerAction("Cancel");
            // When held, Cancel also fills the quit bar in HUD.
            Cancel.AddDefaultBinding(InputControlType.Action2);
            Cancel.AddDefaultBinding(Key.Backspace);
            Cancel.AddDefaultBinding(Key.G);

            Join = CreatePlayerAction("Join");
            // On the end screen, Join answers yes and Unjoin answers no.
            Join.AddDefaultBinding(InputControlType.Action3);
            Join.AddDefaultBinding(Key.X);

            Unjoin = CreatePlayerAction("Unjoin");
            Unjoin.AddDefaultBinding(InputControlType.Action4);
            Unjoin.AddDefaultBinding(Key.C);

            NarrowPit = CreatePlayerAction("Narrow Pit");
            NarrowPit.AddDefaultBinding(InputControlType.LeftBumper);
            NarrowPit.AddDefaultBinding(Key.Q);

            WidenPit = CreatePlayerAction("Widen Pit");
            WidenPit.AddDefaultBinding(InputControlType.RightBumper);
            WidenPit.AddDefaultBinding(Key.E);

            Command = CreatePlayerAction("Command");
            // Command toggles pause in HUD while the game is not over.
            Command.AddDefaultBinding(InputControlType.Command);
            Command.AddDefaultBinding(Key.Escape);

            Help = CreatePlayerAction("Help");
            Help.AddDefaultBinding(InputControlType.LeftTrigger);
            // Help is read as a hold: the help panel shows while it is down.
            Help.AddDefaultBinding(Key.H);

            RandomizeHue = CreatePlayerAction("Randomize Hue");
            // Key0 matches the "0 to randomize" hint in the help panel; CameraController reads
            // this action.
            RandomizeHue.AddDefaultBinding(InputControlType.RightTrigger);
            RandomizeHue.AddDefaultBinding(Key.Key0);
        }
    }
}
