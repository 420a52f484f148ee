/*
 * Uses the game's ragdoll pool while the game is paused. runPaused sets the pause, runs the action
 * in a separate fixture call, and restores the earlier pause state even when the action throws.
 * The tests check three things: getOne lays the limbs out turned by the facing it is given, the
 * pool returns null once it is empty, and a released ragdoll is the next one handed out. The last
 * test checks that copyFromRagdoll at weight 0.3 gives each bone the Lerp between the animated
 * pose and the weight-1 ragdoll pose.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Snakes.PhysicObjects;
using Xunit;

namespace Snakes.Tests
{
    /// <summary>
    /// The game's own ragdoll pool, used on the game thread while the game is paused: the physics
    /// thread then integrates nothing, and no dying zombie takes a ragdoll meanwhile.
    /// </summary>
    [Collection("Game")]
    public class RagdollTests
    {
        readonly GameFixture fixture;

        public RagdollTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Runs the action paused, from a frame whose physics step integrates nothing.</summary>
        void runPaused(Action action)
        {
            // Keeps the earlier state so that the finally block restores it, not simply unpausing.
            bool wasPaused = fixture.Run(() =>
            {
                bool paused = fixture.Game.IsPaused;
                fixture.Game.IsPaused = true;
                return paused;
            });
            try
            {
                fixture.Run(action);
            }
            finally
            {
                fixture.Run(() => { fixture.Game.IsPaused = wasPaused; });
            }
        }

        [Fact]
        public void GetOnePutsTheLimbsInTheTPoseTurnedToTheFacing()
        {
            // A quarter turn about Z, taking +X to +Y.
            Matrix facing = Matrix.CreateRotationZ(MathHelper.PiOver2);
            Vector3 rightForearm = Vector3.Zero;
            Matrix orientation = Matrix.Identity;
            runPaused(() =>
            {
                RagdollObject ragdoll = RagdollObject.getOne(facing);
                // Measured from limb 0, so the result does not depend on where the ragdoll is
                // placed.
                rightForearm = ragdoll.limbs[9].PhysicsBody.Transform.Position - ragdoll.limbs[0].PhysicsBody.Transform.Position;
                orientation = ragdoll.limbs[9].PhysicsBody.Transform.Orientation;
                ragdoll.release();
            });

            // Facing +Y, the character's right (-Y in the T-pose) is +X.
            Assert.Equal(0.42f, rightForearm.X, 3);
            Assert.Equal(0f, rightForearm.Y, 3);
            Assert.Equal(0.25f, rightForearm.Z, 3);
            // Matrix equality is exact, so limb 9's orientation must be the facing itself.
            Assert.Equal(facing, orientation);
        }

        [Fact]
        public void GetOneGivesNullWhenAllAreInUseUntilOneIsReleased()
        {
            runPaused(() =>
            {
                List<RagdollObject> taken = new List<RagdollObject>();
                // Takes ragdolls until getOne returns null, emptying the pool.
                for (RagdollObject ragdoll; (ragdoll = RagdollObject.getOne(Matrix.Identity)) != null; )
                    taken.Add(ragdoll);
                try
                {
                    Assert.NotEmpty(taken);
                    taken[0].release();
                    // The only ragdoll released is the next one handed out, and the pool is empty
                    // again after it.
                    Assert.Same(taken[0], RagdollObject.getOne(Matrix.Identity));
                    Assert.Null(RagdollObject.getOne(Matrix.Identity));
                }
                finally
                {
                    // taken[0] was taken twice but is one object, so a single release covers it.
                    foreach (RagdollObject ragdoll in taken)
                        ragdoll.release();
                }
            });
        }
    
        [Fact]
        public void APartialBlendMixesTheRagdollPoseIntoTheAnimatedPose()
        {
            Matrix[] animated = null, ragdolled = null, blended = null;
            runPaused(() =>
            {
                Enemy zombie = new Enemy(Enemy.EnemyType.Default);
                // Read by reflection; copyFromRagdoll writes into this same array.
                Matrix[] bones = (Matrix[])GameFixture.Field(zombie, "bonesAnimations");
                // Turned so that the ragdoll pose differs from the animated one.
                zombie.Ragdoll = RagdollObject.getOne(Matrix.CreateRotationZ(MathHelper.PiOver2));
                try
                {
                    animated = (Matrix[])bones.Clone();
                    zombie.copyFromRagdoll(1);
                    ragdolled = (Matrix[])bones.Clone();
                    // Puts the animated pose back, so the 0.3 blend starts from the animation and
                    // not from the ragdoll pose.
                    animated.CopyTo(bones, 0);
                    zombie.copyFromRagdoll(0.3f);
                    blended = (Matrix[])bones.Clone();
                }
                finally
                {
                    zombie.Ragdoll.release();
                }
            });

            // Without a difference, the blend check would pass trivially.
            Assert.NotEqual(animated, ragdolled);
            // Each element lies 30% of the way from the animated value to the ragdoll value: 0 and
            // 1 give 0.3.
            for (int i = 0; i < blended.Length; i++)
                Assert.Equal(Matrix.Lerp(animated[i], ragdolled[i], 0.3f), blended[i]);
        }
    }
}
