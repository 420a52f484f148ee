// Stand-in for XNA Framework 3.1's Keys, KeyboardState and Keyboard, not the originals.
// Keys values are the Windows virtual-key codes, which are also WinForms' key codes.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, Escape = 27, Space = 32,
        Left = 37, Up = 38, Right = 39, Down = 40,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Scroll = 145
    }

    public struct KeyboardState
    {
        /// <summary>The keys down; null (the default state) = none.</summary>
        readonly Keys[] keys;

        public KeyboardState(params Keys[] keys)
        {
            this.keys = (Keys[])keys.Clone();
        }

        public bool IsKeyDown(Keys key) { return keys != null && Array.IndexOf(keys, key) >= 0; }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    /// <summary>The keys held in the game's window, from its key down and up events.</summary>
    public static class Keyboard
    {
        static readonly HashSet<Keys> down = new HashSet<Keys>();

        public static KeyboardState GetState()
        {
            lock (down)
            {
                Keys[] keys = new Keys[down.Count];
                down.CopyTo(keys);
                return new KeyboardState(keys);
            }
        }

        internal static void Set(Keys key, bool isDown)
        {
            lock (down)
            {
                if (isDown)
                    down.Add(key);
                else
                    down.Remove(key);
            }
        }

        internal static void ReleaseAll()
        {
            lock (down)
                down.Clear();
        }
    }
}
