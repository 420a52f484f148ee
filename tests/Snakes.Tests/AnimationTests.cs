using System;
using System.Reflection;
using Xunit;

namespace Snakes.Tests
{
    /// <summary>DrawableObject's animation: an obstacle of the shop, animated as the game animates it.</summary>
    [Collection("Game")]
    public class AnimationTests
    {
        readonly GameFixture fixture;

        public AnimationTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheFirstAnimationStartsAtOnceAndAdvancesByTheFrameTimeTimesTheSpeed()
        {
            TimeSpan[] times = fixture.Run(() =>
            {
                // Its constructor plays the looped "stand": frames 1 to 2, from 40 ms to 80 ms.
                WoodenObstacle wooden = new WoodenObstacle();
                AnimationPlayer player = (AnimationPlayer)typeof(DrawableObject).GetField("animationPlayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wooden);
                TimeSpan started = player.CurrentTime;
                typeof(DrawableObject).GetField("animationSpeed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wooden, 2f);
                wooden.update(0.0105f);
                return new[] { started, player.CurrentTime };
            });

            // Started on its first frame, not blended in from the pose at 0 ms.
            Assert.Equal(40, times[0].TotalMilliseconds, 2);
            // 10.5 ms at speed 2 is 21 ms further.
            Assert.Equal(61, times[1].TotalMilliseconds, 2);
        }
    }
}
