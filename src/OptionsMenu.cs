/*
 * Runs the options screen. update turns clicks in fixed rectangles into changes to music and sound
 * volume, bloom, display mode and windowed state, and draw shows the matching rows with their
 * current values. Both lay out rows 50 pixels apart from basePos, which setActive anchors 293
 * pixels above the bottom of the viewport. setActive also records the display mode and windowed
 * state, so leaving with Back reapplies the display mode only if either changed, then returns to
 * CameFrom and saves settings to file.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Snakes
{
    public class OptionsMenu : Menu
    {
        const int numPositions = 5;

        static OptionsMenu instance;

        bool currentWindowed;
        /// <summary>
        /// Menu that Back returns to; it also decides whether draw dims the screen behind.
        /// </summary>
        Menu cameFrom;
        int numAlbums;
        int activeItem;

        /// <summary>
        /// Display mode index captured in setActive along with currentWindowed; Back compares both
        /// to decide whether the display mode is reapplied.
        /// </summary>
        int currentDisplay;

        String storedAlbumTitle = "";
        int storedAlbumIndex = -1;

        Vector2 arrowSize = new Vector2(32, 32);
        Vector2 basePos = new Vector2(13, 172);

        public OptionsMenu()
        {
        }

        public static OptionsMenu Get
        {
            get { return instance; }
        }

        public static void loadContent()
        {
            instance = new OptionsMenu();
        }

        public override void setActive()
        {
            base.setActive();

            // Anchored to the bottom, so the menu keeps the same distance from the lower edge at
            // any resolution.
            basePos = new Vector2(10, RenderTools.CurrentViewportSize.Y - 293);

            currentDisplay = TheGame.Get.displayModeIndex;
            currentWindowed = !TheGame.Get.Graphics.IsFullScreen;
        }

        public Menu CameFrom
        {
            get { return cameFrom; }
            set { cameFrom = value; }
        }

        String getAlbumTitle(int index)
        {
            return storedAlbumTitle;
        }

        bool isAlbumSelection()
        {
            return MusicManager.Get.NumSongsSets + numAlbums > 1;
        }

        /// <summary>
        /// Steps displayModeIndex in the given direction, wrapping at both ends, until it reaches a
        /// mode with the current refresh rate or returns to the start index. Example with three
        /// modes, index 0 and direction +1: it tries 1, then 2, and if neither matches it stops
        /// back at 0, leaving the index unchanged.
        /// </summary>
        void nextResolution(int direction)
        {
            int currentIndex = TheGame.Get.displayModeIndex;
            int currentRefreshRate = TheGame.Get.GraphicsDevice.DisplayMode.RefreshRate;

            DisplayMode currentMode;
            do
            {
                TheGame.Get.displayModeIndex += direction;

                if( TheGame.Get.displayModeIndex < 0 )
                    TheGame.Get.displayModeIndex = TheGame.Get.displayModes.Count - 1;

                if( TheGame.Get.displayModeIndex >= TheGame.Get.displayModes.Count )
                    TheGame.Get.displayModeIndex = 0;

                currentMode = TheGame.Get.displayModes[ TheGame.Get.displayModeIndex ];
            } while( currentMode.RefreshRate != currentRefreshRate && TheGame.Get.displayModeIndex != currentIndex );
        }

        public override void update(float time)
        {
            base.update(time);

            // Click areas are measured from basePos. sizeVector (280, 43) offsets to a row's value
            // column, decSize (20, 40) is an arrow's size, incSize (110, 0) is the gap from the
            // left arrow to the right one, and point is one 50-pixel row step.
            Vector2 sizeVector = new Vector2(13 + 280, 215) - new Vector2(13, 172);
            Vector2 decSize = new Vector2(20, 40);
            Vector2 incSize = new Vector2(110, 0);
            Vector2 point = new Vector2( 0, 50 );

            if (Controller.ClickInArea(basePos + sizeVector, basePos + sizeVector + decSize ))
            {
                // Music volume moves in steps of 0.1 and is drawn as a rounded percentage.
                MusicManager.Get.UserMusicVolume -= 0.1f;
            }

            if( Controller.ClickInArea( basePos + incSize + sizeVector, basePos + incSize + sizeVector + decSize ) )
            {
                MusicManager.Get.UserMusicVolume += 0.1f;
            }

            if( Controller.ClickInArea( basePos + point - new Vector2( 10, 10 ) + sizeVector, basePos + decSize + point + new Vector2( 10, 10 ) + sizeVector ) )
            {
                // Plays the pistol shot at the new sound volume so the change can be heard.
                SoundManager.Get.UserSoundVolume -= 0.1f;
                Pistol.thisShootSound.Play( SoundManager.Get.UserSoundVolume, 0, 0 );
            }

            if( Controller.ClickInArea( basePos + incSize + point - new Vector2( 10, 10 ) + sizeVector, basePos + incSize + point + decSize + new Vector2( 10, 10 ) + sizeVector ) )
            {
                SoundManager.Get.UserSoundVolume += 0.1f;
                Pistol.thisShootSound.Play( SoundManager.Get.UserSoundVolume, 0, 0 );
            }

            // Bloom toggles on a click in the 110 by 50 area of its row's value column.
            if( Controller.ClickInArea( basePos + point * 2 + sizeVector, basePos + incSize + point * 3 + sizeVector ) )
            {
                TheGame.Get.bloom.Enabled = !TheGame.Get.bloom.Enabled;
            }

            if( Controller.ClickInArea( basePos + point * 3 - new Vector2( 10, 10 ) + sizeVector, basePos + decSize + point * 3 + new Vector2( 10, 10 ) + sizeVector ) )
            {
                nextResolution( -1 );
            }

            // The right resolution arrow's area is 100 pixels further right than the other right
            // arrows, matching where draw places that arrow.
            if( Controller.ClickInArea( basePos + incSize + point * 3 - new Vector2( 10, 10 ) + new Vector2( 100, 0 ) + sizeVector, basePos + incSize + point * 3 + decSize + new Vector2( 10, 10 ) + new Vector2( 100, 0 ) + sizeVector ) )
            {
                nextResolution( 1 );
            }

            if( Controller.ClickInArea( basePos + point * 4 + sizeVector, basePos + incSize + point * 5 + sizeVector ) )
            {
                TheGame.Get.windowed = !TheGame.Get.windowed;
            }

            // Back is either a click in the 150 by 70 area at the bottom-right corner or the
            // controller's back input.
            bool back = Controller.ClickInArea2( RenderTools.CurrentViewportSize - new Vector2( 150, 70 ), new Vector2( 150, 70 ) );
            back |= Controller.Back();

            if( back )
            {
                TheGame.Get.setCurrentMenu( CameFrom );

                // ApplyDisplayMode runs only if the mode index or the windowed flag differs from
                // the values captured in setActive.
                if( currentDisplay != TheGame.Get.displayModeIndex || currentWindowed != TheGame.Get.windowed )
                    TheGame.Get.ApplyDisplayMode();

                // Settings are saved on every exit, whether or not anything changed.
                TheGame.Get.SaveStateToFile();
            }

        }
        public override void draw(SpriteBatch spriteBatch)
        {
            // When opened from the pause menu, a 70%-opaque dark grey layer covers the paused game
            // before the menu itself is drawn.
            if( CameFrom is PauseMenu )
            {
                spriteBatch.Begin();
                RenderTools.drawTexture2D( spriteBatch, greyGradientBG, Vector2.Zero, RenderTools.CurrentViewportSize, new Color( 0.2f, 0.2f, 0.2f, 0.7f ) );
                spriteBatch.End();
            }

            base.draw(spriteBatch);
            spriteBatch.Begin();

            int curOffset = 0;
            Vector2 sizeVector = new Vector2(300, 0);
            Vector2 incVector = new Vector2(0, 50);

            float font = 0.2f;

            curOffset = 1;
            // Rows use curOffset 1 to 5, each 50 pixels below the last. Values are drawn 300
            // pixels right of the label, with arrows 20 pixels left of the value and 90 pixels
            // right of it.
            RenderTools.drawText( spriteBatch, "Music volume:", basePos + incVector * curOffset, font, fontColor );
            RenderTools.drawText( spriteBatch, Math.Round( MusicManager.Get.UserMusicVolume * 100 ) + "%", basePos + incVector * curOffset + sizeVector, font, fontColor );
            RenderTools.drawTexture2D( spriteBatch, DayMode.arrowLeft, basePos + incVector * curOffset + sizeVector - new Vector2( 20, 7 ), new Vector2( 20, 40 ), Color.White );
            RenderTools.drawTexture2D( spriteBatch, DayMode.arrowRight, basePos + incVector * curOffset + sizeVector - new Vector2( -90, 7 ), new Vector2( 20, 40 ), Color.White );

            curOffset = 2;
            RenderTools.drawText( spriteBatch, "Sound volume:", basePos + incVector * curOffset, font, fontColor );
            RenderTools.drawText( spriteBatch, Math.Round( SoundManager.Get.UserSoundVolume * 100 ) + "%", basePos + incVector * curOffset + sizeVector, font, fontColor );
            RenderTools.drawTexture2D( spriteBatch, DayMode.arrowLeft, basePos + incVector * curOffset + sizeVector - new Vector2( 20, 7 ), new Vector2( 20, 40 ), Color.White );
            RenderTools.drawTexture2D( spriteBatch, DayMode.arrowRight, basePos + incVector * curOffset + sizeVector - new Vector2( -90, 7 ), new Vector2( 20, 40 ), Color.White );

            curOffset = 3;
            RenderTools.drawText( spriteBatch, "Bloom effect:", basePos + incVector * curOffset, font, fontColor );
            RenderTools.drawText( spriteBatch, TheGame.Get.bloom.Enabled ? "On" : "Off", basePos + incVector * curOffset + sizeVector, font, fontColor );

            curOffset = 4;
            RenderTools.drawText( spriteBatch, "Resolution:", basePos + incVector * curOffset, font, fontColor );
            RenderTools.drawTexture2D( spriteBatch, DayMode.arrowLeft, basePos + incVector * curOffset + sizeVector - new Vector2( 20, 7 ), new Vector2( 20, 40 ), Color.White );
            RenderTools.drawTexture2D( spriteBatch, DayMode.arrowRight, basePos + incVector * curOffset + sizeVector - new Vector2( -190, 7 ), new Vector2( 20, 40 ), Color.White );
            // Shows the selected display mode, which takes effect only when Back applies it.
            RenderTools.drawText( spriteBatch, " " + TheGame.Get.displayModes[TheGame.Get.displayModeIndex].Width + "x" + TheGame.Get.displayModes[TheGame.Get.displayModeIndex].Height, basePos + incVector * curOffset + sizeVector, font, fontColor );

            curOffset = 5;
            RenderTools.drawText( spriteBatch, "Fullscreen:", basePos + incVector * curOffset, font, fontColor );
            RenderTools.drawText( spriteBatch, TheGame.Get.windowed ? "Off" : "On", basePos + incVector * curOffset + sizeVector, font, fontColor );

            drawControlInfo( spriteBatch, "Back", bButton, 0, 1 );

            spriteBatch.End();
        }
    }
}
