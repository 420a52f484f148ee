/*
 * Combines menu-style input from the gamepads listed in Controller.PlayerIndices and from the
 * keyboard into one direction and three button flags per frame. Each update compares every
 * device's current state with the one saved on the previous call, so a held stick, button or key
 * registers only on the frame it changes. The last device to press accept is kept in acceptFrom,
 * and createControllerFromAcceptSource turns it into a per-player controller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Snakes
{
    public class AnyController
    {
        /// <summary>
        /// Order matters: update casts the pad loop index to Source, so index 0 maps to Pad1
        /// through index 3 to Pad4.
        /// </summary>
        public enum Source { Pad1, Pad2, Pad3, Pad4, Keyboard }

        /// <summary>
        /// One saved state per pad slot, indexed by position in Controller.PlayerIndices; default
        /// states read as nothing pressed, so a button already held at the first update counts as a
        /// new press.
        /// </summary>
        private GamePadState[] previousPadStates = new GamePadState[4];
        KeyboardState previousKeyboardState = new KeyboardState();

        private int xAxis;
        private int yAxis;
        private bool accept;
        private bool back;
        private bool start;
        /// <summary>
        /// Not cleared by update, so it keeps the last accepting device until another accept
        /// arrives; its default value is Pad1.
        /// </summary>
        private Source acceptFrom;
        public Source AcceptFrom
        {
            get { return acceptFrom; }
            set { acceptFrom = value; }
        }
        public int YAxis
        {
            get
            {
                return yAxis;
            }
            set
            {
                yAxis = value;
            }
        }

        public int XAxis
        {
            get
            {
                return xAxis;
            }
            set
            {
                xAxis = value;
            }
        }

        public bool Back
        {
            get
            {
                return back;
            }
            set
            {
                back = value;
            }
        }

        public bool Start
        {
            get { return start; }
            set { start = value; }
        }

        public bool Accept
        {
            get
            {
                return accept;
            }
            set
            {
                accept = value;
            }
        }

        public AnyController() {
        }

        public void update()
        {
            // All outputs are cleared each call, so they stay set only for the single frame in
            // which a transition happens.
            xAxis = yAxis = 0;
            accept = back = start = false;

            for (int i = 0; i < Controller.PlayerIndices.Count; i++)
            {
                PlayerIndex pIndex = Controller.PlayerIndices[i];

                GamePadState padState = GamePad.GetState(pIndex);
                GamePadState previousPadState = previousPadStates[i];

                // A stick direction fires once when it crosses half deflection: X going from 0.3
                // to 0.7 gives xAxis 1, and staying at 0.7 next frame gives 0.
                const float threshold = 0.5f;

                if (padState.ThumbSticks.Left.X > threshold && previousPadState.ThumbSticks.Left.X <= threshold)
                    xAxis = 1;
                if (padState.ThumbSticks.Left.X < -threshold && previousPadState.ThumbSticks.Left.X >= -threshold)
                    xAxis = -1;
                if (padState.ThumbSticks.Left.Y > threshold && previousPadState.ThumbSticks.Left.Y <= threshold)
                    yAxis = 1;
                if (padState.ThumbSticks.Left.Y < -threshold && previousPadState.ThumbSticks.Left.Y >= -threshold)
                    yAxis = -1;


                // Later checks overwrite earlier ones, so stick right with D-pad left on the same
                // frame yields xAxis -1, and keyboard input below overrides every pad.
                if (padState.DPad.Right == ButtonState.Pressed && previousPadState.DPad.Right != ButtonState.Pressed)
                    xAxis = 1;
                if (padState.DPad.Left == ButtonState.Pressed && previousPadState.DPad.Left != ButtonState.Pressed)
                    xAxis = -1;
                if (padState.DPad.Up == ButtonState.Pressed && previousPadState.DPad.Up != ButtonState.Pressed)
                    yAxis = 1;
                if (padState.DPad.Down == ButtonState.Pressed && previousPadState.DPad.Down != ButtonState.Pressed)
                    yAxis = -1;

                if (padState.Buttons.A == ButtonState.Pressed)
                    if (previousPadState.Buttons.A != ButtonState.Pressed)
                    {
                        accept = true;
                        // If several pads press A on one frame, the last one in the loop becomes
                        // acceptFrom.
                        acceptFrom = (Source)i;
                    }
                if (padState.Buttons.B == ButtonState.Pressed)
                    if (previousPadState.Buttons.B != ButtonState.Pressed)
                        back = true;

                if (padState.Buttons.Start == ButtonState.Pressed)
                    if (previousPadState.Buttons.Start != ButtonState.Pressed)
                        start = true;
                // Saved only after all comparisons so the next update sees this frame as the
                // previous one.
                previousPadStates[i] = padState;
            }

            KeyboardState keyboard = Keyboard.GetState();


            // On Xbox the keyboard is skipped entirely, including the update of
            // previousKeyboardState.
            if (!TheGame.IsXbox)
            {
                if (keyboard.IsKeyDown(Keys.Right) && previousKeyboardState.IsKeyUp(Keys.Right))
                    xAxis = 1;
                if (keyboard.IsKeyDown(Keys.Left) && previousKeyboardState.IsKeyUp(Keys.Left))
                    xAxis = -1;

                if (keyboard.IsKeyDown(Keys.Up) && previousKeyboardState.IsKeyUp(Keys.Up))
                    yAxis = 1;
                if (keyboard.IsKeyDown(Keys.Down) && previousKeyboardState.IsKeyUp(Keys.Down))
                    yAxis = -1;

                // WASD mirrors the arrow keys; being checked later, D and A win over conflicting
                // arrow presses.
                if (keyboard.IsKeyDown(Keys.D) && previousKeyboardState.IsKeyUp(Keys.D))
                    xAxis = 1;
                if (keyboard.IsKeyDown(Keys.A) && previousKeyboardState.IsKeyUp(Keys.A))
                    xAxis = -1;
                if (keyboard.IsKeyDown(Keys.W) && previousKeyboardState.IsKeyUp(Keys.W))
                    yAxis = 1;
                if (keyboard.IsKeyDown(Keys.S) && previousKeyboardState.IsKeyUp(Keys.S))
                    yAxis = -1;

                if (keyboard.IsKeyDown(Keys.Space) && previousKeyboardState.IsKeyUp(Keys.Space))
                {
                    accept = true;
                    acceptFrom = Source.Keyboard;
                }
                if (keyboard.IsKeyDown(Keys.Escape) && previousKeyboardState.IsKeyUp(Keys.Escape))
                    back = true;

                // With no menu open, Escape raises both back and start; inside a menu it raises
                // only back.
                if (TheGame.Get.CurrentMenu == null && keyboard.IsKeyDown(Keys.Escape) && previousKeyboardState.IsKeyUp(Keys.Escape))
                    start = true;

                previousKeyboardState = keyboard;
            }
        }

        /// <summary>
        /// Returns null only if acceptFrom holds a value outside the enum; before any accept it
        /// still yields a pad controller for player one.
        /// </summary>
        public Controller createControllerFromAcceptSource()
        {
            switch (acceptFrom)
            {
                case Source.Keyboard:
                    return new KeyboardController(1);
                case Source.Pad1:
                    return new GamePadController(PlayerIndex.One);
                case Source.Pad2:
                    return new GamePadController(PlayerIndex.Two);
                case Source.Pad3:
                    return new GamePadController(PlayerIndex.Three);
                case Source.Pad4:
                    return new GamePadController(PlayerIndex.Four);
            }
            return null;
        }
    }
}
