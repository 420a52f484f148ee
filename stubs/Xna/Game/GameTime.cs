// Stand-in for XNA Framework 3.1's GameTime, not the original.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime() { }

        /// <summary>
        /// Drops both real times, which XNA keeps.
        /// </summary>
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
    }
}
