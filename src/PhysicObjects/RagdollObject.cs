using Microsoft.Xna.Framework;
using JigLibX.Physics;

namespace Snakes.PhysicObjects
{
    /// <summary>
    /// Ten limb bodies that a dying character lends its pose to and that then fall on their own.
    /// A fixed pool is made while loading; a character takes one with getOne and gives it back
    /// with release.
    /// </summary>
    public class RagdollObject
    {
        const int poolSize = 20;
        static RagdollObject[] pool;

        /// <summary>
        /// Limb centres in the character's T-pose above its feet, facing +X with its left at +Y, in
        /// the order copyFromRagdoll reads them: torso, head, upper legs, lower legs, upper arms,
        /// forearms, each left then right.
        /// </summary>
        static readonly Vector3[] limbPositions = {
            new Vector3(0, 0, 0.7f), new Vector3(0, 0, 1.1f),
            new Vector3(0, 0.06f, 0.47f), new Vector3(0, -0.06f, 0.47f),
            new Vector3(0, 0.08f, 0.17f), new Vector3(0, -0.08f, 0.17f),
            new Vector3(0, 0.2f, 0.95f), new Vector3(0, -0.2f, 0.95f),
            new Vector3(0, 0.42f, 0.95f), new Vector3(0, -0.42f, 0.95f) };

        public PhysicObject[] limbs;
        private Vector2 basePosition;
        private bool isUsed;

        /// <summary>
        /// Where the ragdoll falls; a character draws the torso's offset from it at its own place.
        /// </summary>
        public Vector2 BasePosition
        {
            get { return basePosition; }
        }

        private RagdollObject(Vector2 basePosition)
        {
            this.basePosition = basePosition;
            limbs = new PhysicObject[limbPositions.Length];
            for (int i = 0; i < limbs.Length; i++)
            {
                limbs[i] = new SphereObject(TheGame.Get, null, 0.1f, Matrix.Identity, Vector3.Zero);
                limbs[i].PhysicsBody.DisableBody();
            }
        }

        /// <summary>
        /// Makes the pool in the current physics system. Each ragdoll falls at its own place, away
        /// from the level and from the others.
        /// </summary>
        public static void loadContent()
        {
            pool = new RagdollObject[poolSize];
            for (int i = 0; i < poolSize; i++)
                pool[i] = new RagdollObject(new Vector2(10 * i, 1000));
        }

        /// <summary>
        /// Takes a free ragdoll and puts it still in the T-pose turned by orientation, the torso at
        /// height 0.7 over BasePosition. Returns null when all are in use.
        /// </summary>
        public static RagdollObject getOne(Matrix orientation)
        {
            foreach (RagdollObject ragdoll in pool)
            {
                if (ragdoll.isUsed)
                    continue;

                ragdoll.isUsed = true;
                for (int i = 0; i < ragdoll.limbs.Length; i++)
                {
                    Body body = ragdoll.limbs[i].PhysicsBody;
                    body.MoveTo(ragdoll.basePosition.toVector3(0.7f) + Vector3.Transform(limbPositions[i] - limbPositions[0], orientation), orientation);
                    body.Velocity = Vector3.Zero;
                    body.EnableBody();
                }
                return ragdoll;
            }
            return null;
        }

        /// <summary>
        /// Stops the limbs and gives the ragdoll back to the pool.
        /// </summary>
        public void release()
        {
            foreach (PhysicObject limb in limbs)
                limb.PhysicsBody.DisableBody();
            isUsed = false;
        }
    }
}
