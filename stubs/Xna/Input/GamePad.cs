// Stand-in for XNA Framework 3.1's GamePad and its state types, not the originals: no pad is ever connected.
namespace Microsoft.Xna.Framework.Input
{
    [System.Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32, LeftStick = 64, RightStick = 128,
        LeftShoulder = 256, RightShoulder = 512, A = 4096, B = 8192, X = 16384, Y = 32768
    }

    public struct GamePadButtons
    {
        readonly Buttons buttons;

        internal GamePadButtons(Buttons buttons) { this.buttons = buttons; }

        public ButtonState A { get { return state(Buttons.A); } }
        public ButtonState B { get { return state(Buttons.B); } }
        public ButtonState X { get { return state(Buttons.X); } }
        public ButtonState Y { get { return state(Buttons.Y); } }
        public ButtonState Start { get { return state(Buttons.Start); } }
        public ButtonState Back { get { return state(Buttons.Back); } }
        public ButtonState LeftShoulder { get { return state(Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return state(Buttons.RightShoulder); } }
        public ButtonState LeftStick { get { return state(Buttons.LeftStick); } }
        public ButtonState RightStick { get { return state(Buttons.RightStick); } }

        ButtonState state(Buttons button) { return (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released; }
    }

    public struct GamePadDPad
    {
        readonly Buttons buttons;

        internal GamePadDPad(Buttons buttons) { this.buttons = buttons; }

        public ButtonState Up { get { return state(Buttons.DPadUp); } }
        public ButtonState Down { get { return state(Buttons.DPadDown); } }
        public ButtonState Left { get { return state(Buttons.DPadLeft); } }
        public ButtonState Right { get { return state(Buttons.DPadRight); } }

        ButtonState state(Buttons button) { return (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released; }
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

    /// <summary>The default state: not connected, nothing pressed, sticks and triggers at rest.</summary>
    public struct GamePadState
    {
        readonly Buttons buttons;

        public bool IsConnected { get { return false; } }
        public GamePadButtons Buttons { get { return new GamePadButtons(buttons); } }
        public GamePadDPad DPad { get { return new GamePadDPad(buttons); } }
        public GamePadThumbSticks ThumbSticks { get { return new GamePadThumbSticks(); } }
        public GamePadTriggers Triggers { get { return new GamePadTriggers(); } }

        public bool IsButtonDown(Input.Buttons button) { return (buttons & button) == button; }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }

        /// <summary>No pad takes the vibration.</summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) { return false; }
    }
}
