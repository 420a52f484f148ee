/*
 * Builds a vertical list of clickable text options, shows a tooltip for the option under the
 * pointer, and draws a shared logo corner. Subclasses call addOption in display order; each call
 * places a Frame 50 pixels below the previous one and appends a tooltip at the same index, so
 * options and tooltipLines stay aligned. Each update hit-tests every option through the Controller
 * and records the hovered index in activeOption; a click also calls optionAccepted. draw then
 * renders the frames and, when activeOption is not -1, that option's tooltip. The static
 * loadContent methods must run before any draw, because the textures they fill are static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RenderTools = Snakes.RenderTools;
using Snakes;

namespace Snakes
{
	public class ChoiceMenu : Menu
	{
		static Texture2D tooltipBG;
		static Texture2D logo;
		static Texture2D fbpage;


		/// <summary>
		/// One menu entry holding a position, its label and a description. The label's unscaled
		/// size is cached when Text is set, so draw can size the background without measuring the
		/// string every frame.
		/// </summary>
		public class	Frame	{
			private	float	highlightAlpha = 0;
			private static Texture2D	background;
			private static Texture2D	highlight;


			private Vector2	position = Vector2.Zero;
			public Vector2	Position	{
				get { return position; }
				set { position = value; }
			}


			private	string	text = "";
			public string Text	{
				get { return text; }
				// Measuring here requires GameUI.MainFont to be loaded before any option is added.
				set { text = value; textSize = GameUI.MainFont.MeasureString (text); }
			}

			private	string	description = "";
			public string Description	{
				get { return description; }
				set { description = value; }
			}


			Vector2 textSize;

			public static Vector2 tooltipSize = new Vector2(400, 120);
			public void	clearAlpha()	{
				highlightAlpha = 0;
			}

			public static void	loadContent()	{
				background = Menu.blend2Ways;
				highlight = Menu.blend2Ways;
			}

			public void	draw(SpriteBatch spriteBatch)	{
                Vector2 framesize = new Vector2(200, 45);
				float	textScale = 0.18f;
				Vector2	textScaledSize = textSize * textScale;
				// offsetX is half the space left over when the label, scaled by 0.18, is centred
				// in the 200-wide frame. For example, a label 500 wide scales to 90, giving
				// offsetX (200 - 90) / 2 = 55.
				int	offsetX = (int)((framesize.X - textScaledSize.X) * 0.5f);
				
				// The background width works out to the scaled label width plus 100, starting 50
				// pixels left of position. With offsetX 55 the width is 200 - 110 + 100 = 190,
				// spanning position.X - 50 to position.X + 140.
				spriteBatch.Draw (background, new Rectangle((int)position.X - 50, (int)position.Y - 8, (int)framesize.X - offsetX * 2 + 100, (int)framesize.Y),
                    Color.Black);
                RenderTools.drawTextLine(spriteBatch, position, framesize, false, text, Menu.fontColor, 0.20f);
			}

			/// <summary>
			/// Moves highlightAlpha up or down at 5 units per second and clamps it to 0..1, so a
			/// full fade takes 0.2 seconds.
			/// </summary>
			public void updateAlpha(float time, Boolean increase)	{
				highlightAlpha += time * (increase ? 1 : -1) * 5.0f;
				highlightAlpha = MathHelper.Clamp(highlightAlpha, 0, 1);
			}


		}

        protected const int baseYPos = 20;
        protected int currentYPos;
        /// <summary>
        /// options and tooltipLines are filled together by addOption, so index i in one list
        /// matches index i in the other.
        /// </summary>
        protected List<Frame>	options = new List<Frame>();
        protected int	activeOption;

        protected int xPosition = 10;
        protected Boolean	optionsEnabled = true;

        protected String	caption;

		protected List<RenderTools.TextBlock> tooltipLines = new List<RenderTools.TextBlock>();


        private Controller controller;

        public Controller Controller
        {
            get { return controller; }
            set { controller = value; }
        }


		public	ChoiceMenu()	{
			// -1 means no option is hovered. draw skips the tooltip for -1, and update falls back
			// to -1 when nothing is under the pointer.
			activeOption = -1;	//nothing should be highlighted

		}

		/// <summary>
		/// Fills the static textures shared by all menus. drawLogo reads logo and fbpage, so this
		/// must run before any draw.
		/// </summary>
		public static void	loadContent()	{
			tooltipBG = Menu.blend2Ways;
			
            logo = TheGame.Get.Content.Load<Texture2D>("UI/game_logo");
			fbpage = TheGame.Get.Content.Load<Texture2D>("UI/menu/fbpage");
		}

		public override void	draw(SpriteBatch spriteBatch)	{
			spriteBatch.Begin ();

			foreach (Frame frame in options)	{
				frame.draw (spriteBatch);
			}
            
			// The tooltip box sits 10 pixels from the left edge and 150 pixels above the bottom of
			// the viewport.
			Vector2	tooltipPos = new Vector2(10, RenderTools.CurrentViewportSize.Y) - new Vector2(0, 150);

            drawLogo(spriteBatch);
            
            if (activeOption != -1)	{
				RenderTools.drawTextLines (spriteBatch, tooltipPos, Frame.tooltipSize, true, tooltipLines[activeOption], Menu.fontColor, 0.24f);
            }
			
			spriteBatch.End ();
		}

		public static void	drawLogo(SpriteBatch spriteBatch)	{
            // The logo is a 224-pixel square scaled by TheGame.screenScale, placed at the top. Its
            // left edge is 225 scaled pixels from the right edge, which leaves one scaled pixel
            // free on the right.
            spriteBatch.Draw(logo, new Rectangle(spriteBatch.GraphicsDevice.Viewport.Width - (int)(225.0f * TheGame.screenScale)
                , 0, (int)(224.0f * TheGame.screenScale), (int)(224.0f * TheGame.screenScale)), Color.White.fromAlpha(1.0f));
			RenderTools.drawTexture2D (spriteBatch, fbpage, RenderTools.CurrentViewportSize - new Vector2(330, 112), new Vector2(330, 150), Color.White);
		}

		/// <summary>
		/// Appends a Frame at the running currentYPos, which starts at 0 and grows by 50 per call,
		/// so options appear from the top in call order. The description is broken into lines that
		/// fit the tooltip width minus 5 at scale 0.24, the same scale draw uses, and is stored at
		/// the matching index.
		/// </summary>
		public void	addOption(string text, string description)	{
			options.Add (new Frame ());
			options.Last ().Position = new Vector2 ((float)xPosition, (float)currentYPos);
			options.Last ().Text = text; options.Last().Description = description;

			currentYPos += 50;

			tooltipLines.Add(new RenderTools.TextBlock(CommonTools.breakTextIntoLines((Frame.tooltipSize.X - 5), description, 0.24f)));
		}

		
		/// <summary>
		/// Runs the controller first, so its click and hover state is current before the options
		/// are checked.
		/// </summary>
		public override void	update(float time)	{
			if (controller != null) {
				controller.update(time);
            }

			Boolean	activeElementFound = false;
			for(int i = 0; i < options.Count; ++i)	{

                // A click inside the option's 200 by 50 area accepts it at once. activeOption is
                // set first so that optionAccepted can read which option was chosen.
                if (Controller.ClickInArea(options[i].Position, options[i].Position + new Vector2(200, 50)))
                {
					activeOption = i;
					optionAccepted ();
					playSelectionSound();
				}
                // Hover decides which option stays highlighted. When two areas both contain the
                // pointer, the later option in the list overrides the earlier one.
                if (Controller.HoveringInArea(options[i].Position, options[i].Position + new Vector2(200, 50)))
                {
					activeOption = i;
					activeElementFound = true;
                }
            }

            // If an option was clicked but the pointer is over no option this frame, activeOption
            // is still reset here, after optionAccepted has already run.
            if(!activeElementFound) {
				activeOption = -1;
            }



            // Back comes from the controller's Button2 when a controller is set, and otherwise
            // from MenuControlAccess.Back. Subclasses act on it by overriding back.
            if(controller != null ? controller.Button2 : MenuControlAccess.Back)
            {
                back();
            }

			
		}

		/// <summary>
		/// Override point called from update with activeOption already set to the clicked index.
		/// The base version does nothing.
		/// </summary>
		public	virtual void	optionAccepted()	{
		}

		public	virtual void	back()	{
		}
	}

}
