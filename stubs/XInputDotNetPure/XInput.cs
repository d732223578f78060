// Stand-in for the XInputDotNetPure library's types and for its native XInputInterface library
// (a device): Imports keeps, per pad, a connected flag, a state laid out as XINPUT_STATE and the
// motor speeds.
using System;
using System.Runtime.InteropServices;

namespace XInputDotNetPure
{
    public enum PlayerIndex
    {
        One = 0,
        Two = 1,
        Three = 2,
        Four = 3
    }

    public struct GamePadState
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RawState
        {
            public uint dwPacketNumber;
            public GamePad Gamepad;

            [StructLayout(LayoutKind.Sequential)]
            public struct GamePad
            {
                public ushort wButtons;
                public byte bLeftTrigger;
                public byte bRightTrigger;
                public short sThumbLX;
                public short sThumbLY;
                public short sThumbRX;
                public short sThumbRY;
            }
        }

        private readonly bool isConnected;
        private readonly uint packetNumber;

        /// <summary>
        /// Only the connected flag and packet number are kept. The real GamePadState also reads the
        /// buttons, D-pad, thumbsticks and triggers from the raw state.
        /// </summary>
        public GamePadState(bool isConnected, RawState rawState)
        {
            this.isConnected = isConnected;
            packetNumber = rawState.dwPacketNumber;
        }

        public bool IsConnected { get { return isConnected; } }
        public uint PacketNumber { get { return packetNumber; } }
    }

    public static class Imports
    {
        private const uint NotConnected = 1167;

        public class Pad
        {
            public bool Connected;
            public GamePadState.RawState State;
            public float LeftMotor;
            public float RightMotor;
        }

        public static readonly Pad[] Pads = { new Pad(), new Pad(), new Pad(), new Pad() };

        public static uint XInputGamePadGetState(uint playerIndex, IntPtr state)
        {
            Pad pad = Pads[playerIndex];
            Marshal.StructureToPtr(pad.State, state, false);
            return pad.Connected ? 0u : NotConnected;
        }

        public static void XInputGamePadSetState(uint playerIndex, float leftMotor, float rightMotor)
        {
            Pad pad = Pads[playerIndex];
            if (!pad.Connected)
                return;
            pad.LeftMotor = leftMotor;
            pad.RightMotor = rightMotor;
        }
    }
}
