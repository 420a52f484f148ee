/*
 * Shows the level intro: a story paragraph scrolls up from the bottom of the screen over a
 * background, next to a Continue prompt with a button icon. setActive must run before update or
 * draw, because it sets the controller and builds the text block that draw reads at index 0.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Snakes
{
    public class LevelIntroMenu : Menu
    {
        /// <summary>
        /// Singleton made by loadContent and returned by Get.
        /// </summary>
        static LevelIntroMenu instance;

        float width = 600.0f;

        List<RenderTools.TextBlock> introTexts = new List<RenderTools.TextBlock>();

        float offset = 0;
        Controller controller;

        public LevelIntroMenu()
            : base()
        {
        }

        void createTexts()
        {
            introTexts.Clear();

            string text = "It all started one day when I was training in the forest. I was attacked with no warning " +
            "by strange aggresors. Some of them were armed with weapons I have never seen before. I had no " +
            "choice but to fight back and defeat them.";

            // Wraps the paragraph to 600 pixels at font scale 1.2, the same scale draw uses.
            introTexts.Add(new RenderTools.TextBlock(CommonTools.breakTextIntoLines(width, text, 1.2f)));
        }

        public static LevelIntroMenu Get
        {
            get { return instance; }
        }

        public static void loadContent()
        {
            instance = new LevelIntroMenu();
        }

        public override void setActive()
        {
            base.setActive();
            controller = TheGame.Get.MainController;

            // Restarts the scroll each time the menu opens.
            offset = 0;

            createTexts();
        }

        public override void update(float time)
        {
            base.update( time );
            controller.update(time);

            float scroleSpeedModifier = 1;

            // Scrolls at 20 pixels per second up to 87% of the viewport height. For a 720-pixel
            // viewport the cap is 626.4, reached after about 31 seconds, leaving the top of the
            // text at 93.6.
            offset += 20 * time * scroleSpeedModifier;

            if(offset > RenderTools.CurrentViewportSize.Y * 0.87f )
                offset = RenderTools.CurrentViewportSize.Y * 0.87f;

            bool next = controller.Button1;
        }

        public override void draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend  );
            RenderTools.drawTexture2D( spriteBatch, introBackground, Vector2.Zero, RenderTools.CurrentViewportSize, Color.White );
            // Text y is the viewport height minus offset, so the text starts at the bottom edge
            // and rises. x centers the 600-pixel column, then moves it 90 pixels left.
            RenderTools.drawTextLines(spriteBatch, new Vector2((RenderTools.CurrentViewportSize.X - width) / 2 - 90, RenderTools.CurrentViewportSize.Y - offset), new Vector2(width, 10000), false, introTexts[0], Color.White, 1.2f );

            RenderTools.drawTexture2D( spriteBatch, aButton, RenderTools.CurrentViewportSize * new Vector2(0.69f, 0.85f), new Vector2( 40, 40 ), Color.White );
            RenderTools.drawText( spriteBatch, "Continue", RenderTools.CurrentViewportSize * new Vector2( 0.69f, 0.85f ) + new Vector2( 40, 7 ), 1.2f, Color.White );

            spriteBatch.End();

            base.draw(spriteBatch);
        }
    }
}
