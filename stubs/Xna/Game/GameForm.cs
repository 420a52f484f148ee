// Part of the stand-in for XNA Framework 3.1 (the game's window), not the original.
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>The game's window: shows the back buffer and feeds Keyboard, Mouse and Game.IsActive (its
    /// keyboard focus: without a window manager, as under Xvfb, Mono raises no Activated, only GotFocus).</summary>
    internal sealed class GameForm : Form
    {
        /// <summary>The last window made; Mouse maps its positions to this window's client area.</summary>
        internal static GameForm Current;
        readonly Game game;

        internal GameForm(Game game)
        {
            this.game = game;
            Current = this;
            Assembly entry = Assembly.GetEntryAssembly();
            Text = entry == null ? "" : entry.GetName().Name;
            MaximizeBox = false;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.UserPaint, true);
        }

        /// <summary>Full screen covers the screen without borders; a window gets this client size.</summary>
        internal void SetSize(Size size, bool fullScreen)
        {
            FormBorderStyle = fullScreen ? FormBorderStyle.None : FormBorderStyle.FixedSingle;
            if (fullScreen)
                Bounds = new System.Drawing.Rectangle(Point.Empty, size);
            else
                ClientSize = size;
        }

        // Every key reaches OnKeyDown (arrows, Tab and Enter are not taken for dialog navigation).
        protected override bool IsInputKey(System.Windows.Forms.Keys keyData) { return true; }
        protected override void OnKeyDown(KeyEventArgs e) { Keyboard.Set((Input.Keys)e.KeyCode, true); }
        protected override void OnKeyUp(KeyEventArgs e) { Keyboard.Set((Input.Keys)e.KeyCode, false); }
        protected override void OnMouseDown(MouseEventArgs e) { Mouse.SetButton(e.Button, true); }
        protected override void OnMouseUp(MouseEventArgs e) { Mouse.SetButton(e.Button, false); }
        protected override void OnMouseWheel(MouseEventArgs e) { Mouse.ScrollWheel += e.Delta; }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            game.SetActive(true);
        }

        /// <summary>Keys and buttons held when the focus goes would never see their release.</summary>
        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            Keyboard.ReleaseAll();
            Mouse.ReleaseAll();
            game.SetActive(false);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (game.GraphicsDevice != null)
                game.GraphicsDevice.Present(e.Graphics);
        }

        /// <summary>Closing the window asks the game to exit; the game closes it when disposed.</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = true;
            game.Exit();
        }
    }
}
