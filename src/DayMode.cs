#region File Description
//-----------------------------------------------------------------------------
// DayMode.cs
//
// DayMode, the day between two nights.
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Snakes
{
    public class DayMode : GameMode
    {
        #region Fields

        private static DayMode instance = new DayMode();

        public static Texture2D arrowLeft;
        public static Texture2D arrowRight;

        private bool dayMusicPlayed = false;

        // The shop table: one row an item, in store order; the columns are offsets from the row.
        private static Vector2 tablePosition = new Vector2(30, 170);
        private static Vector2 rowSpace = new Vector2(0, 36);
        private static Vector2 priceColumn = new Vector2(220, 0);
        private static Vector2 ownedColumn = new Vector2(380, 0);
        private static Vector2 ammoColumn = new Vector2(520, 0);
        private static Vector2 ammoLeftColumn = new Vector2(680, 0);
        private static Vector2 mountColumn = new Vector2(880, 0);

        #endregion

        #region Accessor Methods

        public static DayMode Get
        {
            get
            {
                return instance;
            }
        }

        #endregion

        #region Creational

        public static void loadContent()
        {
            arrowLeft = TheGame.Get.Content.Load<Texture2D>("UI/arrow_left");
            arrowRight = TheGame.Get.Content.Load<Texture2D>("UI/arrow_right");
        }

        /// <summary>
        /// A new game starts from a fresh store: score, cash, kills, purchases and ammo are back
        /// to their first values.
        /// </summary>
        public void newGame()
        {
            Store.loadContent();
        }

        /// <summary>
        /// NightMode.start arms the players and turns obstacle collision back on.
        /// </summary>
        public override void start()
        {
            DayMode.Get.enter();

            dayMusicPlayed = false;

            // Unarmed players neither shoot nor change weapon on the day's clicks, and they may
            // walk onto the obstacles' cells.
            TheGame.Get.Players[0].IsArmed = false;
            TheGame.Get.Players[1].IsArmed = false;

            // The obstacles still standing are repaired; destroyed ones are already out of the
            // list.
            foreach (Obstacle o in Level.Get.Obstacles)
            {
                o.CollisionEnabled = false;
                o.heal();
            }

            Store.Get.randomizeSales();
        }

        #endregion

        #region Updating

        public override void update(float time)
        {
            base.update(time);

            // While any menu is open, the day does not advance.
            if (TheGame.Get.CurrentMenu != null)
                return;

            Level.Get.blendToLighting(true, time);

            // The night fades the game music out, so the day music starts at full volume.
            if (!dayMusicPlayed)
            {
                MusicManager.Get.playDayMusic(false);
                MusicManager.Get.GameMusicVolume = 1;
                dayMusicPlayed = true;
            }

            Store store = Store.Get;

            for (int i = 0; i < store.Items.Count; i++)
            {
                Store.StoreItem item = store.Items[i];
                Vector2 rowPos = tablePosition + rowSpace * i;

                // A click on the name or the price buys the item. An obstacle or a turret then
                // follows the player as the ghost until it is placed.
                if (Controller.ClickInArea2(rowPos, ownedColumn + rowSpace) && canBuy(i, false))
                {
                    store.buyItem(i, false);
                    if (item.itemType == Store.StoreItem.ItemType.Obstacle)
                        Level.Get.ObstacleGhost = item.id == 0 ? (Obstacle)new WoodenObstacle() : new SteelObstacle();
                    if (item.itemType == Store.StoreItem.ItemType.Turret)
                        Level.Get.ObstacleGhost = new Turret();
                    SoundManager.Get.playSingleSound(Menu.selectionSound, 1);
                }

                if (item.itemType != Store.StoreItem.ItemType.Weapon)
                    continue;

                if (Controller.ClickInArea2(rowPos + ammoColumn, ammoLeftColumn - ammoColumn + rowSpace) && canBuy(i, true))
                {
                    store.buyItem(i, true);
                    SoundManager.Get.playSingleSound(Menu.selectionSound, 1);
                }

                // Standing on a turret, a weapon in stock can be mounted on it; mountWeapon takes
                // it out of the store and gives the previous one back.
                if (Level.Get.canMountWeapon() && item.available > 0
                    && Controller.ClickInArea2(rowPos + mountColumn, new Vector2(120, rowSpace.Y)))
                {
                    Level.Get.getTurret().mountWeapon(item.id);
                }
            }

            // The ghost stands on the centre of the player's cell, the cell canPlaceItem checks.
            // Level.update does not see it, so it is updated here.
            Obstacle ghost = Level.Get.ObstacleGhost;
            if (ghost != null)
            {
                ghost.Position = TheGame.Get.Players[0].Position.floor() + new Vector2(0.5f, 0.5f);
                ghost.update(time);

                // A click on the "Place" hint, above "Start night", puts it into the level.
                if (Controller.ClickInArea2(RenderTools.CurrentViewportSize - new Vector2(150f, 140f), new Vector2(150f, 70f))
                    && Level.Get.canPlaceItem())
                {
                    ghost.CollisionEnabled = false;
                    ghost.addToLevel();
                    Level.Get.ObstacleGhost = null;
                }
            }
            // A click on the "Start night" hint, the 150x70 bottom-right corner, starts the next
            // night once the bought obstacle is placed.
            else if (Controller.ClickInArea2(RenderTools.CurrentViewportSize - new Vector2(150f, 70f), new Vector2(150f, 70f)))
            {
                TheGame.Get.startMode(NightMode.Get);
            }
        }

        /// <summary>
        /// The store's own rule, and one obstacle or turret carried at a time. The pistol's ammo
        /// is free and endless, so it is not sold.
        /// </summary>
        private bool canBuy(int index, bool ammo)
        {
            Store.StoreItem item = Store.Get.Items[index];

            if (ammo && item.id == Weapon.Pistol)
                return false;
            if (!ammo && item.itemType != Store.StoreItem.ItemType.Weapon && Level.Get.ObstacleGhost != null)
                return false;

            return Store.Get.canBuyItem(index, ammo);
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Formats like NightMode.formatScore, with no currency sign.
        /// </summary>
        public static string formatPrice(int price)
        {
            return NightMode.formatScore(price);
        }

        /// <summary>
        /// Cash is a float; the cents are dropped.
        /// </summary>
        public static string formatPrice(float price)
        {
            return formatPrice((int)price);
        }

        public override void draw(SpriteBatch spriteBatch)
        {
            base.draw(spriteBatch);

            if (TheGame.Get.CurrentMenu != null)
                return;

            spriteBatch.Begin();

            Menu.drawLineWithBackground(spriteBatch, "Day " + NightMode.Get.CurrentNight, new Vector2(30, 30), 0.5f, 1);
            Menu.drawLineWithBackground(spriteBatch, "Cash: $" + formatPrice(Store.Get.Cash), new Vector2(30, 110), 0.24f, 1);

            Store store = Store.Get;
            Color boxColor = new Color(0.1f, 0.1f, 0.1f, 1f);

            Menu.drawBackground(spriteBatch, tablePosition - new Vector2(30, 10),
                mountColumn + new Vector2(150, 0) + rowSpace * (store.Items.Count + 0.5f), boxColor);

            // Items that cannot be bought now are drawn faded.
            for (int i = 0; i < store.Items.Count; i++)
            {
                Store.StoreItem item = store.Items[i];
                Vector2 rowPos = tablePosition + rowSpace * i;
                Color color = Menu.fontColor.fromAlpha(canBuy(i, false) ? 1 : 0.5f);

                string price = "$" + formatPrice(store.getItemPrice(i, false)) + (item.isSale ? " Sale!" : "");

                RenderTools.drawTextLine(spriteBatch, rowPos, priceColumn, false, item.name.Replace('\n', ' '), color, 0.22f);
                RenderTools.drawTextLine(spriteBatch, rowPos + priceColumn, ownedColumn - priceColumn, false, price, color, 0.22f);

                if (item.itemType != Store.StoreItem.ItemType.Weapon)
                    continue;

                RenderTools.drawTextLine(spriteBatch, rowPos + ownedColumn, ammoColumn - ownedColumn, false, "Owned: " + item.available,
                    Menu.fontColor, 0.22f);

                if (item.id != Weapon.Pistol)
                {
                    string ammoPrice = "Ammo $" + formatPrice(store.getItemPrice(i, true)) + (item.isAmmoSale ? " Sale!" : "");

                    RenderTools.drawTextLine(spriteBatch, rowPos + ammoColumn, ammoLeftColumn - ammoColumn, false, ammoPrice,
                        Menu.fontColor.fromAlpha(canBuy(i, true) ? 1 : 0.5f), 0.22f);
                }

                RenderTools.drawTextLine(spriteBatch, rowPos + ammoLeftColumn, mountColumn - ammoLeftColumn, false, Store.getAmmoString(item),
                    Menu.fontColor, 0.22f);

                if (Level.Get.canMountWeapon() && item.available > 0)
                    RenderTools.drawTextLine(spriteBatch, rowPos + mountColumn, new Vector2(120, rowSpace.Y), false, "Mount", Menu.fontColor, 0.22f);
            }

            if (Level.Get.canMountWeapon())
            {
                Weapon mounted = Level.Get.getTurret().getWeapon();
                string turretText = "Turret: " + (mounted != null ? Weapon.getDescriptionById(mounted.getWeaponId()).name.Replace('\n', ' ') : "empty");

                RenderTools.drawTextLine(spriteBatch, tablePosition + mountColumn - rowSpace, new Vector2(150, rowSpace.Y), false, turretText,
                    Menu.fontColor, 0.22f);
            }

            if (Level.Get.ObstacleGhost != null)
            {
                Menu.drawControlInfo(spriteBatch, "Place", Menu.aButton, 1, Level.Get.canPlaceItem() ? 1 : 0.5f);
                Menu.drawControlInfo(spriteBatch, "Start night", Menu.aButton, 0, 0.5f);
            }
            else
                Menu.drawControlInfo(spriteBatch, "Start night", Menu.aButton, 0, 1);

            spriteBatch.End();
        }

        #endregion
    }
}
