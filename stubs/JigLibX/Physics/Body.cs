// Stand-in for JigLibX's Body, not the original: a point mass with an orientation that never turns.
using Microsoft.Xna.Framework;
using JigLibX.Collision;
using JigLibX.Math;

namespace JigLibX.Physics
{
    public class Body
    {
        internal Transform transform = new Transform(Vector3.Zero, Matrix.Identity);
        /// <summary>The force gathered for the current step.</summary>
        internal Vector3 force;

        public Body()
        {
            Mass = 1;
        }

        public CollisionSkin CollisionSkin { get; set; }
        public float Mass { get; set; }
        public bool AllowFreezing { get; set; }
        public Matrix BodyInertia { get; set; }
        public Vector3 Velocity { get; set; }

        public Transform Transform { get { return transform; } }
        public Vector3 Position { get { return transform.Position; } }
        public Matrix Orientation { get { return transform.Orientation; } }

        public void MoveTo(Vector3 position, Matrix orientation)
        {
            transform = new Transform(position, orientation);
        }

        /// <summary>Adds the body to the current physics system, which then moves it.</summary>
        public void EnableBody()
        {
            if (!PhysicsSystem.CurrentPhysicsSystem.bodies.Contains(this))
                PhysicsSystem.CurrentPhysicsSystem.bodies.Add(this);
        }

        public void DisableBody()
        {
            PhysicsSystem.CurrentPhysicsSystem.bodies.Remove(this);
        }

        /// <summary>Taken and dropped: a point mass does not turn.</summary>
        public void SetBodyInvInertia(float xx, float yy, float zz)
        {
        }

        /// <summary>Called at the start of each step to gather the step's force: by default gravity.</summary>
        public virtual void AddExternalForces(float dt)
        {
            ClearForces();
            AddGravityToExternalForce();
        }

        public void ClearForces()
        {
            force = Vector3.Zero;
        }

        public void AddBodyForce(Vector3 force)
        {
            this.force += force;
        }

        public void AddGravityToExternalForce()
        {
            force += PhysicsSystem.CurrentPhysicsSystem.Gravity * Mass;
        }
    }
}
