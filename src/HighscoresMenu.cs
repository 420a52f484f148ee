/*
 * Shows a top-ten table, either fetched from a score server or built from the local night-mode
 * score thresholds. setActive resets rank and count to -1 and clears the list. Unless the game is
 * in trial or local mode, it then starts an asynchronous web request. ProcessResponse runs when
 * that request completes. It parses a header line with the player's rank and the ranked-player
 * count, then up to ten rows, and swaps them into highscoreEntries under a lock. draw reads the
 * list under the same lock, highlights the player's row, and shows Loading... while the count is
 * still -1. update returns to the main menu on Back or on a click in the bottom-right corner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Net;
using System.Globalization;


namespace Snakes
{
    public class HighscoresMenu : Menu
    {
        /// <summary>
        /// Single instance, created by loadContent; Get returns null until then.
        /// </summary>
        static HighscoresMenu instance;
        public static HighscoresMenu Get { get { return instance; } }
        
        /// <summary>
        /// When true, draw lists the local thresholds instead of server rows, and setActive sends
        /// no request.
        /// </summary>
        bool showLocal = false;
        public bool ShowLocal { get { return showLocal; } set { showLocal = value; } }

        public static void loadContent()
        {
            instance = new HighscoresMenu();
        }

        /// <summary>
        /// One server row; its name is whatever text is left on the line after its three numbers
        /// have been read.
        /// </summary>
        private struct HighscoreEntry
        {
            public int rank;
            public string Name;
            public int score;
            public int night;
        }

        List<HighscoreEntry> highscoreEntries = new List<HighscoreEntry>();

        /// <summary>
        /// Latest request started by setActive; ProcessResponse takes its request from the callback
        /// state instead.
        /// </summary>
        WebRequest wreq;
        /// <summary>
        /// Both values are -1 while unknown; only a response whose first number matches the
        /// expected one changes them.
        /// </summary>
        int playerRank = 0;
        int playersCount = 0;

        /// <summary>
        /// Never read or written.
        /// </summary>
        float timeWaitingForResponse;

        /// <summary>
        /// Keeps only characters whose code is below 127 and drops the rest rather than replacing
        /// them, so "Zoë 12" becomes "Zo 12". A null argument throws at str.Length.
        /// </summary>
        public static string asciiOnly(string str)
        {
           StringBuilder strConverted = new StringBuilder (str.Length);
           for (int i = 0; i < str.Length; i++)
             if (str[i] < 127) strConverted.Append (str[i]);

           return (strConverted.ToString());
        }
        /// <summary>
        /// Runs as the BeginGetResponse callback, not on the game thread, so it can overlap update
        /// and draw; every failure is swallowed and the menu keeps what setActive left.
        /// </summary>
        private void ProcessResponse(IAsyncResult asyncResult) 
        {
            System.Net.WebResponse wresp = null;
            try
            {
                // The request is the one this response belongs to: wreq may already hold a newer
                // one if the menu was opened again meanwhile.
                wresp = ((TheGame.RequestState)asyncResult.AsyncState).Request.EndGetResponse(asyncResult);
                System.IO.Stream rstream = wresp.GetResponseStream();
                System.IO.StreamReader srreader = new System.IO.StreamReader(rstream);
                //first line: 7327 playerRank playersCount
                string firstline = srreader.ReadLine();
                firstline = asciiOnly(firstline);
                int RANK_MAGIC_NUMBER = 7327;

                // If the first number differs, rank and count keep the -1 from setActive, so draw
                // keeps showing Loading....
                if (TheGame.readInt(ref firstline) == RANK_MAGIC_NUMBER)
                {
                    playerRank = TheGame.readInt(ref firstline);
                    playersCount = TheGame.readInt(ref firstline);
                }
                // The rows are parsed into a list of their own and replace the shown ones at once,
                // under the lock that draw holds while it reads them; a failed request leaves the
                // list empty.
                List<HighscoreEntry> entries = new List<HighscoreEntry>();
                //one line for single entry: rank score night Name
                try
                {
                    // Reads ten lines; when the stream ends early, ReadLine gives null and
                    // asciiOnly throws, which ends the loop, and the rows parsed before that are
                    // still shown.
                    for (int i = 0; i < 10; ++i)
                    {
                        string lineon = srreader.ReadLine();
                        lineon = asciiOnly(lineon);
                        HighscoreEntry he = new HighscoreEntry();
                        he.rank = TheGame.readInt(ref lineon);
                        he.score = TheGame.readInt(ref lineon);
                        he.night = TheGame.readInt(ref lineon);
                        he.Name = lineon;
                        entries.Add(he);
                    }
                }
                catch (Exception)
                {
                    //don't crash the game if the response was wrong
                }
                lock (highscoreEntries)
                {
                    highscoreEntries.Clear();
                    highscoreEntries.AddRange(entries);
                }

                rstream.Close();
                srreader.Close();
            }
            catch (Exception)
            {
                //just end.
            }
            finally
            {
                // Closing the response closes its stream too.
                if (wresp != null)
                    wresp.Close();
            }
        }

        public override void setActive()
        {
            // Marks rank and count as unknown until a response arrives.
            playersCount = playerRank = -1;
            lock (highscoreEntries)
                highscoreEntries.Clear();
            // Trial and local modes send no request, so the list stays empty and the count stays
            // -1.
            if (TheGame.Get.IsTrial() || showLocal == true)
                return;
            
            // The server base comes from the ScoreServer application setting, and the device ID is
            // passed as a query parameter.
            Uri address = new Uri(System.Configuration.ConfigurationManager.AppSettings["ScoreServer"] + "/yazd_pc_hs/request_top10_878.php5?device="+TheGame.Get.GetDeviceID());
            wreq = WebRequest.Create(address);
            // This state object is what ProcessResponse receives as AsyncState.
            TheGame.RequestState state = new TheGame.RequestState();
            state.Request = wreq;
            wreq.BeginGetResponse(new AsyncCallback(ProcessResponse), state);
        }
        public override void update(float time)
        {
            base.update(time);
            // The click area is the 200 by 70 pixel bottom-right corner, which covers the Back
            // label drawn at the end of draw.
            if (Controller.ClickInArea(RenderTools.CurrentViewportSize - new Vector2(200,70), RenderTools.CurrentViewportSize) || Controller.Back())
            {
                TheGame.Get.setCurrentMenu(MainMenu.Get);
            }
        }

        public override void draw(SpriteBatch spriteBatch)
        {
            base.draw(spriteBatch);
            spriteBatch.Begin();

            float fontSizeTitle = 0.28f;
            float fontSizeScores = 0.23f;

            // Black-tinted background that extends 250 left and 200 above the viewport and reaches
            // 350 past its right edge and 200 past its bottom.
            RenderTools.drawTexture2D(spriteBatch, Snakes.Menu.blend2Ways, new Vector2(-250,-200), RenderTools.CurrentViewportSize + new Vector2(600,400), Color.Black);


            // Top-left corner of a 600 by 360 table centred in the viewport; for a 1280 by 720
            // viewport it is (340, 180).
            Vector2 tableZeroPos = (RenderTools.CurrentViewportSize - new Vector2(600, 360)) * 0.5f;
            if (ShowLocal == true)
            {
                string headerString = RenderTools.makeStringSafe("Your best score: " + NightMode.Get.bestScore.ToString(), GameUI.MainFont);
                RenderTools.drawTextLine(spriteBatch, tableZeroPos, new Vector2(600, 40), true, headerString, Color.White, fontSizeTitle);

                // Offsets from the table's left edge: rank number at 10, score at 60, and the name
                // column at 210 once x2 takes xr below.
                float x1 = tableZeroPos.X + 10;
                float x2 = tableZeroPos.X + 220;
                float xn = tableZeroPos.X + 60;
                float xr = tableZeroPos.X + 210;

                if (ShowLocal == true)
                {
                    x2 = xr;
                }

                float y = tableZeroPos.Y + 60;
                int count = 10;
                for (int i = 0; i < count; i++)
                {
                    string name = ""; string score = "";
                    string night = "";

                    if (ShowLocal == true)
                    {
                        // Rows past the end of the thresholds list are skipped without advancing
                        // y, so nothing is drawn for them.
                        if (i >= NightMode.thresholds.Count) 
                            continue;
                        // A threshold's name is revealed only once the best score has reached that
                        // threshold; until then it shows ???.
                        if (NightMode.Get.bestScore >= NightMode.thresholds[i].Key)
                            name = NightMode.thresholds[i].Value;
                        else
                            name = "???";

                        // The score column shows the threshold value itself, not the player's
                        // score.
                        score = RenderTools.makeStringSafe(NightMode.thresholds[i].Key.ToString(), GameUI.MainFont);
                    }


                    Color color = Color.White;

                    RenderTools.drawTextLine(spriteBatch, new Vector2(x1, y), Vector2.Zero, false, (i + 1).ToString() + ".", color, fontSizeScores);
                    RenderTools.drawTextLine(spriteBatch, new Vector2(x2, y), Vector2.Zero, false, name, color, fontSizeScores);
                    RenderTools.drawTextLine(spriteBatch, new Vector2(xn, y), Vector2.Zero, false, score, color, fontSizeScores);
                    RenderTools.drawTextLine(spriteBatch, new Vector2(xr, y), Vector2.Zero, false, night, color, fontSizeScores);

                    y += 39;
                }
            }
            else
            {
                RenderTools.drawTextLine(spriteBatch, tableZeroPos, new Vector2(600, 40), true, " score  night  name", Color.White, fontSizeScores + 0.03f);
                // Server columns from the table's left edge: rank at 10, score at 80, night at 260
                // and name at 312, under the header line above.
                float x1 = tableZeroPos.X + 10;
                float x2 = tableZeroPos.X + 312;
                float xn = tableZeroPos.X + 80;
                float xr = tableZeroPos.X + 260;

                if (ShowLocal == true)
                {
                    x2 = xr;
                }

                float y = tableZeroPos.Y + 40;
                // Holding the lock for the whole loop stops ProcessResponse from swapping the list
                // halfway through a frame.
                lock (highscoreEntries)
                for (int i = 0; i < highscoreEntries.Count; ++i)
                {
                    string name = highscoreEntries[i].Name;
                    string score = NightMode.formatScore(highscoreEntries[i].score);
                    string night = highscoreEntries[i].night.ToString(CultureInfo.InvariantCulture);
                    string rank = highscoreEntries[i].rank.ToString(CultureInfo.InvariantCulture);
                    Color color = Color.White;

                    // The player's own row, matched by rank, is drawn light green.
                    if (playerRank == highscoreEntries[i].rank)
                    {
                        color = Color.LightGreen;
                    }

                    RenderTools.drawTextLine(spriteBatch, new Vector2(x1, y), Vector2.Zero, false, rank, color, fontSizeScores);
                    RenderTools.drawTextLine(spriteBatch, new Vector2(x2, y), Vector2.Zero, false, name, color, fontSizeScores);
                    RenderTools.drawTextLine(spriteBatch, new Vector2(xn, y), Vector2.Zero, false, score, color, fontSizeScores);
                    RenderTools.drawTextLine(spriteBatch, new Vector2(xr, y), Vector2.Zero, false, night, color, fontSizeScores);

                    y += 38;
                }
                // A count of -1 means no valid response has been parsed yet.
                if (playersCount != -1)
                    RenderTools.drawTextLine(spriteBatch, tableZeroPos + new Vector2(0, 420), new Vector2(600, 40), true, "Total ranked gamers: " + playersCount.ToString(CultureInfo.InvariantCulture),
                                             Color.White, fontSizeScores + 0.03f);
                else
                    RenderTools.drawTextLine(spriteBatch, tableZeroPos + new Vector2(0, 420), new Vector2(600, 40), false, "Loading...",
                                             Color.White, fontSizeScores + 0.03f);
            }
            // Drawn inside the corner that update treats as the Back button.
            RenderTools.drawText(spriteBatch, "Back", RenderTools.CurrentViewportSize - new Vector2(100, 40), 0.25f, Color.White);
            spriteBatch.End();
        }
    }

}
