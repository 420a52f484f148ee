// Stand-in for XNA Framework 3.1's GraphicsAdapter, DisplayMode and DisplayModeCollection, not the originals.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>The one adapter: the screen the game's window is on.</summary>
    public sealed class GraphicsAdapter
    {
        static readonly GraphicsAdapter defaultAdapter = new GraphicsAdapter();
        static readonly ReadOnlyCollection<GraphicsAdapter> adapters = new ReadOnlyCollection<GraphicsAdapter>(new[] { defaultAdapter });
        /// <summary>Common sizes the game may switch among, as many as fit the screen.</summary>
        static readonly Size[] commonSizes =
        {
            new Size(640, 480), new Size(800, 600), new Size(1024, 768), new Size(1280, 720), new Size(1280, 800),
            new Size(1280, 1024), new Size(1366, 768), new Size(1440, 900), new Size(1600, 900), new Size(1680, 1050),
            new Size(1920, 1080), new Size(1920, 1200), new Size(2560, 1440)
        };
        /// <summary>
        /// Every mode reports 60 Hz, whatever the display's real rate, which XNA reports.
        /// </summary>
        const int refreshRate = 60;

        GraphicsAdapter() { }

        public static GraphicsAdapter DefaultAdapter { get { return defaultAdapter; } }
        public static ReadOnlyCollection<GraphicsAdapter> Adapters { get { return adapters; } }

        /// <summary>The screen's size, 32-bit colour, 60 Hz.</summary>
        public DisplayMode CurrentDisplayMode
        {
            get
            {
                Size screen = Screen.PrimaryScreen.Bounds.Size;
                return new DisplayMode(screen.Width, screen.Height, refreshRate, SurfaceFormat.Bgr32);
            }
        }

        /// <summary>The common sizes up to the screen's, and the screen's own, smallest first.</summary>
        public DisplayModeCollection SupportedDisplayModes
        {
            get
            {
                Size screen = Screen.PrimaryScreen.Bounds.Size;
                // Modes come from fixed sizes fitting the primary screen, plus the screen's own,
                // not from the adapter's enumerated modes as in XNA.
                IEnumerable<Size> sizes = commonSizes.Where(s => s.Width <= screen.Width && s.Height <= screen.Height)
                    .Union(new[] { screen }).OrderBy(s => s.Width).ThenBy(s => s.Height);
                return new DisplayModeCollection(sizes.Select(s => new DisplayMode(s.Width, s.Height, refreshRate, SurfaceFormat.Bgr32)).ToList());
            }
        }
    }

    public struct DisplayMode
    {
        internal DisplayMode(int width, int height, int refreshRate, SurfaceFormat format) : this()
        {
            Width = width;
            Height = height;
            RefreshRate = refreshRate;
            Format = format;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int RefreshRate { get; private set; }
        public SurfaceFormat Format { get; private set; }
    }

    public class DisplayModeCollection
    {
        readonly List<DisplayMode> modes;

        internal DisplayModeCollection(List<DisplayMode> modes) { this.modes = modes; }

        public IEnumerable<DisplayMode> this[SurfaceFormat format] { get { return modes.Where(m => m.Format == format); } }
    }
}
