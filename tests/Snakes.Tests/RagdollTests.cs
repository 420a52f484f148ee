using System;
using JigLibX.Collision;
using JigLibX.Physics;
using Microsoft.Xna.Framework;
using Snakes.PhysicObjects;
using Xunit;

namespace Snakes.Tests
{
    public class RagdollTests
    {
        /// <summary>
        /// The physics system as TheGame makes it, its ground plane and the ragdoll pool.
        /// </summary>
        static PhysicsSystem loadPhysics()
        {
            PhysicsSystem physicSystem = new PhysicsSystem();
            physicSystem.Gravity = new Vector3(0.0f, 0.0f, -10.0f);
            physicSystem.CollisionSystem = new CollisionSystemGrid(10, 10, 1, 10, 10, 10);
            Activator.CreateInstance(typeof(PhysicObject).Assembly.GetType("Snakes.PhysicObjects.PlaneObject"), null, null, 0f);
            RagdollObject.loadContent();
            return physicSystem;
        }

        [Fact]
        public void RagdollFallsFromTheCharactersPoseAndLiesDown()
        {
            PhysicsSystem physicSystem = loadPhysics();
            Matrix facing = Matrix.CreateRotationZ(1.0f);

            RagdollObject ragdoll = RagdollObject.getOne(facing);
            Vector3 torso = ragdoll.limbs[0].PhysicsBody.Transform.Position;
            Assert.Equal(ragdoll.BasePosition.toVector3(0.7f), torso);
            Assert.Equal(facing, ragdoll.limbs[9].PhysicsBody.Transform.Orientation);

            for (int i = 0; i < 120; i++)
                physicSystem.Integrate(0.017f);
            torso = ragdoll.limbs[0].PhysicsBody.Transform.Position;
            Assert.InRange(torso.Z, 0.0f, 0.2f);
            Assert.Equal(ragdoll.BasePosition, new Vector2(torso.X, torso.Y));
        }

        [Fact]
        public void GetOneGivesNullWhenAllAreInUseUntilOneIsReleased()
        {
            loadPhysics();
            RagdollObject[] taken = new RagdollObject[100];
            for (int i = 0; i < taken.Length; i++)
                taken[i] = RagdollObject.getOne(Matrix.Identity);
            Assert.NotNull(taken[3]);
            Assert.Null(taken[taken.Length - 1]);

            taken[3].release();
            Assert.Same(taken[3], RagdollObject.getOne(Matrix.Identity));
            Assert.Null(RagdollObject.getOne(Matrix.Identity));
        }
    }
}
