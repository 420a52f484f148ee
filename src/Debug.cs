/*
 * Declares process-wide static switches, a per-update counter and a text field that any code may
 * set or read while debugging; this class does nothing with them itself.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    class Debug
    {
        /// <summary>
        /// Flags and values for inspection while debugging.
        /// </summary>
        public static bool drawSafeArea = false;
        public static int perUpdateCounter = 0;
        public static bool Breakpoint = false;
        public static bool disableLevelBody = false;
        public static string screenDrawString = "";
    }
}
