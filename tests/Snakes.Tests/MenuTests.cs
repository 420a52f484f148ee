using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Snakes.Tests
{
    /// <summary>The pause menu and the options.</summary>
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture fixture;

        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void EscapePausesTheNightAndPauseExitReturnsToTheMainMenu()
        {
            fixture.NewGame();
            fixture.Key(Keys.Escape, true);
            fixture.Key(Keys.Escape, false);
            fixture.WaitFor(() => fixture.Game.CurrentMenu is PauseMenu && fixture.Game.IsPaused);
            // The pause menu takes no choice in its first 0.4 s.
            Thread.Sleep(500);
            fixture.Click(new Vector2(40, 20 + 2 * 50 + 10));
            fixture.WaitFor(() => fixture.Game.CurrentMenu is MainMenu && fixture.Game.CurrentMode is DemoMode && !fixture.Game.IsPaused);
        }

        [Fact]
        public void ScoreThresholdsAndCreditsOpenFromTheMainMenuAndCloseBackToIt()
        {
            fixture.Run(() => fixture.Game.setCurrentMenu(MainMenu.Get));
            fixture.Click(new Vector2(60, 20 + 1 * 50 + 10));
            fixture.WaitFor(() => fixture.Game.CurrentMenu is HighscoresMenu && HighscoresMenu.Get.ShowLocal);
            fixture.Click(fixture.ScreenSize - new Vector2(75, 35));
            fixture.WaitFor(() => fixture.Game.CurrentMenu is MainMenu);

            fixture.Click(new Vector2(60, 20 + 4 * 50 + 10));
            fixture.WaitFor(() => fixture.Game.CurrentMenu is CreditsMenu);
            fixture.Click(fixture.ScreenSize - new Vector2(75, 35));
            fixture.WaitFor(() => fixture.Game.CurrentMenu is MainMenu);
        }

        [Fact]
        public void VolumesSetInOptionsAreSavedAndLoadedBack()
        {
            fixture.Run(() => fixture.Game.setCurrentMenu(MainMenu.Get));
            fixture.Click(new Vector2(60, 20 + 3 * 50 + 10));
            fixture.WaitFor(() => fixture.Game.CurrentMenu is OptionsMenu);
            float music = fixture.Run(() => MusicManager.Get.UserMusicVolume);
            float sound = fixture.Run(() => SoundManager.Get.UserSoundVolume);
            // The value column's arrows: music's right arrow, then sound's left arrow one row lower.
            Vector2 values = new Vector2(10, fixture.ScreenSize.Y - 293) + new Vector2(280, 43);
            fixture.Click(values + new Vector2(110 + 10, 20));
            fixture.Click(values + new Vector2(10, 50 + 20));
            fixture.Click(fixture.ScreenSize - new Vector2(75, 35));
            fixture.WaitFor(() => fixture.Game.CurrentMenu is MainMenu);

            fixture.Run(() =>
            {
                MusicManager.Get.UserMusicVolume = 0;
                SoundManager.Get.UserSoundVolume = 0;
                typeof(TheGame).GetMethod("LoadStateFromFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fixture.Game, null);
            });
            Assert.Equal(music + 0.1f, fixture.Run(() => MusicManager.Get.UserMusicVolume), 3);
            Assert.Equal(sound - 0.1f, fixture.Run(() => SoundManager.Get.UserSoundVolume), 3);
        }
    }
}
