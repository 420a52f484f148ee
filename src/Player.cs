using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

#if WINDOWS_PHONE
#else
#endif

namespace Snakes
{
    /// <summary>
    /// Player character
    /// </summary>
    public class Player : Character, IWeaponHandler
    {
        // Control related variables
        public const float CameraDistance = 10.0f;
        public const float CrosshairDistance = 2.0f;

        private float targetingSpeed = MathHelper.ToRadians(200); // rotation targeting weapon
        private float reloadingSpeed = 3;

        // Logic
        private Dictionary<Weapon.Type, Vector3> weaponsHandlePositions = new Dictionary<Weapon.Type, Vector3>();
        private static List<Blood> bloodList = new List<Blood>();
        public List<Weapon> weapons = new List<Weapon>();

        // Moving animations variables
        private Vector3 currentWeaponHandlePosition;

        // Controlling
        private bool inputDisabled = false;

        // Weapons        
        private static DrawableObject handlesModel;


        // models
        private static Model animationModel;

        // Sound
        static SoundEffect hitSound;
        static SoundEffect deathSound;


        private static Texture swatTexture2;
        private static Texture swatTexture1;
        private static Model circle1;
        private static Model circle2;

        // Other
        private DrawableObject crosshair;
        private DrawableObject circle;
        private float weaponAngle;
        private Controller controller;

        public int currentWeapon;


        bool isSecondPlayer;
        /// <summary>
        /// Gets or sets weather weapon should or should not be shown
        /// </summary>
        public bool IsArmed
        {
            get
            {
                return isArmed;
            }
            set
            {
                isArmed = value;
                if (!isArmed)
                {
                    changeWeapon(0);
                    copyPoseFromAnimation("default");
                }
                else
                {
                    changeWeapon(0);
                }
            }
        }

        public bool InputDisabled
        {
            get
            {
                return inputDisabled;
            }// enable controll, t.e. control of movement and aiming
            set
            {
                inputDisabled = value;
            }
        }

        public Vector3 CurrentWeaponHandlePosition
        {
            get
            {
                return currentWeaponHandlePosition;
            }
            set
            {
                currentWeaponHandlePosition = value;
            }
        }

        public float ReloadingSpeed
        {
            get
            {
                return reloadingSpeed;
            }
            set
            {
                reloadingSpeed = value;
            }
        }

        bool isArmed;
        /// <summary>
        /// Default constructor..
        /// </summary>
        public Player()
        {

            crosshair = new DrawableObject();
            crosshair.setModel(TheGame.Get.Content.Load<Model>("Models/crosshair"));

            currentWeapon = 0;

            // set up model and animations
            setModel(animationModel);
            IsAnimated = true;
            addAnimation("tpose", 1, 2);
            addAnimation("default", 2, 3);
            addAnimation("stand", 4, 5);
            addAnimation("walk", 6, 26);
            addAnimation("pistol", 28, 29);
            addAnimation("uzi", 28, 29);
            addAnimation("grenade", 30, 31);
            addAnimation("flame thrower", 30, 31);
            addAnimation("laser", 30, 31);
            addAnimation("minigun", 32, 33);
            addAnimation("rocket launcher", 34, 35);
            addAnimation("shotgun", 36, 37);
            addAnimation("sniper rifle", 36, 37);
            addAnimation("tesla coil", 30, 31);
            addAnimation("walk_back", 51, 71);
            addAnimation("walk_right", 72, 92);
            addAnimation("walk_left", 93, 113);
            addAnimation("die", 39, 48);

            copyPoseFromAnimation("default");
            lifePoints = 4;
        }

        public static void loadContent()
        {
            swatTexture1 = TheGame.Get.Content.Load<Texture2D>("hero/swat_diff");
            swatTexture2 = TheGame.Get.Content.Load<Texture2D>("hero/swat_diff2");
            animationModel = TheGame.Get.Content.Load<Model>("Hero/hero");
            circle1 = TheGame.Get.Content.Load<Model>("Hero/circle1");
            circle2 = TheGame.Get.Content.Load<Model>("Hero/circle2");

            handlesModel = new DrawableObject();

            handlesModel.setModel(TheGame.Get.Content.Load<Model>("Hero/hero_handles"));


            hitSound = TheGame.Get.Content.Load<SoundEffect>("Player/hit");
            deathSound = TheGame.Get.Content.Load<SoundEffect>("Player/die");



        }



        public override Vector2 Position
        {
            set
            {
                base.Position = value;

            }
        }


        public float WeaponAngle
        {
            get
            {
                return weaponAngle;
            }
            set
            {
                weaponAngle = value;
            }
        }

        public Controller Controller
        {
            get
            {
                return controller;
            }
            set
            {
                controller = value;
            }
        }


        void target(float time)
        {
            if (!inputDisabled)
            {


                if (Controller.TargetVector.Length() > 0.2f)
                {
                    float oldWeaponAngle = weaponAngle;
                    // controller targeting
                    Vector2 targetVector = Controller.TargetVector;
                    targetVector.Normalize();
                    targetVector.X = Math.Abs(targetVector.X);
                    float targetAngle = CommonTools.angleFrom(targetVector);
                    float sign = targetAngle > weaponAngle ? 1 : -1;
                    weaponAngle += sign * targetingSpeed * time;

                    if ((weaponAngle - targetAngle) * (oldWeaponAngle - targetAngle) <= 0)
                    { // Did we passed by target angle?
                        weaponAngle = targetAngle; // don't get over it, otherwise it would start spinning.
                    }
                }
            }
            weaponAngle = Math.Min(weaponAngle, MathHelper.PiOver2);
            weaponAngle = Math.Max(weaponAngle, -MathHelper.PiOver2);
        }


        public Vector2 getShootDirection()
        {
            return getShootDirection(true);
        }

        public Vector2 getShootDirection(bool affectedByAccuracy)
        {
            float angle = Rotation + ((TheGame.Random.randomFloat() - 0.5f) * (affectedByAccuracy ? getCurrentWeaponAccuracy() : 0));
            Vector2 d = Vector2.Transform(Vector2.UnitX, Matrix.CreateRotationZ(angle));
            return d;

        }
        public float getShootAngle()
        {
            return Rotation;
        }

        public override void animate()
        {
            // call base - it animates ordinary..
            base.animate();
            if (MovementVector == Vector2.Zero && !IsDead)
            {
                blendToAnimation("stand", 0.3f, true);
            }

            if (isWalking)
            {
                float moveVectorAngle = CommonTools.angleFrom(MovementVector);
                if (CommonTools.angleDistance(moveVectorAngle, Rotation) > MathHelper.PiOver2 + MathHelper.PiOver4)
                {
                    this.animationSpeed = 1;
                    this.blendToAnimation("walk_back", 0.25f, true);
                }
                else if (CommonTools.angleDistance(moveVectorAngle, Rotation) < MathHelper.PiOver4)
                {
                    this.animationSpeed = 1;
                    this.blendToAnimation("walk", 0.25f, true);
                }
                else
                {

                    float rightAngle = moveVectorAngle + MathHelper.PiOver2;
                    CommonTools.normalizeAngle(ref rightAngle);
                    if (CommonTools.angleDistance(rightAngle, Rotation) < MathHelper.PiOver2)
                    {
                        this.blendToAnimation("walk_right", 0.25f, true);

                    }
                    else
                    {
                        this.blendToAnimation("walk_left", 0.25f, true);
                    }
                    this.animationSpeed = 1.25f;
                }

            }

        }

        public override void update(float time)
        {
            base.update(time);


            if (TheGame.Get.IsMultiplayer)
            {
                if (!TheGame.Get.Players[0].IsDead && !TheGame.Get.Players[1].IsDead)
                {
                    if (Math.Abs(TheGame.Get.Players[0].Position.X - TheGame.Get.Players[1].Position.X) > 8.7f)
                    {
                        position.X = PreviousPosition.X;
                    }
                    if (Math.Abs(TheGame.Get.Players[0].Position.Y - TheGame.Get.Players[1].Position.Y) > 6.5f)
                    {
                        position.Y = PreviousPosition.Y;
                    }
                }
            }
            if (IsDead)
            {
                return;
            }

            float MaximumPlayerSpeed = 2.00f;

            if (Controller.Move.Length() > 0.2f && NightMode.Get.tutorialStep <= 2)
            {
                MovementVector = Controller.Move * 1.4f * MaximumPlayerSpeed;
            }
            else
            {
                MovementVector = Vector2.Zero;
            }
            if (controller.TargetVector != Vector2.Zero)
            { // if we are using controller, affect weapon angle
                target(time);
            }
            if ((controller.ChangeWeapon != 0) && IsArmed)
            {
                changeWeapon(controller.ChangeWeapon);
            }


            Vector2 newTargetVector = position - crosshair.Position;
            newTargetVector = (newTargetVector + newTargetVector.perpendicular() * 0.03f).normalizedSafeCopy();

            controller.TargetVector = -newTargetVector;

            if (controller.TargetVector.Length() > 0.2f)
            { // If we are going to  shoot, face target.

                Rotation = CommonTools.blendToAngle(Rotation, CommonTools.angleFrom(controller.TargetVector), time * 9);

            }
            else
            {
                if (MovementVector != Vector2.Zero)
                {
                    Rotation = CommonTools.blendToAngle(Rotation, CommonTools.angleFrom(MovementVector), time * 9);
                }
            }

            Transform = Matrix.CreateRotationZ(Rotation);
            Weapon currentWeapon = weapons[this.currentWeapon];
            currentWeapon.update(time);
            if (controller.Shoot && IsArmed && NightMode.Get.nightDurationTime > 0.8f)
            {
                currentWeapon.shoot();
            }
        }

        public Ray CalculateCursorRay(Matrix projectionMatrix, Matrix viewMatrix)
        {
            Vector3 nearScreenPoint = new Vector3(TheGame.Get.crosshairPosition, 0);
            Vector3 farScreenPoint = new Vector3(TheGame.Get.crosshairPosition, 1);

            // The Unproject function finds out what a point on the screen maps to
            // in the 3D world of our Scene. 
            Vector3 nearPoint = TheGame.Get.GraphicsDevice.Viewport.Unproject(nearScreenPoint,
                projectionMatrix, viewMatrix, Matrix.Identity);
            Vector3 farPoint = TheGame.Get.GraphicsDevice.Viewport.Unproject(farScreenPoint,
                projectionMatrix, viewMatrix, Matrix.Identity);

            Vector3 direction = farPoint - nearPoint;
            direction.Normalize();

            return new Ray(nearPoint, direction);
        }
        private void drawCrosshair(DrawParameters drawParameters)
        {
            if (drawParameters.isRenderingShadowMap || !(TheGame.Get.CurrentMode is NightMode) || TheGame.Get.CurrentMenu != null)
            {
                return;
            }
            crosshair.Transform = Matrix.CreateTranslation(Vector3.Right * CrosshairDistance) * Matrix.CreateRotationZ(weaponAngle) * Matrix.Identity;

            /**
         * Creates the ray to be cast from the cursor
         */
            // Create 2 positions of the cursor, one on the near clipping plane
            // and one on the far clipping plane
            Ray ray = this.CalculateCursorRay(drawParameters.projectionMatrix, drawParameters.viewMatrix);

            // Now intersect the ray with the ground plane.
            Plane zPlane = new Plane(Vector3.UnitZ, 0);
            float t = ray.Intersects(zPlane).Value;

            Vector3 intersectionWorldPosition = ray.Position + (ray.Direction * t);

            crosshair.Position = intersectionWorldPosition.toVector2();
            crosshair.ZPosition = 1f;
            crosshair.Transform = Matrix.CreateScale(1.0f) * Matrix.CreateTranslation(0, 0, crosshair.ZPosition);
            DrawParameters dp = drawParameters;
            dp.depthTestFunction = CompareFunction.Always;
            dp.lightningEnabled = false;

            crosshair.draw(dp);
        }

        public override void draw(DrawParameters drawParameters)
        {
            base.draw(drawParameters); // draw human
            if (!IsDead && IsArmed)
            {
                weapons[this.currentWeapon].draw(drawParameters); //Weapon automatically draws geometry if its existing
            }

            if (!IsDead && circle != null)
            {
                if (!drawParameters.isRenderingShadowMap && TheGame.Get.IsMultiplayer)
                {
                    circle.Transform = Matrix.CreateScale(0.07f) * Matrix.CreateTranslation(new Vector3(0, 0, isSecondPlayer ? 0.03f : 0.06f));
                    circle.Position = position;
                    DrawParameters dp = drawParameters;
                    dp.lightningEnabled = false;
                    circle.draw(dp);
                }
            }
            drawCrosshair(drawParameters);
            DrawableObject.box.Position = Position;
        }

        /// <summary>
        /// Draws the current weapon and the crosshair.
        /// </summary>
        /// <param name="drawParameters"></param>
        public void secondDraw(DrawParameters drawParameters)
        {
            Weapon currentWeapon = weapons[this.currentWeapon];
            if (currentWeapon.RotateOnTargeting)
            {
                currentWeapon.Transform = Matrix.CreateRotationZ(currentWeapon.RotateOnTargeting ? this.weaponAngle : 0) * this.Transform * Matrix.CreateTranslation(new Vector3(0, 0, 0.25f)) * Matrix.CreateTranslation(currentWeapon.PivotPosition.toVector3());
            }
            Profiler.start("Player.secondDraw.drawWeapon");
            if (!IsDead)
            {
                currentWeapon.draw(drawParameters); //Weapon automatically draws geometry if its existing
            }
            Profiler.end("Player.secondDraw.drawWeapon");
            drawCrosshair(drawParameters);
        }

        public override void getHit(float damage, Vector3 hitDirection, Vector3 hitPosition)
        {
            // play sound
            base.getHit(damage, hitDirection, hitPosition);
            if (!IsDead)
            {


                // Do not play this sound too often when under attack
                if ((damage > 0) && (lastHitSoundTime > 0.15f))
                {
                    SoundManager.Get.playSingleSound(hitSound, Math.Min(1f, damage / 0.1f));
                    lastHitSoundTime = 0;
                }

                // Vibrate, but do not vibrate too much
                this.Controller.setVibration(0.25f + 0.75f * (Math.Min(damage, 0.5f) / 0.5f));
            }
        }

        public void addWeapon(Weapon weapon)
        {
            weapon.Owner = this;
            weapons.Add(weapon);
            changeWeapon(0); // Update the weapon, in case this is the currently selected one...
        }

        public void setDefaultWeapon()
        {
            currentWeapon = 0;
        }

        public void changeWeapon(int direction)
        {
            Store.Get.addItem(Store.Get.findItemIndex(weapons[currentWeapon].getWeaponId(),
                Store.StoreItem.ItemType.Weapon), false);
            int tryCounter = 0;
            do
            {
                currentWeapon += direction;
                // loop

                if (currentWeapon < 0)
                {
                    currentWeapon = weapons.Count - 1;

                }
                if (currentWeapon >= weapons.Count)
                {
                    this.currentWeapon = 0;
                }
                tryCounter += 1;
            } while ((Store.Get.findItem(weapons[currentWeapon].getWeaponId(), Store.StoreItem.ItemType.Weapon).available == 0) && (tryCounter < 10));
            if (Store.Get.findItem(weapons[currentWeapon].getWeaponId(), Store.StoreItem.ItemType.Weapon).available == 0)
            { // not found
                currentWeapon = 0; // default
            }
            Store.Get.removeItem(Store.Get.findItemIndex(weapons[currentWeapon].getWeaponId(),
                Store.StoreItem.ItemType.Weapon), false);
            if (direction != 0)
            {
                weapons[currentWeapon].setActive();
            }

            string animationName = Weapon.getDescriptionById(weapons[currentWeapon].getWeaponId()).name;
            string handleName = "HANDLE_" + animationName.ToUpper() + "_";
            handleName = handleName.Replace(' ', '_');
            handleName = handleName.Replace("\n", "_");

            if (this.getCurrentWeapon() is RocketLauncher)
            {
                handleName = "HANDLE_ROCKET_";
            }
            copyPoseFromAnimation(animationName.ToLower().Replace("\n", " "));

            currentWeaponHandlePosition = handlesModel.getBonePosition(handleName);
        }

        public float AmmoBarValue
        {
            get
            {
                return weapons[currentWeapon].getAmmoBarValue();
            }
        }

        public override void die()
        {
            base.die();
            TheGame.Get.CurrentMode.playerDied(this);
            if (weapons != null && weapons.Count > 0)
            {
                weapons[currentWeapon].setActive(); // Just to reset the default model..
            }
            SoundManager.Get.playSingleSound(deathSound, 1.0f);
        }
        public float getCurrentWeaponAccuracy()
        {
            return weapons[currentWeapon].Accuracy;
        }
        public Weapon getCurrentWeapon()
        {
            return weapons[currentWeapon];
        }
        public override void respawn()
        {
            base.respawn();
            copyPoseFromAnimation("stand");
            MarkedForRemove = false;
            foreach (Weapon weapon in weapons)
            {
                weapon.ammoCollected();
            }
        }

        public void SetFirstPlayerMarker()
        {
            circle = new DrawableObject();
            circle.setModel(circle1);
        }

        public void SetSecondPlayerMarker()
        {
            circle = new DrawableObject();
            circle.setModel(circle2);
            isSecondPlayer = true;
        }

        public float ScreenVisibility
        {
            get
            {
                return 1.0f;
            }
        }
    }
}
