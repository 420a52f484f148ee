using System;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Snakes;
using Snakes.Tests;
using Xunit;

/// <summary>
/// Game over and world scores: the player's death leads to the name entry, and the game's own
/// score submission (GameOverMode) and top-ten request (HighscoresMenu) go to the address in
/// App.config, answered by the score-server stand-in that the fixture started before the game
/// (so it has had the first launch's report too).
/// </summary>
[Collection("Game")]
public class ScoreServerTests
{
    readonly GameFixture fixture;

    public ScoreServerTests(GameFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void DeathLeadsToNameEntryAndTheScoreComesBackInTheWorldTopTen()
    {
        fixture.NewGame();
        fixture.Run(() =>
        {
            Store.Get.Score = 4321;
            Player player = fixture.Game.Players[0];
            player.getHit(100, new Vector3(1, 0, 0), new Vector3(player.Position, 1));
        });
        fixture.WaitFor(() => fixture.Game.CurrentMode is GameOverMode);
        foreach (Keys key in new[] { Keys.T, Keys.E, Keys.S, Keys.T, Keys.Space, Keys.P, Keys.Enter })
        {
            fixture.Key(key, true);
            fixture.Key(key, false);
        }
        Assert.Equal("TEST P", fixture.Run(() => fixture.Game.userName));
        fixture.WaitFor(() => (int)GameFixture.Field(GameOverMode.Get, "playerRank") == 1, 10);

        // "Menu" on the game-over screen, then "World Scores" in the main menu.
        fixture.WaitFor(() => (float)GameFixture.Field(GameOverMode.Get, "GameOverDurationTime") > 1);
        fixture.Click(fixture.ScreenSize - new Vector2(75, 105));
        fixture.WaitFor(() => fixture.Game.CurrentMenu is MainMenu);
        fixture.Click(new Vector2(60, 20 + 2 * 50 + 10));
        fixture.WaitFor(() => fixture.Game.CurrentMenu is HighscoresMenu && ((IList)GameFixture.Field(HighscoresMenu.Get, "highscoreEntries")).Count > 0, 10);
        object entry = fixture.Run(() => ((IList)GameFixture.Field(HighscoresMenu.Get, "highscoreEntries"))[0]);
        Assert.Equal("TEST P", GameFixture.Field(entry, "Name"));
        Assert.Equal(4321, GameFixture.Field(entry, "score"));
        Assert.Equal(1, GameFixture.Field(entry, "night"));
    }
}
