/*
 * Plays nights through the shared fixture. One test starts from the main menu, walks right with D,
 * and holds the left button while the crosshair is set on the projected screen position of the
 * nearest living zombie until a kill is counted. Another kills all of night one's zombies at once,
 * then checks that the day follows and that its start button opens night two. The last test checks
 * that a zero-length collision query at the player's position includes the player.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Snakes.Tests
{
    /// <summary>
    /// The nights: Play Game, walking and shooting zombies for score and cash, and a cleared night
    /// going through the day to the next night.
    /// </summary>
    [Collection("Game")]
    public class NightTests
    {
        readonly GameFixture fixture;

        public NightTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Points the crosshair at the nearest living zombie; false when there is none.</summary>
        bool aimAtNearestZombie()
        {
            Player player = fixture.Game.Players[0];
            // Dead zombies are skipped, and the nearest is taken by straight-line distance from
            // the player; null when none is alive.
            Enemy zombie = Level.Get.Enemies.Where(e => !e.IsDead).OrderBy(e => (e.Position - player.Position).Length()).FirstOrDefault();
            if (zombie == null)
                return false;
            // Projects the zombie at height 0.5 with the camera's view and projection and an
            // identity world matrix, giving pixel X and Y in the viewport.
            Vector3 onScreen = fixture.Game.GraphicsDevice.Viewport.Project(new Vector3(zombie.Position, 0.5f),
                fixture.Game.Camera.Projection, fixture.Game.Camera.View, Matrix.Identity);
            fixture.Game.crosshairPosition = new Vector2(onScreen.X, onScreen.Y);
            return true;
        }

        [Fact]
        public void PlayGameStartsNightOneWhereThePlayerWalksAndShootsZombiesForScoreAndCash()
        {
            fixture.Run(() =>
            {
                // Unpaused, since an earlier test may have left the game paused.
                fixture.Game.IsPaused = false;
                fixture.Game.setCurrentMenu(MainMenu.Get);
            });
            // The first row, 20 + 10 px down.
            fixture.Click(new Vector2(60, 30));
            fixture.WaitFor(() => fixture.Game.CurrentMode is NightMode && fixture.Game.CurrentMenu == null);
            Assert.Equal(1, fixture.Run(() => NightMode.Get.CurrentNight));
            Assert.True(fixture.Run(() => fixture.Game.GameUI.Enabled && Store.Get.Score == 0 && Store.Get.Cash == 0));

            float startX = fixture.Run(() => fixture.Game.Players[0].Position.X);
            fixture.Key(Keys.D, true);
            fixture.WaitFor(() => fixture.Game.Players[0].Position.X > startX + 0.5f, 5);
            fixture.Key(Keys.D, false);

            // Being the predicate, the aim is retried on each poll for up to 30 s until a zombie
            // is alive.
            fixture.WaitFor(aimAtNearestZombie, 30);
            fixture.LeftButton(true);
            // The aim runs before the kill check on every poll, so the crosshair follows the
            // moving target.
            fixture.WaitFor(() => aimAtNearestZombie() && Store.Get.Killed > 0, 60);
            fixture.LeftButton(false);
            Assert.True(fixture.Run(() => Store.Get.Score >= 1000 && Store.Get.Cash >= 100));
        }

        [Fact]
        public void ClearedNightLeadsToTheDayWhoseStartNightStartsTheNextNight()
        {
            fixture.NewGame();
            Enemy first = fixture.Run(() =>
            {
                // Releases the whole night's zombies now, so that killing those alive clears the
                // night.
                NightMode.Get.allReleasedNow();
                Enemy[] living = Level.Get.Enemies.Where(e => !e.IsDead).ToArray();
                foreach (Enemy zombie in living)
                    zombie.die();
                return living[0];
            });
            fixture.WaitFor(() => fixture.Game.CurrentMode is DayMode);
            // The night ends 2.5 s after its last zombie died.
            Assert.True(fixture.Run(() => first.TimeAfterDeath) > 2);
            // The day's bottom-right button starts the night.
            fixture.Click(fixture.ScreenSize - new Vector2(75, 35));
            fixture.WaitFor(() => fixture.Game.CurrentMode is NightMode);
            Assert.Equal(2, fixture.Run(() => NightMode.Get.CurrentNight));
        }

        [Fact]
        public void ThePossibleCollisionsAtAStillPointHoldTheCharacterStandingThere()
        {
            fixture.NewGame();
            fixture.WaitFor(() => NightMode.Get.nightDurationTime > 0.5f);
            Assert.True(fixture.Run(() =>
            {
                Player player = fixture.Game.Players[0];
                // Start equals end, so the sweep covers the single point where the player stands.
                return Level.Get.getPossibleCollisions(player.Position, player.Position).Contains(player);
            }));
        }
    }
}
