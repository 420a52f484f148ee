/*
 * Fills the Controller values from one gamepad each time update runs. The base update clears
 * everything first, then the pad is read and compared with the previous read, so most actions fire
 * only on the frame a button or stick crosses its threshold. While Locked, nothing is reported
 * until both A and B are up, so a press held from the previous screen is not taken as new input.
 * Vibration requests go to the shared static table under this pad's index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Snakes
{
    class GamePadController : Controller
    {

        GamePadState previousGamePadState;
        GamePadState gamePadState;
        private PlayerIndex playerIndex;

        public GamePadController(PlayerIndex playerIndex)
            : base()
        {
            this.playerIndex = playerIndex;
        }

        public override void update(float time)
        {
            base.update(time);
            this.updateFromGamePad();
        }


        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
            set { playerIndex = value; }
        }

        public void updateFromGamePad()
        {
            // Shift before reading so the previous state always holds the last poll, which every
            // edge test below depends on.
            previousGamePadState = gamePadState;
            
            gamePadState = GamePad.GetState(playerIndex);

            if (Locked)
            {
                // Clearing Locked runs update(0f) again, which re-enters this method unlocked and
                // fills the inputs; the return then keeps those values.
                if (gamePadState.Buttons.A == ButtonState.Released && gamePadState.Buttons.B == ButtonState.Released) this.Locked = false;
                return;
            }

            // Press edge only, so holding a shoulder changes weapon once; with both pressed
            // together the later line wins and gives 1.
            if (gamePadState.Buttons.LeftShoulder == ButtonState.Pressed && previousGamePadState.Buttons.LeftShoulder != ButtonState.Pressed) changeWeapon = -1;
            if (gamePadState.Buttons.RightShoulder == ButtonState.Pressed && previousGamePadState.Buttons.RightShoulder != ButtonState.Pressed) changeWeapon = 1;

            // Level-triggered while a trigger is past half way; if both are, Browse ends as 1.
            if (gamePadState.Triggers.Left > 0.5f) Browse = -1;
            if (gamePadState.Triggers.Right > 0.5f) Browse = 1;
            // Unlike changeWeapon, set on every frame the shoulder is held.
            if (gamePadState.Buttons.LeftShoulder == ButtonState.Pressed) changeWeaponDown = -1;
            if (gamePadState.Buttons.RightShoulder == ButtonState.Pressed) changeWeaponDown = 1;
            
            // Dead zone of 0.2 stick length; below it move keeps the zero set by the base update.
            if (gamePadState.ThumbSticks.Left.Length() > 0.2)
            {
                move = gamePadState.ThumbSticks.Left;
            }


            // Jumps on a new B press or when the left trigger rises through 0.5, e.g. previous 0.4
            // and now 0.7 gives 1, and the next frame at 0.7 gives 0.
            jump = (gamePadState.Buttons.B == ButtonState.Pressed && previousGamePadState.Buttons.B != ButtonState.Pressed) || (gamePadState.Triggers.Left > 0.5f && previousGamePadState.Triggers.Left <= 0.5f) ? 1f : 0f;

            // A new click of either stick or a new A press launches the rope.
            launchRope = gamePadState.Buttons.LeftStick == ButtonState.Pressed && previousGamePadState.Buttons.LeftStick != ButtonState.Pressed ? true : 
                gamePadState.Buttons.RightStick == ButtonState.Pressed && previousGamePadState.Buttons.RightStick != ButtonState.Pressed ? true : 
                gamePadState.Buttons.A == ButtonState.Pressed && !(previousGamePadState.Buttons.A == ButtonState.Pressed) ? true : false;

            // Held, not edge-triggered, so shooting continues while the trigger or Y stays down.
            shoot = gamePadState.Triggers.Right > 0.5f || gamePadState.Buttons.Y == ButtonState.Pressed;

            targetVector = gamePadState.ThumbSticks.Right;

            // A step fires once as the stick crosses 0.5 either way: X going from 0.3 to 0.6 gives
            // 1, staying at 0.6 next frame gives 0.
            stepX = (gamePadState.ThumbSticks.Left.X < -0.5f && previousGamePadState.ThumbSticks.Left.X >= -0.5f) ? -1 : ((gamePadState.ThumbSticks.Left.X > 0.5f && previousGamePadState.ThumbSticks.Left.X <= 0.5f) ? 1 : 0);
            stepY = (gamePadState.ThumbSticks.Left.Y < -0.5f && previousGamePadState.ThumbSticks.Left.Y >= -0.5f) ? -1 : ((gamePadState.ThumbSticks.Left.Y > 0.5f && previousGamePadState.ThumbSticks.Left.Y <= 0.5f) ? 1 : 0);

            // The D-pad is only consulted when the stick gave no step on that axis.
            if (stepX == 0) stepX = (gamePadState.DPad.Left == ButtonState.Pressed && previousGamePadState.DPad.Left != ButtonState.Pressed) ? -1 : ((gamePadState.DPad.Right == ButtonState.Pressed && previousGamePadState.DPad.Right != ButtonState.Pressed) ? 1 : 0);
            if (stepY == 0) stepY = (gamePadState.DPad.Down == ButtonState.Pressed && previousGamePadState.DPad.Down != ButtonState.Pressed) ? -1 : ((gamePadState.DPad.Up == ButtonState.Pressed && previousGamePadState.DPad.Up != ButtonState.Pressed) ? 1 : 0);
   

            // The same A press edge that also launches the rope.
            button1 = gamePadState.Buttons.A == ButtonState.Pressed && !(previousGamePadState.Buttons.A == ButtonState.Pressed);
            button2 = gamePadState.Buttons.B == ButtonState.Pressed && !(previousGamePadState.Buttons.B == ButtonState.Pressed);
            this.Button2Down = gamePadState.Buttons.B == ButtonState.Pressed;

            
            Button3 = gamePadState.Buttons.X == ButtonState.Pressed && !(previousGamePadState.Buttons.X == ButtonState.Pressed);
            this.Button3Down = gamePadState.Buttons.X == ButtonState.Pressed;
            Button4 = gamePadState.Buttons.Y == ButtonState.Pressed && !(previousGamePadState.Buttons.Y == ButtonState.Pressed);
        }

        public override void setVibration(float vibration)
        {
            Controller.setVibration(playerIndex, vibration);
        }
        
        /// <summary>
        /// Polls all four pads directly, ignoring controller instances and Locked.
        /// </summary>
        public static bool anyPlayerPressesX()
        {
            return GamePad.GetState(PlayerIndex.One).Buttons.X == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Two).Buttons.X == ButtonState.Pressed
                || GamePad.GetState(PlayerIndex.Three).Buttons.X == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Four).Buttons.X == ButtonState.Pressed;
        }

    }
   
}
