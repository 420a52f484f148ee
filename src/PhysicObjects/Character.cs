using System;
using Microsoft.Xna.Framework;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;


namespace Snakes.PhysicObjects
{
    /// <summary>
    /// JigLibX body whose velocity is steered directly toward DesiredVelocity.
    /// </summary>
    class Character : Body
    {
        #region field
        private bool doJump = false;
        #endregion

        #region constructor
        public Character()
            : base()
        {
        }
        #endregion

        #region methods
        public void DoJump()
        {
            this.doJump = true;
        }
        #endregion

        #region properties
        /// <summary>
        /// The acceleration movement (dependent on current velocity) on the
        /// next timestep. Note that it is reset in ApplyExternalForces.
        /// </summary>
        public Vector3 DesiredVelocity { get; set; }

        #endregion

        #region overrides
        /// <summary>
        /// As we want to influence velocity directly, we have to kill all external forces acting on this object. In real games,
        /// you could instead apply an impulse (in PreApply) of some magnitude and direction, so path funplay allows
        /// variation.
        /// </summary>
        public override void AddExternalForces(float dt)
        {
            ClearForces();

            if (doJump)
            {
                // Jumps only when a contact normal points mostly upward, with a dot product above
                // 0.7, meaning the body is standing on something.
                foreach (JigLibX.Collision.CollisionInfo info in this.CollisionSkin.Collisions)
                {
                    Vector3 dirToBody = info.DirToBody0;
                    // DirToBody0 points toward Skin0's owner, so it is flipped when this body is
                    // Skin1.
                    if (this == info.SkinInfo.Skin1.Owner)
                        dirToBody = -dirToBody;
                    if (Vector3.Dot(dirToBody, Orientation.Up) > 0.7f)
                    {
                        Vector3 newVelocity = Velocity;
                        newVelocity.Y = 5;
                        Velocity = newVelocity;
                        break;
                    }
                }
                
            }

            // Horizontal steering force: a unit direction times 10 while moving. When idle, the
            // unnormalized difference times 2 acts as damping.
            Vector3 maneouverForce = DesiredVelocity - Velocity;

            bool doManeouver = true;

            if (DesiredVelocity.LengthSquared() < 0.000001f)
            {
                doManeouver = false;
            }
            else
            {
                maneouverForce.Normalize();
            }

            maneouverForce.Y = 0;

            if (doManeouver)
            {
                maneouverForce *= 10.0f;
            }
            else
            {
                maneouverForce *= 2.0f;
            }


            const float forceScale = 1000.0f;

            do
            {
                AddBodyForce(maneouverForce * Mass * dt * forceScale);
                // The jump request is consumed every step, even when no ground contact was found.
                doJump = false;
                AddGravityToExternalForce();
            } while (false); // C# does not have do..until!
        }
        #endregion
    }
}
