/*
 * Drives the running game from the shared "Game" fixture by key presses and clicks at fixed menu
 * coordinates, then polls with WaitFor until the menu, mode or pause state it expects appears.
 * Main-menu rows sit 50 px apart from y 20, and each click lands 10 px into its row. The volume
 * and display-mode tests change a value, reach the savegame and call the private LoadStateFromFile
 * through reflection. The last test instead launches Snakes.exe under mono with its own
 * XDG_CONFIG_HOME and watches the savegame it writes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Snakes.Tests
{
    /// <summary>The pause menu, and the options with the savegame that keeps them.</summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Shared by every class in the "Game" collection, so each test sets the menu or game it
        /// starts from rather than rely on what the last one left.
        /// </summary>
        readonly GameFixture fixture;

        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void EscapePausesTheNightAndPauseExitReturnsToTheMainMenu()
        {
            fixture.NewGame();
            // Down and then up, so the game sees one whole press.
            fixture.Key(Keys.Escape, true);
            fixture.Key(Keys.Escape, false);
            fixture.WaitFor(() => fixture.Game.CurrentMenu is PauseMenu && fixture.Game.IsPaused);
            // The pause menu takes no choice in its first 0.4 s.
            Thread.Sleep(500);
            // y = 20 + 2 * 50 + 10 = 130, the third row.
            fixture.Click(new Vector2(40, 20 + 2 * 50 + 10));
            fixture.WaitFor(() => fixture.Game.CurrentMenu is MainMenu && fixture.Game.CurrentMode is DemoMode && !fixture.Game.IsPaused);
        }

        [Fact]
        public void ScoreThresholdsAndCreditsOpenFromTheMainMenuAndCloseBackToIt()
        {
            fixture.Run(() => fixture.Game.setCurrentMenu(MainMenu.Get));
            fixture.Click(new Vector2(60, 20 + 1 * 50 + 10));
            fixture.WaitFor(() => fixture.Game.CurrentMenu is HighscoresMenu && HighscoresMenu.Get.ShowLocal);
            // The bottom-right button, 75 px left of and 35 px above the corner, closes the high
            // scores, the credits and the options alike.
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
            // Read before clicking, so the expected volumes of +0.1 and -0.1 follow from whatever
            // was set before.
            float music = fixture.Run(() => MusicManager.Get.UserMusicVolume);
            float sound = fixture.Run(() => SoundManager.Get.UserSoundVolume);
            // The value column's arrows: music's right arrow, then sound's left arrow one row lower.
            Vector2 values = new Vector2(10, fixture.ScreenSize.Y - 293) + new Vector2(280, 43);
            // Music's right arrow at (290 + 120, H - 250 + 20).
            fixture.Click(values + new Vector2(110 + 10, 20));
            // Sound's left arrow at (300, H - 180), 50 px below music's row.
            fixture.Click(values + new Vector2(10, 50 + 20));
            fixture.Click(fixture.ScreenSize - new Vector2(75, 35));
            fixture.WaitFor(() => fixture.Game.CurrentMenu is MainMenu);

            fixture.Run(() =>
            {
                // Zeroed so that volumes matching the asserts can only have come from the file.
                MusicManager.Get.UserMusicVolume = 0;
                SoundManager.Get.UserSoundVolume = 0;
                // LoadStateFromFile is non-public, so it is reached by reflection and takes no
                // arguments.
                typeof(TheGame).GetMethod("LoadStateFromFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fixture.Game, null);
            });
            // Compared to 3 decimal places, allowing for float rounding on the way through the
            // file.
            Assert.Equal(music + 0.1f, fixture.Run(() => MusicManager.Get.UserMusicVolume), 3);
            Assert.Equal(sound - 0.1f, fixture.Run(() => SoundManager.Get.UserSoundVolume), 3);
        }
    
        [Fact]
        public void ASavedDisplayModePastTheModeListLeavesTheModeInUse()
        {
            int inUse = fixture.Run(() => fixture.Game.displayModeIndex);
            fixture.Run(() =>
            {
                // The game's own savegame, with the display mode one past the end of the list.
                fixture.Game.SaveStateToFile();
                // Single fails the test if there is no savegame or more than one under the
                // configured directory.
                string savegame = Directory.GetFiles(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "savegame", SearchOption.AllDirectories).Single();
                string saved = File.ReadAllText(savegame);
                // Swaps the text before the first space for the count: with 5 modes the first
                // number becomes 5, one past the last index, and the rest of the file stays as it
                // was.
                File.WriteAllText(savegame, fixture.Game.displayModes.Count + saved.Substring(saved.IndexOf(' ')));
                typeof(TheGame).GetMethod("LoadStateFromFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fixture.Game, null);
            });

            Assert.Equal(inUse, fixture.Run(() => fixture.Game.displayModeIndex));
        }

        [Fact]
        public void AGameWhoseSavedDisplayModeIsPastTheModeListStarts()
        {
            // A new directory each run, so no earlier savegame is there.
            string config = Path.Combine(Path.GetTempPath(), "snakes-start-" + Guid.NewGuid());
            try
            {
                string savegame = startUntilSaved(config);
                // Display mode 99 and windowed, cut short after them.
                File.WriteAllText(savegame, "99 1 ");

                // The second start must write a complete savegame again, and its first number can
                // no longer be 99.
                Assert.NotEqual("99", File.ReadAllText(startUntilSaved(config)).Split(' ')[0]);
            }
            finally
            {
                // Deletes the directory even when an assertion failed.
                Directory.Delete(config, true);
            }
        }

        /// <summary>
        /// Starts the game as the README does (mono Snakes.exe), its savegame under the given
        /// XDG_CONFIG_HOME, and stops it once the savegame holds all eight numbers; returns its path.
        /// </summary>
        static string startUntilSaved(string config)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Snakes.exe");
            // UseShellExecute must be false for EnvironmentVariables to apply; the quotes keep a
            // path with spaces together.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe) };
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = config;
            using (Process game = Process.Start(info))
            {
                try
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    while (true)
                    {
                        // The directory may not exist until the game makes it.
                        string savegame = Directory.Exists(config) ? Directory.GetFiles(config, "savegame", SearchOption.AllDirectories).FirstOrDefault() : null;
                        // Empty entries are dropped, so trailing spaces do not count: "99 1 " has
                        // 2 numbers and is not taken as complete.
                        if (savegame != null && File.ReadAllText(savegame).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length == 8)
                            return savegame;
                        Assert.True(watch.Elapsed.TotalSeconds < 30, "The game did not start");
                        Thread.Sleep(200);
                    }
                }
                finally
                {
                    // Runs on return and on failure alike, and waits for the exit so the directory
                    // can be deleted afterwards.
                    game.Kill();
                    game.WaitForExit();
                }
            }
        }
    }
}
