// Stand-in for JigLibX's PhysicsSystem, not the original: enabled bodies move under gravity and their
// velocities and stop on the ground planes of the collision system; no joints, no contact solver.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Collision;

namespace JigLibX.Physics
{
    public class PhysicsSystem
    {
        public enum Solver { Fast }

        /// <summary>The enabled bodies, in the order they were enabled.</summary>
        internal readonly List<Body> bodies = new List<Body>();

        public PhysicsSystem()
        {
            CurrentPhysicsSystem = this;
        }

        /// <summary>The system made last; bodies enable themselves in it.</summary>
        public static PhysicsSystem CurrentPhysicsSystem { get; private set; }

        public Vector3 Gravity { get; set; }
        public CollisionSystem CollisionSystem { get; set; }
        public bool EnableFreezing { get; set; }
        public Solver SolverType { get; set; }
        public int NumCollisionIterations { get; set; }
        public int NumContactIterations { get; set; }
        public int NumPenetrationRelaxtionTimesteps { get; set; }

        /// <summary>
        /// One step of dt seconds: each enabled body gathers its forces, its velocity takes the
        /// acceleration and its position the velocity. A body that ends below a ground plane is put
        /// back onto it and stopped.
        /// </summary>
        public void Integrate(float dt)
        {
            foreach (Body body in bodies)
            {
                body.AddExternalForces(dt);
                body.Velocity += body.force * (dt / body.Mass);
                body.transform.Position += body.Velocity * dt;

                foreach (CollisionSkin skin in CollisionSystem.skins)
                {
                    foreach (Geometry.Primitive primitive in skin.primitives)
                    {
                        Geometry.Plane plane = primitive as Geometry.Plane;
                        if (plane == null)
                            continue;
                        float distance = Vector3.Dot(plane.Normal, body.transform.Position) + plane.D;
                        if (distance < 0)
                        {
                            body.transform.Position -= distance * plane.Normal;
                            body.Velocity = Vector3.Zero;
                        }
                    }
                }
            }
        }
    }
}
