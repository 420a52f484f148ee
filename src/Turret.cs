/*
 * A stationary obstacle that carries one weapon, aims it at the nearest living enemy and fires.
 * mountWeapon takes the chosen weapon out of the store and puts any previously mounted weapon
 * back. Each update the turret scans Level enemies by squared distance and advances the weapon. If
 * the target is within the weapon's EffectiveRange, it turns toward the target and shoots only
 * when its rotation matches the target angle. As the IWeaponHandler, it supplies the weapon with a
 * handle position, a rotation and a shoot direction spread by the weapon's accuracy.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    public class Turret : Obstacle, IWeaponHandler
    {
        private static Model thisModel;
        private Weapon weapon;

        public Turret()
        {
            setModel(thisModel);

            IsAnimated = true;
            addAnimation("stand", 1, 2);
            addAnimation("hit", 2, 13);
            addAnimation("destroyed1", 13, 21);
            addAnimation("destroyed2", 13, 21);
            addAnimation("destroyed3", 13, 21);
            blendToAnimation("stand", 0.1f, false);

            CollisionRadius = 0.1f;
            // Each turret starts at a random heading between 0 and 2π.
            Rotation = Extensions.randomFloat(TheGame.Random) * MathHelper.Pi * 2;
        }

        public static void loadContent()
        {
            thisModel = TheGame.Get.Content.Load<Model>("Obstacles/turret");
        }

        public void mountWeapon(int weaponID)
        {
            // The old weapon is detached from the turret and returned to the store before the new
            // one replaces it, so a turret holds only one store weapon at a time.
            if (weapon != null)
            {
                weapon.Owner = null;
                Store.Get.addItem(Store.Get.findItemIndex(weapon.getWeaponId(), Store.StoreItem.ItemType.Weapon), false);
                weapon = null;
            }

            weapon = Weapon.createWeaponById(weaponID);
            weapon.Owner = this;

            // The newly mounted weapon is taken out of the store.
            Store.Get.removeItem(Store.Get.findItemIndex(weaponID, Store.StoreItem.ItemType.Weapon), false);
        }

        public Weapon getWeapon()
        {
            return weapon;
        }

        public override void update(float time)
        {
            base.update(time);

            if (!IsDestroyed && weapon != null)
            {
                Enemy fav = null;
                float favDist = float.PositiveInfinity;
                // Squared distances are enough to compare enemies; the square root is taken only
                // once, for the range check.
                foreach (Enemy enemy in Level.Get.Enemies)
                {
                    float curDist = (enemy.Position - this.Position).LengthSquared();
                    if (curDist < favDist && !enemy.IsDead)
                    {
                        favDist = (enemy.Position - this.Position).LengthSquared();
                        fav = enemy;
                    }
                }

                // The weapon is updated every frame while the turret stands, even when no target
                // is in range.
                weapon.update(time);

                // rotacja

                if (fav != null && (float)Math.Sqrt(favDist) < weapon.EffectiveRange)
                {
                    // The aim angle is normalized before blending, and the turret turns at a rate
                    // of 6 times the frame time toward it.
                    float angle = CommonTools.angleFrom(fav.Position - this.Position);
                    CommonTools.normalizeAngle(ref angle);

                    Rotation = CommonTools.blendToAngle(Rotation, angle, time * 6f);

                    // Shooting requires an exact match, so the turret does not fire while it is
                    // still turning.
                    if (Rotation == angle)
                        weapon.shoot();
                }
            }
        }

        public override void draw(DrawParameters drawParameters)
        {
            base.draw(drawParameters);

            if (weapon != null && !IsDestroyed)
                weapon.draw(drawParameters);
        }

        // IWeaponHandler

        public float Rotation { get; set;}
        /// <summary>
        /// The mount point sits 0.91 units above the turret's origin.
        /// </summary>
        private Vector3 weaponHandlePosition = new Vector3(0.0f, 0.0f, 0.91f);
        public Vector3 CurrentWeaponHandlePosition
        {
            get { return weaponHandlePosition; }
        }

        public Weapon getCurrentWeapon()
        {
            return weapon;
        }

        public Vector2 getShootDirection()
        {
            return getShootDirection(true);
        }

        public Vector2 getShootDirection(bool affectedByAccuracy)
        {
            float addition = (affectedByAccuracy ? weapon.Accuracy : 0f);
            // Adds a random offset of up to half the weapon's Accuracy on either side of Rotation,
            // then rotates the unit X vector by that angle.
            float angle = Rotation + (Extensions.randomFloat(TheGame.Random) - 0.5f) * addition;
            return Vector2.Transform(new Vector2(1.0f, 0.0f), Matrix.CreateRotationZ(angle));
        }

        public float ReloadingSpeed
        {
            get { return 1f; }
        }

        public float getShootAngle()
        {
            return Rotation;
        }

        protected override void onDestroyed()
        {
            base.onDestroyed();
        }
    }
}
