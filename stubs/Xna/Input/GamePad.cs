// Stand-in for XNA Framework 3.1's GamePad and its state types, not the originals: no pad is ever connected.
namespace Microsoft.Xna.Framework.Input
{
    [System.Flags]
    public enum Buttons
    {
        /// <summary>
        /// XNA's Buttons also has BigButton, LeftTrigger, RightTrigger and eight
        /// thumbstick-direction flags, which this stub leaves out.
        /// </summary>
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32, LeftStick = 64, RightStick = 128,
        LeftShoulder = 256, RightShoulder = 512, A = 4096, B = 8192, X = 16384, Y = 32768
    }

    /// <summary>No pad, so nothing is ever pressed.</summary>
    public struct GamePadButtons
    {
        public ButtonState A { get { return ButtonState.Released; } }
        public ButtonState B { get { return ButtonState.Released; } }
        public ButtonState X { get { return ButtonState.Released; } }
        public ButtonState Y { get { return ButtonState.Released; } }
        public ButtonState Start { get { return ButtonState.Released; } }
        public ButtonState Back { get { return ButtonState.Released; } }
        public ButtonState LeftShoulder { get { return ButtonState.Released; } }
        public ButtonState RightShoulder { get { return ButtonState.Released; } }
        public ButtonState LeftStick { get { return ButtonState.Released; } }
        public ButtonState RightStick { get { return ButtonState.Released; } }
    }

    public struct GamePadDPad
    {
        public ButtonState Up { get { return ButtonState.Released; } }
        public ButtonState Down { get { return ButtonState.Released; } }
        public ButtonState Left { get { return ButtonState.Released; } }
        public ButtonState Right { get { return ButtonState.Released; } }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadTriggers
    {
        public float Left { get; private set; }
        public float Right { get; private set; }
    }

    /// <summary>The default state: nothing pressed, sticks and triggers at rest.</summary>
    public struct GamePadState
    {
        /// <summary>
        /// XNA's GamePadState also has IsConnected and PacketNumber, which this stub lacks; every
        /// getter here returns the released, zeroed default.
        /// </summary>
        public GamePadButtons Buttons { get { return new GamePadButtons(); } }
        public GamePadDPad DPad { get { return new GamePadDPad(); } }
        public GamePadThumbSticks ThumbSticks { get { return new GamePadThumbSticks(); } }
        public GamePadTriggers Triggers { get { return new GamePadTriggers(); } }

        public bool IsButtonDown(Input.Buttons button) { return false; }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }

        /// <summary>No pad takes the vibration.</summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) { return false; }
    }
}
