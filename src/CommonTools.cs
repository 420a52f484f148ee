using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Compression;
using System.IO.IsolatedStorage;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    /// <summary>
    /// Helper static functions and consatnt install wide
    /// </summary>
    public static class CommonTools
    {
        ///  Adjustable float, relative to its initial value
        public static float AdjustmentFloat
        {
            set
            {
                // Stored as a ratio to the initial value, so changing the initial value later
                // rescales the adjusted value proportionally.
                adjustmentFloatScale = value / adjustmentFloatInitValue;
            }
            get
            {
                return adjustmentFloatScale * adjustmentFloatInitValue;
            }
        }
        ///  Initial value of adjustable float, set in inicialization
        public static float AdjustmentFloatInitValue
        {
            set
            {
                adjustmentFloatInitValue = value;
            }
            get
            {
                return adjustmentFloatInitValue;
            }
        }

        private static float adjustmentFloatScale = 1;
        private static float adjustmentFloatInitValue = 1;

        public const float PI = (float)Math.PI;

        /// <summary>
        /// Signed angle of the vector in (-PI, PI], found with acos of the normalized X and taking
        /// its sign from Y. For example, (0, -1) gives -PI/2.
        /// </summary>
        public static float angleFrom(Vector2 vector)
        {
            vector = vector.normalizedSafeCopy();
            return (vector.Y < 0 ? -1.0f : 1.0f) * (float)Math.Acos(vector.X);
        }

        /// <summary>
        /// Angle distance between two angles
        /// </summary>
        /// <param name="alpha">First angle in radians</param>
        /// <param name="beta">Second angle in radians</param>
        /// <returns>Angle distance (deviation)</returns>
        public static float angleDistance(float alpha, float beta)
        {
            // Inputs are assumed to be less than 2*PI apart; the result is the shorter arc, from 0
            // to PI. For example, 0.1 and 6.2 give about 0.18.
            float simpleDistance = Math.Abs(alpha - beta);

            if (simpleDistance > PI)
                simpleDistance = 2 * PI - simpleDistance;

            return simpleDistance;
        }

        /// <summary>
        /// Wraps angle so it is in [0..2*PI] range
        /// </summary>
        /// <param name="angle">Angle to normalize</param>
        public static void normalizeAngle(ref float angle)
        {
            // Removes only one turn, so inputs must lie within (-2*PI, 4*PI) to end in [0, 2*PI).
            if (angle < 0)
                angle += 2 * PI;
            if (angle >= 2 * PI)
                angle -= 2 * PI;
        }

        /// <summary>
        /// Returns angle closer to 'to' by distance
        /// </summary>
        /// <param name="from">Source angle</param>
        /// <param name="to">Destination angle</param>
        /// <param name="distance">Closeness modifier</param>
        public static float blendToAngle(float from, float to, float distance)
        {
            normalizeAngle(ref from);
            normalizeAngle(ref to);

            // Turns by at most distance along the shorter way around the circle, clamping at to.
            // Steps that cross 0 or 2*PI are wrapped back into range.
            if (from > to)
            {
                if (from - to < PI)
                    return Math.Max(from - distance, to);
                else
                    if (from + distance >= 2 * PI)
                        return Math.Min(from + distance - 2 * PI, to);
                    else
                        return from + distance;
            }
            else // from <= to
            {
                if (to - from < PI)
                    return Math.Min(from + distance, to);
                else
                    if (from - distance < 0)
                        return Math.Max(from - distance + 2 * PI, to);
                    else
                        return from - distance;
            }
        }

        /// <summary>
        /// Converts H (hue), S (saturation) and V (value) color value to R,G,B
        /// </summary>
        /// <param name="h">Hue in range [0..360]</param>
        /// <param name="s">Saturation in range [0..1]</param>
        /// <param name="v">Value (pseudo-brightness) in range [0..1]</param>
        /// <returns>RGB color in [0..1] range</returns>
        public static Vector3 HSVtoRGB(float h, float s, float v)
        {
            Vector3 rgb = Vector3.Zero;

            if (s == 0)
            {
                rgb = new Vector3(v);
                return rgb;
            }

            // Splits the hue into six 60-degree sectors, where i is the sector and f is the
            // position inside it. A hue of exactly 360 is taken as 0.
            h = h % 360 / 60;

            int i = (int)Math.Floor(h);
            float f = h - i;
            float p = v * (1 - s);
            float q = v * (1 - s * f);
            float t = v * (1 - s * (1 - f));

            switch (i)
            {
                case 0:
                    rgb.X = v;
                    rgb.Y = t;
                    rgb.Z = p;
                    break;
                case 1:
                    rgb.X = q;
                    rgb.Y = v;
                    rgb.Z = p;
                    break;
                case 2:
                    rgb.X = p;
                    rgb.Y = v;
                    rgb.Z = t;
                    break;
                case 3:
                    rgb.X = p;
                    rgb.Y = q;
                    rgb.Z = v;
                    break;
                case 4:
                    rgb.X = t;
                    rgb.Y = p;
                    rgb.Z = v;
                    break;
                default:
                    rgb.X = v;
                    rgb.Y = p;
                    rgb.Z = q;
                    break;
            }

            return rgb;
        }

        /// <summary>
        /// Breaks one lone string into collection of strings that are not longer than set value.
        /// </summary>
        /// <param name="horizontalSpace">Maximum length (in pixels) allowed for one line</param>
        /// <param name="textArg">Text needed to be break</param>
        /// <returns>Returns sorted list of strings</returns>
        public static List<String> breakTextIntoLines(float horizontalSpace, String textArg, float fontSize)
        {
            // Greedy word wrap. Words are dropped from the end of the line until it fits; a single
            // word too long to fit is emitted on its own line.
            String text = (String)textArg.Clone();
            List<String> outputLines = new List<String>();
            while (text != "")
            {
                String output = (String)text.Clone();

                int lastSpacePos;
                while (GameUI.MainFont.MeasureString(output).X * fontSize > horizontalSpace)
                {
                    lastSpacePos = output.LastIndexOf(' ');
                    if (lastSpacePos == -1)
                        break;

                    output = output.Substring(0, lastSpacePos);
                }

                // Only an empty remaining output leads here, so the text is taken up to and
                // including the next space.
                if (output.Length == 0)
                {
                    int endOfWord = 0;
                    if (text.IndexOf(' ') != -1)
                        endOfWord = text.IndexOf(' ') + 1;
                    else
                        endOfWord = text.Length;
                    output = text.Substring(0, endOfWord);
                }

                text = text.Substring(output.Length);

                if (output[0] == ' ')
                    output = output.Substring(1, output.Length - 1);

                // An embedded newline cuts the line short, and the rest is pushed back to the
                // front of the remaining text.
                int substrLength = output.IndexOf('\n');
                if (substrLength != -1)
                {
                    text = output.Substring(substrLength + 1) + text;
                    output = output.Substring(0, substrLength);
                }

                outputLines.Add(output);
            }

            return outputLines;
        }

        /// <summary>
        /// Result is in [0, divisor) for a positive divisor; for example, -1 with divisor 5 gives
        /// 4, and -5 gives 0.
        /// </summary>
        public static int positiveMod(int value, int divisor)
        {
            if (value >= 0)
                return value % divisor;
            else
                return (value % divisor + divisor) % divisor;
        }

        /// <summary>
        /// Top-left offset that centres inner inside outer.
        /// </summary>
        public static Vector2 positionCenterIn( Vector2 outer, Vector2 inner )
        {
            return ( outer - inner ) / 2.0f;
        }

    }
}
