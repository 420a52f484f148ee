// Stand-in for XNA Framework 3.1's ButtonState, MouseState and Mouse, not the originals.
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released = 0, Pressed = 1 }

    public struct MouseState
    {
        internal MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState rightButton) : this()
        {
            X = x;
            Y = y;
            ScrollWheelValue = scrollWheel;
            LeftButton = leftButton;
            RightButton = rightButton;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int ScrollWheelValue { get; private set; }
        public ButtonState LeftButton { get; private set; }
        public ButtonState RightButton { get; private set; }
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
            return new MouseState(position.X, position.Y, ScrollWheel, state(MouseButtons.Left), state(MouseButtons.Right));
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
