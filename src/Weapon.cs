/*
 * Base for every weapon held by an IWeaponHandler, plus a static catalogue of weapon names, ids
 * and slots. loadContent() fills the catalogue, which getWeaponsByType(), getDescriptionById() and
 * nextWeapon() read, so it must run first. createWeaponById() builds the weapons that have a class
 * case here and stamps their id. Each update() places the weapon at its owner's handle point and
 * turns it with the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace Snakes
{
    public abstract class Weapon : DrawableObject
    {
        public struct WeaponDescription
        {
            public string name;
            public int id;
            public Type type;

            public WeaponDescription(string name, int id, Type type)
            {
                this.name = name;
                this.id = id;
                this.type = type;
            }
        }
        private IWeaponHandler owner;

        private Vector2 pivotPosition;
        private float accuracy;
        private bool rotateOnTargeting;

        /// <summary>
        /// Ids of the weapons that createWeaponById can build; other catalogue ids are listed only
        /// in loadContent().
        /// </summary>
        public const int Flamethrower = 3;
        public const int Laser = 4;
        public const int Minigun = 5;
        public const int RocketLauncher = 6;
        public const int Shotgun = 7;
        public const int SniperRifle = 8;
        public const int TeslaCoil = 9;
        public const int Pistol = 11;
        public const int Uzi = 14;

        public enum Type
        {
            Primary,
            Secondary,
            Melee
        }

        protected float effectiveRange;

        private int id;

        private static List<WeaponDescription> weaponsDescriptions;

        /// <summary>
        /// Replaced with a new list on each getWeaponsByType call.
        /// </summary>
        private static List<WeaponDescription> weaponsByTypeResult = new List<WeaponDescription>();

        public abstract void shoot();

        public abstract void ammoCollected();

        public abstract float getAmmoBarValue();

        public float EffectiveRange
        {
            get { return effectiveRange; }
            set { effectiveRange = value; }
        }

        /// <summary>
        /// Returns the catalogue entries of one slot type, in the order loadContent() added them.
        /// </summary>
        public static List<WeaponDescription> getWeaponsByType(Type type, bool isStoryMode)
        {
            weaponsByTypeResult = new List<WeaponDescription>(weaponsDescriptions.FindAll(delegate(WeaponDescription description) { return description.type == type; }));

            return weaponsByTypeResult;
        }

        public int getWeaponId()
        {
            return id;
        }

        public static WeaponDescription getDescriptionById(int id)
        {
            // LINQ First throws if no catalogue entry has this id.
            return weaponsDescriptions.First(delegate(WeaponDescription description) { return description.id == id; });
        }

        /// <summary>
        /// Steps through the weapons of the same slot type and wraps around. For example, Uzi (14)
        /// is last of five secondaries, so direction +1 gives index 5 mod 5 = 0, Crossbow (10). The
        /// id must be in that list, or the search loop runs past its end.
        /// </summary>
        public static int nextWeapon(int id, int direction, bool isStoryMode)
        {
            List<WeaponDescription> type = getWeaponsByType(getDescriptionById(id).type, isStoryMode);

            int i = 0;
            while (type[i].id != id)
                ++i;

            return type[CommonTools.positiveMod(i + direction, type.Count)].id;
        }



        public static Weapon createWeaponById(int id)
        {
            Weapon result = null;
            
            switch (id)
            {
                case Flamethrower:
                    result = new Flamethrower();
                    break;
                case Laser:
                    result = new Laser();
                    break;
                case Minigun:
                    result = new Minigun();
                    break;
                case RocketLauncher:
                    result = new RocketLauncher();
                    break;
                case Shotgun:

                    result = new Shotgun();
                    break;
                case SniperRifle:
                    result = new SniperRifle();
                    break;
                case TeslaCoil:
                    result = new TeslaCoil();
                    break;
                case Pistol:
                    result = new Pistol();
                    break;
                case Uzi:
                    result = new Uzi();
                    break;
            }

            // Catalogue-only ids such as Grenade (1) or Katana (16) have no case, leave result
            // null and fail this assert.
            Trace.Assert(result != null, "Incorrect weapon ID");
            result.id = id;

            return result;
        }

        public virtual void setActive()
        {

        }

        public static void loadContent()
        {
            weaponsDescriptions = new List<WeaponDescription>();

            weaponsDescriptions.Add(new WeaponDescription("Dynamite", 2, Type.Primary));
            weaponsDescriptions.Add(new WeaponDescription("Flame\nThrower", Flamethrower, Type.Primary));
            weaponsDescriptions.Add(new WeaponDescription("Laser", Laser, Type.Primary));
            weaponsDescriptions.Add(new WeaponDescription("Minigun", Minigun, Type.Primary));
            weaponsDescriptions.Add(new WeaponDescription("Grenade", 1, Type.Primary));
            weaponsDescriptions.Add(new WeaponDescription("Rocket\nLauncher", RocketLauncher, Type.Primary));
            weaponsDescriptions.Add(new WeaponDescription("Shotgun", Shotgun, Type.Primary));
            weaponsDescriptions.Add(new WeaponDescription("Sniper\nRifle", SniperRifle, Type.Primary));
            weaponsDescriptions.Add(new WeaponDescription("Tesla\nCoil", TeslaCoil, Type.Primary));


            weaponsDescriptions.Add(new WeaponDescription("Crossbow", 10, Type.Secondary));
            weaponsDescriptions.Add(new WeaponDescription("Pistol", Pistol, Type.Secondary));
            weaponsDescriptions.Add(new WeaponDescription("Shuriken", 12, Type.Secondary));
            weaponsDescriptions.Add(new WeaponDescription("Throwing\nKnife", 13, Type.Secondary));
            weaponsDescriptions.Add(new WeaponDescription("Uzi", Uzi, Type.Secondary));

            weaponsDescriptions.Add(new WeaponDescription("Battlehammer", 15, Type.Melee));
            weaponsDescriptions.Add(new WeaponDescription("Katana", 16, Type.Melee));
            weaponsDescriptions.Add(new WeaponDescription("Knife", 17, Type.Melee));
            weaponsDescriptions.Add(new WeaponDescription("Spear", 18, Type.Melee));
            weaponsDescriptions.Add(new WeaponDescription("Sword", 19, Type.Melee));
        }

        public override void draw(DrawParameters drawParameters)
        {
            base.draw(drawParameters);
        }

        public Weapon()
        {
        	RotateOnTargeting = true;
        }

        public IWeaponHandler Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public Vector2 PivotPosition
        {
            get { return pivotPosition; }
            set { pivotPosition = value; }
        }

        public virtual Vector3 getOutPosition()
        {
            return new Vector3(0, 0, 0);
        }

        public override void setModel(Model model)
        {
            base.setModel(model);

            ModelBone bonePivot;
            // Models without a PIVOT bone keep the previous pivot position. XNA's
            // CopyBoneTransformsTo gives each bone's transform relative to its parent, and M41/M42
            // are its X/Y translation.
            if(model.Bones.TryGetValue("PIVOT", out bonePivot))
			{
				Matrix[] boneTransforms = new Matrix[model.Bones.Count];
				model.CopyBoneTransformsTo(boneTransforms);
				PivotPosition = new Vector2(boneTransforms[bonePivot.Index].M41, boneTransforms[bonePivot.Index].M42);
			}
        }

        public override void update(float time)
        {
            base.update(time);

            Matrix mat = Matrix.CreateRotationZ(Owner.Rotation);
            // Rotates the owner's handle offset by the owner's facing and adds it to the owner's
            // position. For example, an owner at (5,0) turned by a quarter turn with a handle at
            // (1,0) places the weapon at (5,1).
            Vector3 newPosition = Owner.Position.toVector3() + Vector3.Transform(Owner.CurrentWeaponHandlePosition, mat);

            this.Position = newPosition.toVector2();
            this.ZPosition = newPosition.Z;
            // Height is applied before the Z rotation, which leaves it unchanged, so the model
            // sits at the handle height and faces the owner's direction.
            Transform = Matrix.CreateTranslation(new Vector3(0, 0, this.ZPosition)) * mat;
        }
        public float Accuracy
        {
            get { return accuracy; }
            set { accuracy = value; }
        }

        public bool RotateOnTargeting
        {
            get { return rotateOnTargeting; }
            set { rotateOnTargeting = value; }
        }
    }


}
