/*
 * Base for the game's menus: update, draw and setActive are empty virtuals that screens override,
 * and static helpers draw shared control hints and translucent backgrounds. Textures and the
 * selection sound are static fields shared by all menus; loadContent assigns only the selection
 * sound, the gradient and the two-way blend texture, and drawBackground needs the latter loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Snakes;

namespace Snakes
{
	public class Menu
	{
		public const float nightAlpha = 1.0f;

		public static Color fontColor = new Color(255,255,255);


		static Texture2D fullscreenMenuBG;

		public static Texture2D FullscreenMenuBG
		{
			get { return Menu.fullscreenMenuBG; }
		}

		public static Texture2D aButton;
		public static Texture2D bButton;
		public static Texture2D xButton;
		public static Texture2D yButton;
		public static Texture2D arrow;
		public static Texture2D background;
		public static Texture2D greyGradientBG;
		public static Texture2D introBackground;

		public static Texture2D blend2Ways;


		public static Texture2D leftStick;
		public static Texture2D rightStick;

		public static Texture2D leftTrigger;
		public static Texture2D rightTrigger;

		public static Texture2D triggers;
		public static Texture2D shoulders;

		public static SoundEffect selectionSound;

		public static void loadContent()
		{
			selectionSound = TheGame.Get.Content.Load<SoundEffect>("UI/selection");

			greyGradientBG = TheGame.Get.Content.Load<Texture2D>("ui/menu/gradient");
			blend2Ways = TheGame.Get.Content.Load<Texture2D>("UI/blend_2ways");
			
		}

		public void playSelectionSound()
		{
			SoundManager.Get.playSingleSound(selectionSound, 1);
		}

		public virtual void update(float time)
		{
		}

		public virtual void draw(SpriteBatch spriteBatch)
		{
		}

		public virtual void setActive()
		{
		}
		/// <summary>
		/// Panel at a fixed spot with two 64 pixel button icons stacked, X or A on top and B below,
		/// each label starting right of its icon and 16 pixels down.
		/// </summary>
		public static void drawControlInfo(SpriteBatch spriteBatch, string a, string b, bool useX)
		{
			var dimensions = new Vector2(64, 64);
			var basePos = new Vector2(420, 450);
			var backgroundSize = new Vector2(450, 148);
			drawBackground(spriteBatch, basePos - new Vector2(7, 8), backgroundSize, Color.White);
			RenderTools.drawTexture2D(spriteBatch, useX ? Menu.xButton : Menu.aButton, basePos, dimensions, Color.White);
			RenderTools.drawText(spriteBatch, a, basePos + new Vector2(dimensions.X, 16), 0.25f, Color.White);


			RenderTools.drawTexture2D(spriteBatch, Menu.bButton, basePos + new Vector2(0, dimensions.Y), dimensions, Color.White);
			RenderTools.drawText(spriteBatch, b, basePos + new Vector2(dimensions.X, 16 + dimensions.Y), 0.25f, Color.White);

		}


		public static void drawControlInfo(SpriteBatch spriteBatch, string a, Texture2D button, Vector2 pos)
		{
		}

		/// <summary>
		/// Shifted up and left by 10 pixels at half alpha; the size is not enlarged to match the
		/// shift.
		/// </summary>
		public static void drawSmallBackground(SpriteBatch spriteBatch, Vector2 basePos, Vector2 size)
		{
			RenderTools.drawTexture2D(spriteBatch, Menu.background, basePos - new Vector2(10), size, new Color(1f, 1f, 1f, 0.5f));
		}

		public static void drawAContinue(SpriteBatch spriteBatch)
		{
			var dimensions = new Vector2(50, 50);
			var basePos = new Vector2(880, 550);
			RenderTools.drawTexture2D(spriteBatch, Menu.aButton, basePos, dimensions, Color.White);
			RenderTools.drawText(spriteBatch, "Continue", basePos + new Vector2(dimensions.X, 16), 0.25f, fontColor);
		}
		public static void drawBackground(SpriteBatch spriteBatch, Vector2 position, Vector2 size, Color color)
		{
			RenderTools.drawTexture2D(spriteBatch, blend2Ways, position, size, color);
		}

		/// <summary>
		/// Anchors a hint to the bottom-right of the viewport and grows it leftward by the text
		/// width at scale 0.27. Slot n sits 65 * n + 10 pixels up, so slot 2 is raised by 140; slot
		/// 10 is a special case placed at the bottom, 680 pixels further left.
		/// </summary>
		public static void drawControlInfo(SpriteBatch spriteBatch, string text, Texture2D image, int slot, float alpha)
		{
			var imageDimensions = new Vector2(10, 43);
			var viewportSize = RenderTools.CurrentViewportSize;
			var slotOffset = new Vector2(0, 65 * slot + 10);
			if (slot == 10)
				slotOffset = new Vector2(680, 0);
			var stringMesSize = GameUI.MainFont.MeasureString(text).X * 0.27f;

			drawBackground(spriteBatch, viewportSize - imageDimensions - slotOffset - new Vector2(stringMesSize, 0)
				- new Vector2(60, 8), imageDimensions + new Vector2(stringMesSize, 0) + new Vector2(100, 16), Color.Black.fromAlpha(alpha));

			RenderTools.drawText(spriteBatch, text, viewportSize - imageDimensions - slotOffset - new Vector2(stringMesSize + 7, -5), 0.27f,
				Color.White.fromAlpha(alpha));
		}

		public static void drawLineWithBackground(SpriteBatch spriteBatch, string text, Vector2 position, float fontSize, float alpha)
		{
			// The background extends 17 percent of the text width and 8 percent of its height on
			// each side; the text is nudged down a tenth of a line height.
			var totalStringSize = GameUI.MainFont.MeasureString(text) * fontSize;
			var lineSize = GameUI.MainFont.MeasureString("X").Y * fontSize;
			var backgroundOffset = new Vector2(totalStringSize.X * 0.17f, totalStringSize.Y * 0.08f);

			Menu.drawBackground(spriteBatch, position - backgroundOffset,
			 totalStringSize + backgroundOffset * 2, Color.Black.fromAlpha(alpha));

			RenderTools.drawTextLine(spriteBatch, position + new Vector2(0, lineSize * 0.1f),
				totalStringSize, false, text, Menu.fontColor.fromAlpha(alpha), fontSize);
		}
	}
}
