/*
 * End-of-story screen kept as a singleton created by loadContent; setActive takes the main
 * controller, locks it and restarts a timer, and update switches to DemoMode when Button2 is
 * pressed after activation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Snakes;


namespace Snakes
{
	public class StoryGameEndedMenu : Menu
	{

		private static StoryGameEndedMenu instance;
		public static StoryGameEndedMenu Get
		{
			get { return instance; }
		}
		public static void loadContent()
		{
			instance = new StoryGameEndedMenu();
		}
		
		
		private Controller controller;
		
		public StoryGameEndedMenu()
		{
		}
		public override void setActive()
		{
			this.controller = TheGame.Get.MainController;
			this.controller.Locked = true;
			timeEnabled = 0;
		}
		public override void update(float time)
		{
			base.update(time);

			this.controller.update(time);

			bool startButton = false;
			bool continueButton = false;
			
			startButton = this.controller.Button1;
			continueButton = this.controller.Button2;


			timeEnabled += time;
			// Input is ignored until more than one second has accumulated since setActive.
			if (timeEnabled > 1)
			{
				if (continueButton)
				{
					TheGame.Get.startMode(DemoMode.Get);
				}
			}
		}
		
		public override void draw(SpriteBatch spriteBatch)
		{
			base.draw(spriteBatch);



			spriteBatch.Begin();

			spriteBatch.End();
		}


		float timeEnabled;
	}
}
