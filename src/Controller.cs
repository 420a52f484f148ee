/*
 * Holds one player's input as plain per-frame values (move, jump, rope, shoot, weapon change,
 * steps, buttons) that update clears each frame and subclasses such as GamePadController then
 * refill from hardware. Static members hold state shared by all controllers: the list of pad
 * indices filled by loadContent, a decaying vibration level per pad, and the current and previous
 * mouse state used for click tests against the crosshair. UpdateMouseState and updateVibration are
 * meant to run once per frame, before any ClickInArea test reads the mouse pair.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Snakes
{
    public class Controller
    {
        protected float jump = 0;
        protected Vector2 move = new Vector2();
        protected bool launchRope = false;
        protected bool shoot = false;
        protected int changeWeapon = 0;
        protected int changeWeaponDown = 0;
        int browse = 0;
        protected Vector2 targetVector = new Vector2();
        protected int stepX, stepY = 0;
        public bool button1, button2;

        public bool button2Down;
        public bool button3Down;

        /// <summary>
        /// Empty until loadContent runs, so updateVibration sends nothing to any pad before then.
        /// </summary>
        private static List<PlayerIndex> playerIndices = new List<PlayerIndex>();

        private bool locked = false;

        public float Jump
        {
            get { return jump; }
            set { jump = value; }
        }

        public Vector2 Move
        {
            get { return move; }
            set { move = value; }
        }

        public bool LaunchRope
        {
            get { return launchRope; }
            set { launchRope = value; }
        }

        public bool Shoot
        {
            get { return shoot; }
            set { shoot = value; }
        }

        public int ChangeWeapon
        {
            get { return changeWeapon; }
            set { changeWeapon = value; }
        }

        public int ChangeWeaponDown
        {
            get { return changeWeaponDown; }
            set { changeWeaponDown = value; }
        }

        public int Browse
        {
            get { return browse; }
            set { browse = value; }
        }

        public Vector2 TargetVector
        {
            get { return targetVector; }
            set { targetVector = value; }
        }

        public int StepX
        {
            get { return stepX; }
            set { stepX = value; }
        }

        public int StepY
        {
            get { return stepY; }
            set { stepY = value; }
        }

        public bool Button1
        {
            get { return button1; }
            set { button1 = value; }
        }

        public bool Button2
        {
            get { return button2; }
            set { button2 = value; }
        }

        public bool Button2Down
        {
            get { return button2Down; }
            set { button2Down = value; }
        }

        public bool Locked
        {
            get { return locked; }
            // Any assignment, true or false, runs update(0f) at once, which clears every per-frame
            // value; on a GamePadController it also polls the pad again and shifts its previous
            // state.
            set { locked = value; update(0f); }
        }

        public bool Button3
        {
            get { return button3; }
            set { button3 = value; }
        }
        
        public bool Button3Down
        {
            get { return button3Down; }
            set { button3Down = value; }
        }

        public bool Button4
        {
            get { return button4; }
            set { button4 = value; }
        }

        bool button3, button4;

        public static void loadContent()
        {
            playerIndices.Add(PlayerIndex.One);
            playerIndices.Add(PlayerIndex.Two);
            playerIndices.Add(PlayerIndex.Three);
            playerIndices.Add(PlayerIndex.Four);
        }

        public static List<PlayerIndex> PlayerIndices
        {
            get { return Controller.playerIndices; }
            set { Controller.playerIndices = value; }
        }

        /// <summary>
        /// Resets the per-frame outputs to neutral; Button3, Button4, Button2Down and Button3Down
        /// are not touched here. Overrides call this first and then set only what is active.
        /// </summary>
        public virtual void update(float time)
        {
            this.Button1 = this.Button2 = false;
            this.Jump = 0;
            this.changeWeapon = 0;
            this.changeWeaponDown = 0;
            this.browse = 0;
            this.Move = this.targetVector = Vector2.Zero;
            this.LaunchRope = this.Shoot = false;
            this.stepX = this.stepY = 0;
        }

        /// <summary>
        /// Needs Players to hold at least one entry, or two in multiplayer.
        /// </summary>
        public static void lockAllControllers()
        {
            if (TheGame.Get.MainController != null)
            {
                TheGame.Get.MainController.Locked = true;
            }

            TheGame.Get.Players[0].Controller.Locked = true;
            if (TheGame.Get.IsMultiplayer) TheGame.Get.Players[1].Controller.Locked = true;
        }

        private static bool vibrationsEnabled = true;

        public static bool VibrationsEnabled
        {
            get { return Controller.vibrationsEnabled; }
            set { Controller.vibrationsEnabled = value; }
        }

        /// <summary>
        /// Indexed by (int)PlayerIndex, so slots 0 to 3 match pads One to Four.
        /// </summary>
        static float[] vibrations = new float[4];
        public static void updateVibration(float time)
        {
            for (int i = 0; i < 4; i++)
            {
                // Fades 2 units per second: a level of 1.0 with time 0.25 drops to 0.5, and after
                // 0.5 seconds in total it reaches 0 and is clamped there.
                vibrations[i] -= 2f * time;
                if (vibrations[i] < 0) vibrations[i] = 0;
            }
            foreach (PlayerIndex playerIndex in PlayerIndices)
            {
                if (VibrationsEnabled)
                    GamePad.SetVibration(playerIndex, vibrations[(int)playerIndex], vibrations[(int)playerIndex]);
                else
                    GamePad.SetVibration(playerIndex, 0, 0);
            }
        }

        public static void setVibration(PlayerIndex playerIndex, float vibration)
        {
            // Only raises the level, so the strongest request wins: at 0.8 a request of 0.2 is
            // ignored, while at 0.3 a request of 0.8 sets 0.8.
            if (vibrations[(int)playerIndex] < vibration) vibrations[(int)playerIndex] = vibration;
        }

        private static MouseState mouseState;
        private static MouseState previousMouseState;
        
        public static void UpdateMouseState()
        {
            // The old state must be saved before reading the new one so ClickInArea can see a
            // released-to-pressed change.
            previousMouseState = mouseState;
            mouseState = Mouse.GetState();  
        }

        /// <summary>
        /// Does nothing here; GamePadController routes it to the static table for its pad.
        /// </summary>
        public virtual void setVibration(float vibration)
        {
        }
        
        public static bool ClickInArea(Vector2 leftTop, Vector2 rightBottom)
        {
            // True only on the single frame the left button goes down while the crosshair is
            // inside the area.
            return HoveringInArea(leftTop, rightBottom) && previousMouseState.LeftButton == ButtonState.Released && mouseState.LeftButton == ButtonState.Pressed; 
        }

        public static bool HoveringInArea(Vector2 leftTop, Vector2 rightBottom)
        {
            // Tests the game's crosshair position, not the raw mouse position, and includes the
            // edges.
            return TheGame.Get.crosshairPosition.X >= leftTop.X && TheGame.Get.crosshairPosition.Y >= leftTop.Y && TheGame.Get.crosshairPosition.X <= rightBottom.X && TheGame.Get.crosshairPosition.Y <= rightBottom.Y ;
        }

        public static bool ClickInArea2(Vector2 leftTop, Vector2 size)
        {
            // Turns a size into a corner: leftTop (100,50) with size (200,40) tests up to
            // (300,90).
            return ClickInArea(leftTop, leftTop + size);
        }

        public static bool HoldingInArea(Vector2 leftTop, Vector2 rightBottom)
        {
            // Unlike ClickInArea, stays true on every frame the button is held.
            return HoveringInArea(leftTop, rightBottom) && mouseState.LeftButton == ButtonState.Pressed; 
        }

        public static bool Back()
        {
            // Reads the current key state with no edge check, so it is true on every frame Escape
            // is held.
            return Keyboard.GetState().IsKeyDown(Keys.Escape);
        }
    }
   
}
