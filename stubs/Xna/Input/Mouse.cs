// Stand-in for XNA Framework 3.1's ButtonState, MouseState and Mouse, not the originals.
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released = 0, Pressed = 1 }

    public struct MouseState
    {
        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton,
            ButtonState xButton1, ButtonState xButton2) : this()
        {
            X = x;
            Y = y;
            ScrollWheelValue = scrollWheel;
            LeftButton = leftButton;
            MiddleButton = middleButton;
            RightButton = rightButton;
            XButton1 = xButton1;
            XButton2 = xButton2;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int ScrollWheelValue { get; private set; }
        public ButtonState LeftButton { get; private set; }
        public ButtonState MiddleButton { get; private set; }
        public ButtonState RightButton { get; private set; }
        public ButtonState XButton1 { get; private set; }
        public ButtonState XButton2 { get; private set; }
    }

    /// <summary>
    /// The pointer in the game window's client coordinates (read from the pointer itself, so a position
    /// set by SetPosition is seen at once); buttons and wheel from the window's events.
    /// </summary>
    public static class Mouse
    {
        static MouseButtons buttons;
        internal static int ScrollWheel;

        public static MouseState GetState()
        {
            Form window = GameForm.Current;
            Point position = window == null ? Point.Empty : window.PointToClient(Cursor.Position);
            return new MouseState(position.X, position.Y, ScrollWheel, state(MouseButtons.Left), state(MouseButtons.Middle),
                state(MouseButtons.Right), state(MouseButtons.XButton1), state(MouseButtons.XButton2));
        }

        /// <summary>Moves the pointer to (x, y) in the game window's client area.</summary>
        public static void SetPosition(int x, int y)
        {
            Form window = GameForm.Current;
            if (window != null)
                Cursor.Position = window.PointToScreen(new Point(x, y));
        }

        static ButtonState state(MouseButtons button)
        {
            return (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }

        internal static void SetButton(MouseButtons button, bool isDown)
        {
            buttons = isDown ? buttons | button : buttons & ~button;
        }

        internal static void ReleaseAll()
        {
            buttons = MouseButtons.None;
        }
    }
}
