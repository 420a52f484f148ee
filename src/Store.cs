using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    /// <summary>
    /// Store
    /// </summary>
    public class Store
    {
        /// <summary>
        /// Items in store
        /// </summary>
        public List<StoreItem> items = new List<StoreItem>();

        /// <summary>
        /// Sale multiplier (price * multipier)
        /// </summary>
        public const float saleMultiplier = 0.75f;

        /// <summary>
        /// Cash
        /// </summary>
        float cash = 0;

        /// <summary>
        /// Score
        /// </summary>
        int score = 0;

        /// <summary>
        /// Killed
        /// </summary>
        int killed = 0;

        /// <summary>
        /// Cash spent
        /// </summary>
        int cashSpent = 0;

        /// <summary>
        /// Gets or sets spent cash.
        /// </summary>
        /// <value>spent cash.</value>
        public int CashSpent
        {
            get { return cashSpent; }
            set { cashSpent = value; }
        }

        /// <summary>
        /// Gets or sets killed zombies.
        /// </summary>
        /// <value>Killed zombies.</value>
        public int Killed
        {
            get { return killed; }
            set { killed = value; }
        }

        /// <summary>
        /// Gets or sets score.
        /// </summary>
        /// <value>Score.</value>
        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        /// <summary>
        /// Gets or sets cash.
        /// </summary>
        /// <value>Cash.</value>
        public float Cash
        {
            get { return cash; }
            set { cash = value; }
        }

        public List<StoreItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// Throws when nothing matches, so both the ID and the item type must exist in the list.
        /// </summary>
        public StoreItem findItem(int ID, StoreItem.ItemType itemType)
        {
            return items[findItemIndex(ID, itemType)];
        }

        /// <summary>
        /// Both type and ID are compared because IDs repeat across types; obstacles use 0 and 1,
        /// and the turret keeps the default 0.
        /// </summary>
        public int findItemIndex(int ID, StoreItem.ItemType itemType)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                StoreItem item = items[i];
                if (item.itemType == itemType && item.id == ID)
                {
                    return i;
                }
            }

            // A missing item is treated as a programming error, not as a value the caller checks
            // for.
            throw new Exception("Store item not found");
        }

        /// <summary>
        /// Returns the game store.
        /// </summary>
        /// <value>Store.</value>
        public static Store Get
        {
            get { return instance; }
        }

        /// <summary>
        /// Loads content.
        /// </summary>
        public static void loadContent()
        {
            // Rebuilds the whole catalogue, dropping all counts, ammo and purchase flags of the
            // previous store.
            instance = new Store();

            for (int i = 0; i < 2; i++)
            {
                StoreItem item = new StoreItem();
                item.itemType = StoreItem.ItemType.Obstacle;
                item.id = i;
                if (i == 0)
                {
                    item.name = "Wooden\npalisade";
                    item.price = 200;
                }
                if (i == 1)
                {
                    item.name = "Steel\npalisade";
                    item.price = 1000;
                }
                instance.Items.Add(item);
            }

            {
                // The turret gets no id, so it keeps 0 and is told apart from obstacle 0 only by
                // its type.
                StoreItem item = new StoreItem();
                item.itemType = StoreItem.ItemType.Turret;
                item.name = "Auto\nturret";
                item.price = 8000;
                instance.Items.Add(item);
            }

            // Weapons are added in the order the loop runs, and this order is also their index
            // order in the store.
            for (int i = 0; i < 9; i++)
            {
                StoreItem item = new StoreItem();
                item.itemType = StoreItem.ItemType.Weapon;

                if (i == 0)
                {
                    // Weapon 11 has free ammo, is already owned once and is shown with infinite
                    // ammo by getAmmoString.
                    item.id = Weapon.Pistol;
                    item.price = 100;
                    item.ammoPrice = 0;
                    item.available = 1;
                }
                if (i == 1)
                {
                    item.id = Weapon.Uzi;
                    item.price = 600;
                    item.ammoPrice = 80;
                }
                if (i == 2)
                {
                    item.id = Weapon.Shotgun;
                    item.price = 1700;
                    item.ammoPrice = 40;
                }
                if (i == 3)
                {
                    item.id = Weapon.Flamethrower;
                    item.price = 6000;
                    item.ammoPrice = 80;
                }
                if (i == 4)
                {
                    item.id = Weapon.Minigun;
                    item.price = 7000;
                    item.ammoPrice = 80;
                }
                if (i == 5)
                {
                    item.id = Weapon.SniperRifle;
                    item.price = 8000;
                    item.ammoPrice = 40;
                }
                if (i == 6)
                {
                    item.id = Weapon.RocketLauncher;
                    item.price = 10000;
                    item.ammoPrice = 200;
                }
                if (i == 7)
                {
                    item.id = Weapon.TeslaCoil;
                    item.price = 20000;
                    item.ammoPrice = 40;
                }
                if (i == 8)
                {
                    item.id = Weapon.Laser;
                    item.price = 26000;
                    item.ammoPrice = 40;
                }

                // The display name comes from the weapon description, so every id here must be
                // known to Weapon.
                item.name = Weapon.getDescriptionById(item.id).name;

                instance.Items.Add(item);
            }
        }

        /// <summary>
        /// Returns a store item's price
        /// </summary>
        /// <param name="index">The item's index</param>
        /// <param name="ammo">Whether we're asking for ammunition price</param>
        /// <returns>Price</returns>
        public float getItemPrice(int index, bool ammo)
        {
            // An index outside the list throws, so callers pass list indices, not item IDs.
            StoreItem item = items[index];

            if (!ammo)
            {
                // With a sale the price drops to 75 percent, e.g. 1700 becomes 1275. The result is
                // a float, so it can have a fraction.
                return item.price * (item.isSale ? saleMultiplier : 1);
            }
            else
            {
                return item.ammoPrice * (item.isAmmoSale ? saleMultiplier : 1);
            }
        }

        /// <summary>
        /// Returns whether a store item can be bought.
        /// </summary>
        /// <param name="index">The item's index</param>
        /// <param name="ammo">Whether we're buying ammunition</param>
        /// <returns>Buyable</returns>
        public bool canBuyItem(int index, bool ammo)
        {
            if (cash >= getItemPrice(index, ammo))
            {
                // Weapons have a cap on how many can be owned; ammo and other item types are
                // limited only by cash.
                if (!ammo && items[index].itemType == StoreItem.ItemType.Weapon)
                {
                    // The cap is 1 in single player and 2 in multiplayer, one for each player.
                    return items[index].available < (TheGame.Get.IsMultiplayer ? 2 : 1);
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Buys a store item.
        /// </summary>
        /// <param name="index">The item's index</param>
        /// <param name="ammo">Whether we're buying ammunition</param>
        public void buyItem(int index, bool ammo)
        {
            // The price is read before anything changes, so the amount charged is the one that was
            // shown.
            float price = getItemPrice(index, ammo);
            cash -= price;
            // The fractional part of a sale price is dropped from CashSpent, while cash is reduced
            // by the full amount.
            CashSpent += (int)price;
            addItem(index, ammo);
            // Marks the item as bought, which lets randomizeSales put its ammo on sale.
            items[index].wasPurchased = true;
        }

        /// <summary>
        /// Removes a store item.
        /// </summary>
        /// <param name="index">The item's index</param>
        /// <param name="ammo">Whether we're removing ammunition</param>
        public void removeItem(int index, bool ammo)
        {
            StoreItem item = items[index];

            if (!ammo)
            {
                // Unlike ammo, this count is not clamped at zero.
                item.available--;
            }
            else
            {
                item.availableAmmo--;

                // Ammo count never goes below zero.
                if (item.availableAmmo < 0)
                {
                    item.availableAmmo = 0;
                }
            }
        }

        /// <summary>
        /// Adds a store item.
        /// </summary>
        /// <param name="index">The item's index</param>
        /// <param name="ammo">Whether we're adding ammunition</param>
        public void addItem(int index, bool ammo)
        {
            StoreItem item = items[index];

            if (!ammo)
            {
                item.available++;
            }
            else
            {
                item.availableAmmo++;
            }
        }

        /// <summary>
        /// Returns ammo left as string format for a store item.
        /// </summary>
        /// <param name="currentItem">Current store item</param>
        /// <returns>Ammo left</returns>
        public static string getAmmoString(StoreItem currentItem)
        {
            String amount;

            amount = "Ammo left: ";
            {
                // Id 11 is the weapon with free ammo, so no count is shown for it.
                if (currentItem.id != Weapon.Pistol)
                {
                    amount += currentItem.availableAmmo;
                }
                else
                {
                    amount += "inf.";
                }
            }

            // The text goes through makeStringSafe with the main font before it is drawn.
            return RenderTools.makeStringSafe(amount, GameUI.MainFont);
        }

        public void randomizeSales()
        {
            // randomize sales from our current inventory and also
            // make sure we don't sometimes buy ammo of weapons we haven't
            // bought, to avoid obvious cheating!

            foreach (Store.StoreItem item in Items)
            {
                // Each item has a 25 percent chance of a sale, rolled separately for price and
                // ammo.
                item.isSale = Extensions.randomFloat(TheGame.Random) < 0.25f;
                // Ammo goes on sale only for items bought since this store was last loaded.
                item.isAmmoSale = Extensions.randomFloat(TheGame.Random) < 0.25f && item.wasPurchased;
            }

            // heh, make sure machine gun ammo is never cheap...
            findItem(Weapon.Pistol, StoreItem.ItemType.Weapon).isAmmoSale = false;
        }

        /// <summary>
        /// Set at type load and replaced by loadContent, so Get always returns a store, though it
        /// is empty until loadContent runs.
        /// </summary>
        private static Store instance = new Store();

        /// <summary>
        /// Store item
        /// </summary>
        public class StoreItem
        {
            /// <summary>
            /// Name of item
            /// </summary>
            public string name;

            /// <summary>
            /// Type.
            /// </summary>
            public ItemType itemType;

            /// <summary>
            /// ID
            /// </summary>
            public int id;

            /// <summary>
            /// Price.
            /// </summary>
            public int price;

            /// <summary>
            /// Currently available number of it
            /// </summary>
            public int available;

            /// <summary>
            /// Whether this item is currently on sale
            /// </summary>
            public bool isSale;

            /// <summary>
            /// Price for ammo.
            /// </summary>
            public int ammoPrice;

            /// <summary>
            /// Currently available ammo for item
            /// </summary>
            public int availableAmmo;

            /// <summary>
            /// Whether the ammo is currently on sale
            /// </summary>
            public bool isAmmoSale;

            /// <summary>
            /// Whether player has purchased this item during this store instance
            /// (prevents buying ammo for wpns not bought)
            /// </summary>
            public bool wasPurchased;

            public enum ItemType
            {
                /// <summary>
                /// Weapon
                /// </summary>
                Weapon,

                /// <summary>
                /// Obstacle
                /// </summary>
                Obstacle,

                /// <summary>
                /// Turret
                /// </summary>
                Turret,
            }
        }
    }
}
