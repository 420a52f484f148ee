/*
 * Shows a fixed credits screen and returns to the main menu when its bottom-right corner is
 * clicked or back is pressed. The single instance is created in loadContent and reached through
 * Get.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes	{
	public class CreditsMenu : Menu	{
		private static CreditsMenu instance;

		public static CreditsMenu Get	{
			get { return instance; }
		}

		public static void	loadContent()	{
			instance = new CreditsMenu();
		}

		public CreditsMenu()	{
            
        }

		public override void setActive()	{
		}

		public override void	update(float time)	{
			base.update (time);

			// The back area is the 150 by 70 rectangle in the viewport's bottom-right corner;
			// Controller.Back() also counts as going back.
			Boolean	back = Controller.ClickInArea (RenderTools.CurrentViewportSize - new Vector2 (150, 70), RenderTools.CurrentViewportSize);
			back |= Controller.Back ();

			if(back) {
				TheGame.Get.setCurrentMenu(MainMenu.Get);
				// The main controller is locked right after switching to the main menu.
				TheGame.Get.MainController.Locked = true;
            }

		}

		public override void	draw(SpriteBatch spriteBatch)	{
			base.draw (spriteBatch);

			float	titleScale = 0.24f;
			float	headerScale = 0.2f;
			float	textScale = 0.7f;
            float yPos = 230.0f;

			spriteBatch.Begin ();

			// Each position is multiplied by textScale 0.7 after yPos is advanced. So the title at
			// (30, 230) lands at (21, 161), and each 35-unit step becomes 24.5 pixels on screen.
			drawLineWithBackground(spriteBatch, "Credits", new Vector2(30, yPos) * textScale, titleScale, 1);


            yPos += 80.0f;
			drawLineWithBackground(spriteBatch, "Game Development", new Vector2(50, yPos) * textScale, headerScale, 1);
			yPos += 35;
			drawLineWithBackground(spriteBatch, "Alex Sample", new Vector2(30, yPos) * textScale, titleScale, 1);

			yPos += 60;
			drawLineWithBackground(spriteBatch, "Music", new Vector2(50, yPos) * textScale, headerScale, 1);
			yPos += 35;
			drawLineWithBackground(spriteBatch, "Kevin MacLeod", new Vector2(30, yPos) * textScale, titleScale, 1);


			// A single control hint for leaving the screen, using bButton.
			drawControlInfo(spriteBatch, "Back", bButton, 0, 1);

			spriteBatch.End();
		}
		
	}
}
