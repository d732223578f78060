/*
 * Builds the four actions a joined player uses and gives them default bindings: gamepad bindings
 * when a device is passed, otherwise keyboard bindings.
 */
using InControl;
using UnityEngine;

namespace WelneDor.BitPit
{
	public class PlayerControls : PlayerActionSet
	{
		public PlayerAction Left;
		public PlayerAction Right;
		public PlayerAction Jump;
		public PlayerAction Join;
		
		public PlayerControls(InputDevice device = null)
		{
			Left = CreatePlayerAction("Left");
			Right = CreatePlayerAction("Right");
			Jump = CreatePlayerAction("Jump");
			Join = CreatePlayerAction("Join");

			// Device is set before any binding is added. With the default null the set reads
			// keyboard keys; with a device it binds the d-pad and both sticks for movement,
			// Action1 to jump and Action3 to join.
			Device = device;
			if(Device != null)
			{
				Left.AddDefaultBinding(InputControlType.DPadLeft);
				Left.AddDefaultBinding(InputControlType.LeftStickLeft);
				Left.AddDefaultBinding(InputControlType.RightStickLeft);
				Right.AddDefaultBinding(InputControlType.DPadRight);
				Right.AddDefaultBinding(InputControlType.LeftStickRight);
				Right.AddDefaultBinding(InputControlType.RightStickRight);

				Jump.AddDefaultBinding(InputControlType.Action1);
				Join.AddDefaultBinding(InputControlType.Action3);
			}
			else
			{
				Left.AddDefaultBinding(Key.A);
				Left.AddDefaultBinding(Key.LeftArrow);
				Right.AddDefaultBinding(Key.D);
				Right.AddDefaultBinding(Key.RightArrow);

				Jump.AddDefaultBinding(Key.W);
				Jump.AddDefaultBinding(Key.UpArrow);
				Jump.AddDefaultBinding(Key.Space);

				Join.AddDefaultBinding(Key.X);
			}
		}
	}
}
