using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Snakes
{
    /// <summary>
    /// The PC's controller: WSAD or the arrows move, the left mouse button shoots, the right
    /// button or a wheel step changes weapon. Aiming is the crosshair, which TheGame moves with the
    /// mouse.
    /// </summary>
    class KeyboardController : Controller
    {
        /// <summary>
        /// Shared by every instance and shifted once a frame; GameOverMode reads them for the name
        /// entry.
        /// </summary>
        public static KeyboardState keyboardState;
        public static KeyboardState previousKeyboardState;

        static MouseState mouseState;
        static MouseState previousMouseState;
        static int lastShiftFrame = -1;

        private int layout;

        public KeyboardController(int layout)
            : base()
        {
            this.layout = layout;
        }

        public override void update(float time)
        {
            base.update(time);
            this.updateFromKeyboard();
        }

        public void updateFromKeyboard()
        {
            // The states shift before the lock check and only once a frame: the Locked setter runs
            // update again within the same frame, which would otherwise wipe the key edges.
            if (lastShiftFrame != TheGame.FrameCounter)
            {
                lastShiftFrame = TheGame.FrameCounter;
                previousKeyboardState = keyboardState;
                keyboardState = Keyboard.GetState();
                previousMouseState = mouseState;
                mouseState = Mouse.GetState();
            }

            // While locked, the controller unlocks only once the left button and Escape are both
            // released, so the click or key that locked it does not act again. The current frame
            // still yields no actions.
            if (Locked)
            {
                if (mouseState.LeftButton == ButtonState.Released && keyboardState.IsKeyUp(Keys.Escape)) this.Locked = false;
                return;
            }

            if (keyboardState.IsKeyDown(Keys.W) || keyboardState.IsKeyDown(Keys.Up)) move.Y += 1;
            if (keyboardState.IsKeyDown(Keys.S) || keyboardState.IsKeyDown(Keys.Down)) move.Y -= 1;
            if (keyboardState.IsKeyDown(Keys.D) || keyboardState.IsKeyDown(Keys.Right)) move.X += 1;
            if (keyboardState.IsKeyDown(Keys.A) || keyboardState.IsKeyDown(Keys.Left)) move.X -= 1;
            // Diagonals get the same length as a pad stick pushed to its edge.
            if (move != Vector2.Zero)
                move.Normalize();

            shoot = mouseState.LeftButton == ButtonState.Pressed;

            // The right button steps forward; the wheel steps back when rolled up and forward when
            // rolled down.
            if (mouseState.RightButton == ButtonState.Pressed && previousMouseState.RightButton != ButtonState.Pressed) changeWeapon = 1;
            if (mouseState.ScrollWheelValue > previousMouseState.ScrollWheelValue) changeWeapon = -1;
            if (mouseState.ScrollWheelValue < previousMouseState.ScrollWheelValue) changeWeapon = 1;

            button1 = (keyboardState.IsKeyDown(Keys.Enter) && !previousKeyboardState.IsKeyDown(Keys.Enter))
                || (keyboardState.IsKeyDown(Keys.Space) && !previousKeyboardState.IsKeyDown(Keys.Space));
            button2 = keyboardState.IsKeyDown(Keys.Escape) && !previousKeyboardState.IsKeyDown(Keys.Escape);
            this.Button2Down = keyboardState.IsKeyDown(Keys.Escape);
        }
    }
}
