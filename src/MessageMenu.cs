using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TextBlock = Snakes.RenderTools.TextBlock;
using Microsoft.Xna.Framework.Input;

namespace Snakes
{
    /// <summary>
    /// Simple menu with message with accept button.
    /// </summary>
    public class MessageMenu : Menu
    {
        /// <summary>
        /// Menu.
        /// </summary>
        private static MessageMenu instance;
        /// <summary>
        /// Message text block.
        /// </summary>
        private TextBlock textBlock = new TextBlock();
        /// <summary>
        /// Message.
        /// </summary>
        private string message;
        /// <summary>
        /// Back menu.
        /// </summary>
        private Menu cameFrom;
        /// <summary>
        /// Menu controller.
        /// </summary>
        private Controller controller;

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get { return message; }
            set 
            {
                message = value;
                // The text is broken into lines at width 750 and scale 0.3 whenever the message
                // changes, so drawing does not have to break it each frame.
                textBlock = new TextBlock(CommonTools.breakTextIntoLines(750, message, 0.3f));
            }
        }

        /// <summary>
        /// Gets the get.
        /// </summary>
        /// <value>The get.</value>
        public static MessageMenu Get
        {
            get { return MessageMenu.instance; }
        }

        /// <summary>
        /// Loads the content.
        /// </summary>
        public static void loadContent()
        {
            // This must run before Get is used, or Get returns null.
            MessageMenu.instance = new MessageMenu();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageMenu"/> class.
        /// </summary>
        public MessageMenu()
        {
        }

        /// <summary>
        /// Gets or sets the back menu.
        /// </summary>
        /// <value>The back menu.</value>
        public Menu CameFrom
        {
            get { return cameFrom; }
            set { cameFrom = value; }
        }

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public Controller Controller
        {
            get { return controller; }
            set { controller = value; }
        }

        /// <summary>
        /// Sets the active.
        /// </summary>
        public override void setActive()
        {
        }

        /// <summary>
        /// Updates the specified time.
        /// </summary>
        /// <param name="time">The time.</param>
        public override void update(float time)
        {
            base.update(time);
            // The controller must be set before the first update, because it is used without a
            // null check.
            controller.update(time);

            bool button1 = false;
            button1 = controller.Button1;
            bool button2 = controller.Button2;
            if (button1)
            {
                // Accepting returns to the menu stored in CameFrom, so set CameFrom before showing
                // this menu.
                TheGame.Get.CurrentMenu = cameFrom;
                // Locking the main controller stops the same button press from also acting on the
                // menu that is returned to.
                TheGame.Get.MainController.Locked = true;
            }
        }

        /// <summary>
        /// Draws the specified sprite batch.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch.</param>
        public override void draw(SpriteBatch spriteBatch)
        {
            base.draw(spriteBatch);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            Vector2 position = new Vector2(170f, 150f);
            Vector2 size = new Vector2(940, 300);

            // The background is 100 wider on each side and starts 17 higher; for example, its left
            // edge is at 70.
            Menu.drawBackground(spriteBatch, position - new Vector2(100, 17), size + new Vector2(200, 30), Color.Black);

            RenderTools.drawTextLines(spriteBatch, position + new Vector2(0, 0), size, true, textBlock, Color.White, 0.3f);

            Menu.drawControlInfo(spriteBatch, "Accept", aButton, 0, 1f);
            spriteBatch.End();
        }
    }
}
