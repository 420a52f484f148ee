/*
 * Base for moving objects: a 2D position plus a separate height, with a horizontal velocity and a
 * vertical speed. Each update saves the previous position, applies gravity to the vertical speed,
 * then moves by both velocities, so collision code can test the segment travelled this frame. It
 * offers stop and bounce responses to level hits and character collision against shared collider
 * polygons that loadContent reads once. construct resets the per-object motion state so an
 * instance can be reinitialised.
 */
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Snakes
{
    public class GameObject : DrawableObject
    {
        public enum ActionOnLevelCollision { STOP, REMOVE, BOUNCE }
        
        public float ZMovementVector
        {
            get
            {
                return zMovementVector;
            }
            set
            {
                zMovementVector = value;
            }
        }

        public float CollisionRadius
        {
            get { return collisionRadius; }
            set { collisionRadius = value; }
        }
        /// <summary>
        /// Defaults to 0.25; Obstacle raises it to 0.35.
        /// </summary>
        protected float collisionRadius = 0.25f;
        private float zMovementVector = 0;
        private bool markedForRemove = false;
        /// <summary>
        /// Lets the first Position assignment after construct seed PreviousPosition, so the first
        /// collision segment has zero length instead of starting at the origin.
        /// </summary>
        private bool previousPositionSet = false;
        private Vector2 previousPosition = Vector2.Zero;
        protected Vector2 previousUpdatePosition;

        /// <summary>
        /// Subtracted from the vertical speed per time unit when gravity applies.
        /// </summary>
        public const float Gravity = 10.0f;

        protected float friction;

        private bool collisionEnabled;

        protected Vector2 movementVector = Vector2.Zero;

        private float lifeTime = 0;
        private bool isAffectedByGravity = false;
        private float bounceFactor = 0.3f; // Collision response (speed multiplier when bouncing off a wall, 0 - loses all inertia, 1.0 - bounces back with same velocity)
        private float bounceTreshold = 1.0f; // If this value is set too high then bounce doesn't feel like a bounce 
                    // (but feels the same if bounceFactor is 0.0f), if it's set too low then character manages to catch up to collision response
                    // and wiggles.
        public GameObject.ActionOnLevelCollision actionOnLevelCollision = ActionOnLevelCollision.STOP;
        private bool useMovingPointCollision = false;
        protected bool useBigCollision = false;

        static Model motionModel;
        static VertexDeclaration vertexPositionColorTextureDeclaration;
        /// <summary>
        /// Shared by all objects; collision tests move only element 0 to the other object's
        /// position before each check.
        /// </summary>
        public static List<Polygon> characterColliders = new List<Polygon>();
        public static List<Polygon> bigCharacterColliders = new List<Polygon>();

        public GameObject()
        {
            CollisionEnabled = true;
            friction = 20.0f;
            lifeTime = 0;
            isAffectedByGravity = false;
        }

        /// <summary>
        /// Collision, gravity and moving-point flags are not reset here; subclasses such as Blood
        /// and Entrails set them in their own construct.
        /// </summary>
        public override void construct()
        {
            base.construct();
            lifeTime = 0;
            markedForRemove = false;
            previousPositionSet = false;
            previousPosition = Vector2.Zero;
            movementVector = Vector2.Zero;
            zMovementVector = 0;
        }

        public bool MarkedForRemove
        {
            get { return markedForRemove; }
            set { markedForRemove = value; }
        }

        public bool PreviousPositionSet
        {
            get { return previousPositionSet; }
            set { previousPositionSet = value; }
        }

        public override Vector2 Position
        {
            set
            {
                base.Position = value;
                if (!previousPositionSet)
                {
                    previousPositionSet = true;
                    PreviousPosition = Position;
                }
            }
        }

        public Vector2 PreviousPosition
        {
            get { return previousPosition; }
            set { previousPosition = value; }
        }

        public bool CollisionEnabled
        {
            get
            {
                return collisionEnabled;
            }
            set
            {
                collisionEnabled = value;
            }
        }

        public override void setModel(Model model)
        {
            base.setModel(model);
        } 

        /// <summary>
        /// Both branches turn gravity off and zero the velocity. Moving-point mode pulls the object
        /// back to the point on the segment from PreviousPosition where it met a collider; the
        /// other mode subtracts the first collision result, so collisionResults must not be empty.
        /// </summary>
        public void stopOnCollision(List<Polygon> colliders, List<Vector2> collisionResults)
        {
             if (UseMovingPointCollision)
             {
                 IsAffectedByGravity = false;
                 bool isCollision = false;
                 Vector2 back = Polygon.movingPointCollision(colliders, previousPosition, Position, out isCollision);
                 
                 if (isCollision)
                 {
                     Position = back;
                 }
                 
                 MovementVector = new Vector2(0);
             }
            else
            {

                Position -= collisionResults[0];
                IsAffectedByGravity = false;
            
                MovementVector = Vector2.Zero;
            }
        }

        public Model getModel()
        {
            return model;
        }

        public virtual Vector2 MovementVector
        {
            get
            {
                return movementVector;
            }

            set
            {
                movementVector = value;
            }
        }

        #region updateGravity-Update movement

        /// <summary>
        /// Runs before updateMovement, so the new vertical speed is used this step: speed 1 with
        /// time 0.1 becomes 0 and the height stays put.
        /// </summary>
        protected void updateGravity(float time)
        {
            if (isAffectedByGravity)
            {
                zMovementVector -= GameObject.Gravity * time;
            }
        }

        protected void updateMovement(float time)
        {
            Position += movementVector * time;
            ZPosition += zMovementVector * time;
        }
        #endregion

        public float LifeTime
        {
            get
            {
                return lifeTime;
            }
            set
            {
                lifeTime = value;
            }
        }

        public override void update(float time)
        {
            // Saved before anything moves, so it holds where the object stood when this frame
            // began.
            previousUpdatePosition = Position;

                lifeTime += time;
                // Set before the move, so PreviousPosition to Position is this frame's path for
                // collision tests.
                previousPosition = Position;
                updateGravity(time);
                updateMovement(time);

                base.update(time);
        }
        public float BounceFactor
        {
            get
            {
                return bounceFactor;
            }
            set
            {
                bounceFactor = value;
            }
        }

        public float BounceTreshold
        {
            get
            {
                return bounceTreshold;
            }
            set
            {
                bounceTreshold = value;
            }
        }

        
        /// <summary>
        /// Below speed 0.25 the object just stops and false is returned. Otherwise the normal part
        /// of the velocity is reversed and scaled by bounceFactor while the tangent part is kept;
        /// if that normal change is within bounceTreshold, the normal part is simply removed. With
        /// factor 0.3, velocity (4,0) against normal (1,0): the reflection is (-4,0), the
        /// difference 8, so the result is (-4,0)+(8,0)×0.35 = (-1.2,0).
        /// </summary>
        public bool bounce(Vector2 MTD, float time)
        {   
            if(movementVector.Length() < 0.25f)
            {
                movementVector = new Vector2(0);
                return false; 
            }
            MTD.Normalize();
            Vector2 reflect = Vector2.Reflect(movementVector, MTD);
            if ((movementVector - reflect).Length() > bounceTreshold)
                reflect += (movementVector - reflect) * (1 - (1 + bounceFactor) / 2);
            else
                reflect += (movementVector - reflect) * 0.5f;
            movementVector = reflect;
            return true;
        }

        public bool IsAffectedByGravity
        {
            get
            {
                return isAffectedByGravity;
            }
            set
            {
                isAffectedByGravity = value;
            }
        }
        /// <summary>
        /// If true, moving point collision will be used instead of larger, character's collider.
        /// </summary>
        public bool UseMovingPointCollision
        {
            get
            {
                return useMovingPointCollision;
            }
            set
            {
                useMovingPointCollision = value;
            }
        }

        /// <summary>
        /// Asks the level for candidates near this frame's path, then tests the path against the
        /// shared collider placed at each candidate's position. Only moving-point mode performs a
        /// test; with useBigCollision the big collider's result replaces the small one's. Each hit
        /// calls onGameObjectCollision with null results.
        /// </summary>
        public virtual void doCharactersCollision(float time)
        {
            if (!CollisionEnabled)
                return;

            
            List<GameObject> l = Level.Get.getPossibleCollisions(PreviousPosition, Position);

            bool isCollision = false;
            foreach (GameObject o in l)
            {
                if (o.CollisionEnabled || !CollisionEnabled)
                {
                    isCollision = false;

                    if (UseMovingPointCollision)
                    {
                        characterColliders[0].Position = o.Position;
                        Polygon.movingPointCollision(characterColliders, previousPosition, Position, out isCollision);
                        if (useBigCollision)
                        {
                            bigCharacterColliders[0].Position = o.Position;
                            Polygon.movingPointCollision(bigCharacterColliders, previousPosition, Position, out isCollision);
                        }
                    }
                    if(isCollision)
                        onGameObjectCollision(o, null);
                }
            }
        }

        public virtual void onGameObjectCollision(GameObject gameObject, List<Vector2> collisionResults)
        {
        }

        /// <summary>
        /// Must run before any character collision test, because those index element 0 of both
        /// collider lists. Only meshes whose bone or parent bone name starts with "COL" become
        /// polygons, and a second call appends duplicates.
        /// </summary>
        public static void loadContent()
        {
            vertexPositionColorTextureDeclaration = new VertexDeclaration(TheGame.Get.GraphicsDevice, VertexPositionColorTexture.VertexElements);
            motionModel = TheGame.Get.Content.Load<Model>("Models/motion");
            Model coll = TheGame.Get.Content.Load<Model>("Misc/character_collision");
            foreach (ModelMesh mm in coll.Meshes)
            {
                if (mm.ParentBone.Name.StartsWith("COL") || mm.ParentBone.Parent.Name.StartsWith("COL"))
                {
                    characterColliders.Add(new Polygon());
                    characterColliders.Last().readFromModelMesh(mm);
                }
            }
            Model collBig = TheGame.Get.Content.Load<Model>("Misc/character_collision_big");
            foreach (ModelMesh mm in collBig.Meshes)
            {
                if (mm.ParentBone.Name.StartsWith("COL") || mm.ParentBone.Parent.Name.StartsWith("COL"))
                {
                    bigCharacterColliders.Add(new Polygon());
                    bigCharacterColliders.Last().readFromModelMesh(mm);
                }
            }
        }

        public override void draw(DrawParameters drawParameters)
        {
            base.draw(drawParameters);
        }

        public virtual void onLevelCollision(List<Vector2> collisionResults)
        {
        }

        /// <summary>
        /// Does nothing here; subclasses override this Vector3 form.
        /// </summary>
        public virtual void getHit(float damage, Vector3 hitDirection, Vector3 hitPosition)
        {
        }

        /// <summary>
        /// Converts the 2D direction and forwards it, so overriding the Vector3 form handles both.
        /// </summary>
        public virtual void getHit(float damage, Vector2 hitDirection, Vector3 hitPosition)
        {
            getHit(damage, hitDirection.toVector3(), hitPosition);
        }
    }
}
