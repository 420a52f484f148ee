/*
 * Items are pickups that scale up when spawned, bob and spin above the ground, and run a
 * subclass-specific reward for the first living player who comes within range. Item.update drives
 * the pickup's life: a proximity check calls the virtual collect once, then the scale shrinks to
 * zero and the object is marked for removal. Uncollected items are removed once LifeTime passes
 * RemoveAfter. MoneyItem, HealthItem and AmmoItem each load a shared static model in loadContent,
 * which must run before any instance is built because the constructors pass that model to
 * setModel.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    public class Item : GameObject
    {
        /// <summary>
        /// Once true, collect is never called again and the item starts shrinking out; subclasses
        /// may set it early to make the item vanish without a reward.
        /// </summary>
        protected bool collected = false;
        /// <summary>
        /// Seconds of LifeTime after which an uncollected item is removed; the default is 15.
        /// </summary>
        private float removeAfter;
        public float RemoveAfter
        {
            get { return removeAfter; }
            set { removeAfter = value; }
        }

        /// <summary>
        /// Uniform draw scale, growing from 0.01 toward 1 and shrinking back to zero after
        /// collection.
        /// </summary>
        private float scale;

        public Item()
        {
            IsAffectedByGravity = true;
            actionOnLevelCollision = ActionOnLevelCollision.STOP;
            removeAfter = 15.0f;
            scale = 0.01f;
        }

        public static void loadContent()
        {
        }

        public override void update(float time)
        {
            base.update(time);

            if (!collected)
            {
                foreach (Player player in TheGame.Get.Players)
                {
                    // The first living player in list order within 0.5 units gets the item, and
                    // the break stops a second player from also collecting it in the same frame.
                    if (!player.IsDead && Vector2.Distance(player.Position, this.Position) < 0.5f)
                    {
                        collect(player);
                        collected = true;
                        break;
                    }
                }
            }

            if (!collected)
            {
                // At 3 units per second the item grows from 0.01 to full size in about a third of
                // a second, then stays clamped at 1.
                scale = Math.Min(1f, scale + time * 3f);
            }
            else
            {
                scale -= time * 3f;
            }

            // After collection the scale falls at the same rate, so the item disappears about a
            // third of a second later.
            if (scale <= 0f)
            {
                MarkedForRemove = true;
            }

            if (LifeTime > removeAfter)
                MarkedForRemove = true;
        }

        public override void draw(DrawParameters drawParameters)
        {
            // Items are left out of the shadow map, so they cast no shadow.
            if (drawParameters.isRenderingShadowMap)
                return;

            // Scales the model, lifts it to a height of 0.3 with a bob of plus or minus 0.05, and
            // spins it about Z at 2.14 radians per second.
            Transform =
                Matrix.CreateScale(scale) *
                Matrix.CreateTranslation(0f, 0f, 0.3f + 0.05f * (float)Math.Sin(LifeTime * 3.57f)) *
                Matrix.CreateRotationZ(LifeTime * 2.14f);
            
            drawParameters.lightningEnabled = false;

            // After 11 seconds the item blinks: for the first 0.38 of every second it is drawn at
            // 0.3 transparency, which warns that removal at 15 seconds is near.
            if (LifeTime > 11f && LifeTime % 1f < 0.38f)
                Transparency = 0.3f;
            else
                Transparency = 1f;

            base.draw(drawParameters);
        }

        /// <summary>
        /// Empty by default; subclasses apply their reward here, and update calls it at most once.
        /// </summary>
        public virtual void collect(Player player)
        {

        }
    }
    
    class MoneyItem : Item
    {
        static Model staticModel;

        public static void loadContent()
        {
            staticModel = TheGame.Get.Content.Load<Model>("Items/money");
        }

        public MoneyItem()
        {
            setModel(staticModel);
        }

        public override void update(float time)
        {
            base.update(time);
        }

        public override void collect(Player player)
        {
            int value = 250;

            // 17% of pickups give 250, and the rest are split evenly between 500 and 750, about
            // 41.5% each.
            if (Extensions.randomFloat(TheGame.Random) < 0.83f)
            {
                if (Extensions.randomFloat(TheGame.Random) < 0.5f)
                    value = 500;
                else
                    value = 750;
            }

            Store.Get.Cash += value;
            Level.Get.addFloatingString("+$" + value, Color.LimeGreen, Position.toVector3(0.35f));
        }
    }

    class HealthItem : Item
    {
        static Model staticModel;

        public static void loadContent()
        {
            staticModel = TheGame.Get.Content.Load<Model>("Items/health");
        }

        public HealthItem()
        {
            setModel(staticModel);
        }

        public override void update(float time)
        {
            base.update(time);
        }

        public override void collect(Player player)
        {
            player.heal();
            Level.Get.addFloatingString("100% Health", Color.White, Position.toVector3(0.35f));
        }
    }

    class AmmoItem : Item
    {
        static Model staticModel;

        public static void loadContent()
        {
            staticModel = TheGame.Get.Content.Load<Model>("Items/Ammo");
        }

        public AmmoItem()
        {
            setModel(staticModel);

            bool anyPurchased = false;
            foreach (Store.StoreItem item in Store.Get.Items)
            {
                if (item.itemType == Store.StoreItem.ItemType.Weapon && item.id != Weapon.Pistol && item.wasPurchased)
                    anyPurchased = true;
            }

            // With no purchased non-pistol weapon the item starts out collected, so collect is
            // never called and the rejection loop below cannot spin forever. A scale of 0.01 minus
            // time times 3 drops below zero on the first update, so the item is removed at once.
            if (!anyPurchased)
                collected = true;
        }

        public override void update(float time)
        {
            base.update(time);
        }

        public override void collect(Player player)
        {
            // uzupelnia jedna spluwe
            Store.StoreItem weapon;
            int chosenIndex;
            do
            {
                // Picks a random store slot; the Min clamp keeps the index at most Count minus 1
                // even if the random value reaches 1. The loop retries until it lands on a
                // purchased weapon other than the pistol.
                chosenIndex = (int)Math.Min(Store.Get.Items.Count - 1, Extensions.randomFloat(TheGame.Random) * Store.Get.Items.Count);
                weapon = Store.Get.Items[chosenIndex];
            } while (weapon.itemType != Store.StoreItem.ItemType.Weapon || !weapon.wasPurchased || weapon.id == Weapon.Pistol);

            // Integer division turns a random budget of 500 to 799 into rounds; for example, an
            // ammoPrice of 20 with a random value of 0.5 gives (500 + 150) / 20 = 32.
            int count = (500 + (int)(300f * Extensions.randomFloat(TheGame.Random))) / weapon.ammoPrice;
            weapon.availableAmmo += count;
            Level.Get.addFloatingString("+" + count + " " + Weapon.getDescriptionById(weapon.id).name.Replace('\n', ' ') + " ammo", Color.Gray, Position.toVector3(0.35f));
        }
    }
}
