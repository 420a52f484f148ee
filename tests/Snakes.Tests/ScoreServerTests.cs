using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Snakes;
using Xunit;

/// <summary>
/// World scores: the game's own score submission (GameOverMode) and top-ten request
/// (HighscoresMenu), sent to the address in App.config, answered by the score-server stand-in.
/// </summary>
public class ScoreServerTests
{
    const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    static object Field(object target, string name)
    {
        return target.GetType().GetField(name, AnyMember).GetValue(target);
    }

    static void SetField(Type type, object target, string name, object value)
    {
        type.GetField(name, AnyMember).SetValue(target, value);
    }

    static bool WaitFor(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.ElapsedMilliseconds < 10000)
            Thread.Sleep(20);
        return done();
    }

    [Fact]
    public void SubmittedScoreComesBackInTopTen()
    {
        ScoreServer server = new ScoreServer(new Uri(ConfigurationManager.AppSettings["ScoreServer"]).Port);
        server.Start();
        // A TheGame without a window: only the device ID and name the two requests read.
        TheGame game = (TheGame)FormatterServices.GetUninitializedObject(typeof(TheGame));
        SetField(typeof(TheGame), game, "deviceID1", 12345);
        SetField(typeof(TheGame), game, "deviceID2", 678);
        SetField(typeof(TheGame), null, "instance", game);
        try
        {
            game.userName = "TEST PLAYER";
            Store.Get.Score = 4321;
            NightMode.Get.CurrentNight = 3;
            SetField(typeof(GameOverMode), GameOverMode.Get, "nameEntered", true);
            GameOverMode.Get.update(0f);
            Assert.True(WaitFor(() => (int)Field(GameOverMode.Get, "playerRank") != -1));
            Assert.Equal(1, (int)Field(GameOverMode.Get, "playerRank"));

            HighscoresMenu.loadContent();
            HighscoresMenu.Get.setActive();
            IList entries = (IList)Field(HighscoresMenu.Get, "highscoreEntries");
            Assert.True(WaitFor(() => entries.Count > 0));
            object entry = entries[0];
            Assert.Equal("TEST PLAYER", Field(entry, "Name"));
            Assert.Equal(4321, Field(entry, "score"));
            Assert.Equal(3, Field(entry, "night"));
            Assert.Equal(Field(HighscoresMenu.Get, "playerRank"), Field(entry, "rank"));
        }
        finally
        {
            SetField(typeof(TheGame), null, "instance", null);
            server.Stop();
        }
    }
}
