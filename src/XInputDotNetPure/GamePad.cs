/*
 * Wraps native XInput calls. GetState sizes an unmanaged buffer to RawState, has the native call
 * fill it, copies it into a managed struct, and frees it. Whether the result code was 0 is passed
 * to the GamePadState it returns.
 */
using System;
using System.Runtime.InteropServices;

namespace XInputDotNetPure
{
	public class GamePad
	{
		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			IntPtr statePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(GamePadState.RawState)));
			uint result = Imports.XInputGamePadGetState((uint)playerIndex, statePtr);
			GamePadState.RawState state = (GamePadState.RawState)Marshal.PtrToStructure(statePtr, typeof(GamePadState.RawState));
			Marshal.FreeHGlobal(statePtr);
			return new GamePadState(result == 0u, state);
		}

		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
			Imports.XInputGamePadSetState((uint)playerIndex, leftMotor, rightMotor);
		}
	}
}
