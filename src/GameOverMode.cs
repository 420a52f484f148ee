/*
 * Game-over screen. The player types a name, then the score is signed with HMAC-SHA1 and sent once
 * to the configured score server in the background, and the world rank from the reply is shown
 * when it arrives. start resets the state for each game over; update handles name entry,
 * submission, the one-time save and the restart, menu and post buttons; draw shows either the name
 * prompt or the fading results block. ProcessResponse runs as the request callback and only writes
 * playerRank and playersCount, which drawGameOverInfo reads.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Xna.Framework.Input;

namespace Snakes
{
    public class GameOverMode : GameMode
    {
        public static GameOverMode Get     //singleton
        {
            get { return instance; }
        }

        private string name = "";
        /// <summary>
        /// Seconds over which the results fade and grow in; the buttons and the one-time save also
        /// wait this long.
        /// </summary>
        private const float gameOverInfoBlendTime = 1f;
        /// <summary>
        /// Seconds spent on this screen with no menu open; update stops counting while a menu is
        /// shown.
        /// </summary>
        private float GameOverDurationTime;
        private static GameOverMode instance = new GameOverMode();
        private bool wasSaved = false;
        private bool scoreSubmitted = false;
        private bool isTrial = false;
        public static void loadContent()
        {
        }
        /// <summary>
        /// Seconds since the score request was made; after 20 the rank line reports a failed
        /// connection.
        /// </summary>
        private float timeWaitingForResponse = 0;
        private bool nameEntered = false;
        private bool nameEdited = false;
        /// <summary>
        /// -1 means no valid reply yet; start resets both fields.
        /// </summary>
        private int playerRank = -1;
        private int playersCount = -1;
        /// <summary>
        /// Kept so the callback can finish this request; requestArguments is reused for the
        /// post-score page.
        /// </summary>
        private System.Net.WebRequest wreq;
        private string requestArguments;
        /// <summary>
        /// Callback for BeginGetResponse. The reply, cut down to ASCII, is read as a run of
        /// integers: the first must be 7327, then rank and player count follow; any other first
        /// value leaves both at -1. A rank above the count is lowered to the count, and any
        /// exception is swallowed, so Loading shows until the 20-second timeout.
        /// </summary>
        private void ProcessResponse(IAsyncResult asyncResult)
        {
            System.Net.WebResponse resp = null;
            try
            {
                resp = wreq.EndGetResponse(asyncResult);
                System.IO.Stream stream = resp.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(stream);
                string response = sr.ReadToEnd();
                response = HighscoresMenu.asciiOnly(response);
                int verifyCode = 7327;
                if (TheGame.readInt(ref response) == verifyCode)
                {
                    playerRank = TheGame.readInt(ref response);
                    playersCount = TheGame.readInt(ref response);
                }
                stream.Close();
                sr.Close();
                if (playerRank > playersCount)
                    playerRank = playersCount;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closing the response closes its stream too.
                if (resp != null)
                    resp.Close();
            }
        }

        public override void update(float time)
        {
            base.update(time);
            // While a menu is open nothing below runs, including the timers.
            if (TheGame.Get.CurrentMenu != null)
                return;
            GameOverDurationTime += time;

            if (!nameEntered)
            {
                // Keys.A to Keys.Z have the same values as the uppercase ASCII letters, so the
                // cast yields the typed letter; each key counts only on the frame it goes down.
                for (Keys key=Keys.A; key<=Keys.Z; key++)
                    if (KeyboardController.keyboardState.IsKeyDown(key) && !KeyboardController.previousKeyboardState.IsKeyDown(key))
                        name += (char)key;
                if (KeyboardController.keyboardState.IsKeyDown(Keys.Space) && !KeyboardController.previousKeyboardState.IsKeyDown(Keys.Space))
                    name += ' ';
                if (KeyboardController.keyboardState.IsKeyDown(Keys.Back) && !KeyboardController.previousKeyboardState.IsKeyDown(Keys.Back) && name.Length > 0)
                    name = name.Substring(0, name.Length - 1);
                // Enter counts while held, not just on a fresh press; an empty name becomes
                // Anonymous.
                if (KeyboardController.keyboardState.IsKeyDown(Keys.Enter))
                {
                    nameEntered = true;
                    if (name.Equals(""))
                        name = "Anonymous";
                    TheGame.Get.userName = name;
                }
            }

            // Submitted at most once per game over, and only after a name is confirmed.
            if (!scoreSubmitted && !TheGame.Get.userName.Equals("") && nameEntered)
            {
                scoreSubmitted = true;
                timeWaitingForResponse=0;
                try
                {
                    string deviceId = TheGame.Get.GetDeviceID();
                    // The signed string is device id, name, score and night joined with no
                    // separators, numbers in invariant culture; the HMAC-SHA1 digest is written as
                    // 40 lowercase hex digits.
                    string tohash = deviceId + TheGame.Get.userName + Store.Get.Score.ToString(CultureInfo.InvariantCulture) + NightMode.Get.CurrentNight.ToString(CultureInfo.InvariantCulture);
                    UTF8Encoding encoding = new UTF8Encoding();
                    System.Security.Cryptography.HMACSHA1 hmac = new System.Security.Cryptography.HMACSHA1(encoding.GetBytes("AUTH_TOKEN_PLACEHOLDER"));
                    hmac.ComputeHash(encoding.GetBytes(tohash));
                    StringBuilder builder = new StringBuilder();
                    foreach (byte b in hmac.Hash)
                        builder.AppendFormat("{0:x2}", b);
                    string hash = builder.ToString();
                    // Same fields as the signed string plus the digest; kept for reuse by the
                    // post-score link.
                    requestArguments = "?device=" + TheGame.Get.GetDeviceID()+"&name=" + TheGame.Get.userName + "&score=" + Store.Get.Score.ToString(CultureInfo.InvariantCulture)
                            + "&night=" + NightMode.Get.CurrentNight.ToString(CultureInfo.InvariantCulture)
                            + "&authcode=" + hash;
                    Uri uri = new Uri(System.Configuration.ConfigurationManager.AppSettings["ScoreServer"] + "/yazd_pc_hs/set_gamer_score_878.php5"+requestArguments);
                    wreq = System.Net.WebRequest.Create(uri);
                    // In trial the request is built but never sent, so no reply comes; the rank
                    // line shows the trial message instead.
                    if (!isTrial)
                    {
                        TheGame.RequestState state = new TheGame.RequestState();
                        state.Request = wreq;
                        wreq.BeginGetResponse(ProcessResponse, state);
                    }
                }
                catch (Exception)
                {
                }
            }
            // Counts even when the request failed to start, so the 20-second timeout still ends
            // the Loading text.
            if (scoreSubmitted)
                timeWaitingForResponse += time;

            // Buttons work only after the one-second fade-in and a confirmed name. Areas sit at
            // the bottom-right of the viewport: restart is the bottom 150x70 box, menu is the box
            // above it, and the 360-wide post box is above that; Back also means menu and Button3
            // also means post.
            if (GameOverDurationTime > gameOverInfoBlendTime)
            if (nameEntered)
            {

                bool startNewGameClicked=false;
                bool continueClicked=false;
                bool postToFB = false;
                startNewGameClicked = Controller.ClickInArea2(RenderTools.CurrentViewportSize - new Vector2(150f, 70f), new Vector2(150f, 70f));
                continueClicked = Controller.ClickInArea2(RenderTools.CurrentViewportSize - new Vector2(150f, 140f), new Vector2(150f, 70f));
                postToFB = Controller.ClickInArea2(RenderTools.CurrentViewportSize-new Vector2(360f,210f), new Vector2(360f, 70f));
                continueClicked |= Controller.Back();
                postToFB |= TheGame.Get.MainController.Button3;
                // Both exits first run the one-time save, if it has not happened yet.
                if (startNewGameClicked)
                {
                    maybeSaveNow();
                    NightMode.Get.newGame();
                    NightMode.Get.start();
                }
                if (continueClicked)
                {
                    maybeSaveNow();
                    DemoMode.Get.start();
                    TheGame.Get.setCurrentMenu(MainMenu.Get);
                }
                // The post page opens only outside trial and while the window is active, and it
                // reuses the signed query string.
                if (!isTrial)
                if (postToFB && TheGame.Get.IsActive)
                {
                    try
                    {
                        Process.Start("http://apps.facebook.com/amazingzombiedef/post_score.php5" + requestArguments);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // The save runs once the fade-in ends, whether or not a name has been entered.
            if (GameOverDurationTime > gameOverInfoBlendTime)
            if (!wasSaved)
            {
                maybeSaveNow();
            }
        }
        public void setupMenu()
        {
        }
        /// <summary>
        /// Sets every enemy's BaseSpeed to 1 and locks the main controller, then resets the timers,
        /// the submission flag and the rank. Outside trial the name field starts with the stored
        /// user name.
        /// </summary>
        public override void start()
        {
            Get.enter();
            wasSaved = false;
            foreach (Enemy enemy in Level.Get.Enemies)
                enemy.BaseSpeed = 1;
            TheGame.Get.MainController.Locked = true;
            GameOverDurationTime = 0;
            scoreSubmitted = false;
            isTrial = TheGame.Get.IsTrial();
            playerRank = playersCount = -1;
            if (!isTrial)
            {
                name = TheGame.Get.userName;
            }
            else
                nameEntered = true;
            nameEntered = false;
            nameEdited = false;
        }
        public override void draw(SpriteBatch spriteBatch)
        {
            base.draw(spriteBatch);
            if (TheGame.Get.CurrentMenu != null)
                return;
            spriteBatch.Begin();
            // The black overlay is drawn larger than the viewport on every side.
            RenderTools.drawTexture2D(spriteBatch, Menu.blend2Ways, new Vector2(-450, -200), RenderTools.CurrentViewportSize+new Vector2(600,400), Color.Black);
            if (nameEntered)
            drawGameOverInfo(spriteBatch);
            // Control hints appear two seconds after the fade-in ends, three seconds after the
            // screen opens.
            if (nameEntered)
            if (GameOverDurationTime > gameOverInfoBlendTime + 2f)
            {
                Menu.drawControlInfo(spriteBatch, "Menu", Menu.bButton, 1, 1);
                Menu.drawControlInfo(spriteBatch, "Restart", Menu.aButton, 0, 1);
                Menu.drawControlInfo(spriteBatch, "Post to facebook", Menu.aButton, 2, 1);
            }
            if (!nameEntered)
            {
                RenderTools.drawText(spriteBatch, "Enter your name:\n"+name, (RenderTools.CurrentViewportSize - new Vector2(500, 50)) * 0.5f, 0.24f, Color.White);
            }
            spriteBatch.End();
        }


        private void drawGameOverInfo(SpriteBatch spriteBatch)
        {
            // factor ramps from 0 to 1 over the first second, then holds; zoom goes from 1 to
            // 1.25. At 0.5 s: factor 0.5, zoom 1.125, so the 450x360 block becomes 506.25x405 and
            // stays centred.
            float factor = Math.Min(1, GameOverDurationTime / gameOverInfoBlendTime);
            float zoomFactor = factor * 0.25f + 1;
            Color color = Menu.fontColor.fromAlpha(factor);
            string text = "You are dead";
            Vector2 inflate = new Vector2(450, 360) * zoomFactor;
            Vector2 topLeft = (RenderTools.CurrentViewportSize - inflate) * 0.5f;
            RenderTools.drawTextLine(spriteBatch, topLeft + new Vector2(0, 0), RenderTools.CurrentViewportSize * new Vector2(1, 1), false,
                text, color, 0.35f * zoomFactor);
            RenderTools.drawTextLine(spriteBatch, topLeft + new Vector2(0, 45 * zoomFactor), RenderTools.CurrentViewportSize * new Vector2(1, 1), false,
                "[or undead already]", color, 0.22f * zoomFactor);

            RenderTools.drawTextLine(spriteBatch, topLeft + new Vector2(0, 95 * zoomFactor), RenderTools.CurrentViewportSize * new Vector2(1, 1), false,
                "Score:", color, 0.22f * zoomFactor);
            string score = NightMode.formatScore(Store.Get.Score);
            RenderTools.drawTextLine(spriteBatch, topLeft + new Vector2(0, 122 * zoomFactor), RenderTools.CurrentViewportSize * new Vector2(1, 1), false,
                score, color, 0.45f * zoomFactor);

            float oh = 70;
            RenderTools.drawTextLine(spriteBatch, topLeft + new Vector2(0, (125+oh) * zoomFactor), RenderTools.CurrentViewportSize * new Vector2(1, 1), false,
                "Best score: "+NightMode.formatScore(NightMode.Get.bestScore), color, 0.22f * zoomFactor);
            // Rank line: the trial message, or Loading with 0 to 3 dots by whole seconds mod 4
            // until 20 s of waiting, then a connection failure, or the rank with ordinal suffix
            // and the total.
            string ws = "World rank: ";
            if (isTrial)
                ws += "Not available in trial";
            else
                if (playerRank == -1 || playersCount == -1)
                {
                    if (timeWaitingForResponse < 20)
                    {
                        ws += "Loading";
                        if ((int)GameOverDurationTime % 4 == 1)
                            ws += ".";
                        if ((int)GameOverDurationTime % 4 == 2)
                            ws += "..";
                        if ((int)GameOverDurationTime % 4 == 3)
                            ws += "...";
                    }
                    else
                        ws += "Unable to connect";
                }
                else
                {
                    // For example, 22 gives 22nd and 112 gives 112th.
                    ws += playerRank.ToString(CultureInfo.InvariantCulture);
                    // Suffix comes from the last digit, except 11 to 13 (and 111 to 113, ...),
                    // which take "th".
                    if (playerRank % 10 == 1 && playerRank % 100 != 11)
                        ws += "st";
                    else
                        if (playerRank % 10 == 2 && playerRank % 100 != 12)
                            ws += "nd";
                        else
                            if (playerRank % 10 == 3 && playerRank % 100 != 13)
                                ws += "rd";
                            else
                                ws += "th";
                    ws += " Out of " + playersCount.ToString(CultureInfo.InvariantCulture);
                }
            RenderTools.drawTextLine(spriteBatch, topLeft + new Vector2(0, (155+oh) * zoomFactor), RenderTools.CurrentViewportSize * new Vector2(1, 1), false,
                ws, color, 0.22f * zoomFactor);

            RenderTools.drawTextLine(spriteBatch, topLeft + new Vector2(0, (230+oh) * zoomFactor), RenderTools.CurrentViewportSize * new Vector2(1, 1), false,
                 "Defeated on night "+ NightMode.Get.CurrentNight.ToString(), color, 0.22f * zoomFactor);
            RenderTools.drawTextLine(spriteBatch, topLeft + new Vector2(0, (260+oh) * zoomFactor), RenderTools.CurrentViewportSize * new Vector2(1, 1), false,
                 "Zombies killed: "+ NightMode.formatScore(Store.Get.Killed), color, 0.22f * zoomFactor);
            RenderTools.drawTextLine(spriteBatch, topLeft + new Vector2(0, (290 + oh) * zoomFactor), RenderTools.CurrentViewportSize * new Vector2(1, 1), false,
                 "Cash spent: " + DayMode.formatPrice(Store.Get.CashSpent), color, 0.22f * zoomFactor);
        }

        public override void playerDied(Player player)
        {
            base.playerDied(player);
        }

        public override void onLeave()
        {
            base.onLeave();
        }

        /// <summary>
        /// Saves at most once per game over; start clears wasSaved.
        /// </summary>
        public void maybeSaveNow()
        {
            if (!wasSaved)
            {
                TheGame.Get.SaveStateToFile();
                wasSaved = true;
            }
        }
    }
}
