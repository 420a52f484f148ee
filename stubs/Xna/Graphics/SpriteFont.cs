// Stand-in for XNA Framework 3.1's SpriteFont, not the original: text is measured and drawn with the
// installed font of the description's name (or a generic sans-serif one), at its size in points at 96 dpi.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        /// <summary>Measuring surface shared by all fonts; also the lock for measuring and drawing text.</summary>
        internal static readonly System.Drawing.Graphics measuring = System.Drawing.Graphics.FromImage(new Bitmap(1, 1));
        internal static readonly StringFormat Format = makeFormat();
        readonly HashSet<char> characterSet;
        readonly char? defaultCharacter;

        internal SpriteFont(string fontName, float size, float spacing, bool bold, bool italic, List<char> characters, char? defaultCharacter)
        {
            FontFamily family = FontFamily.Families.FirstOrDefault(f => string.Equals(f.Name, fontName, StringComparison.OrdinalIgnoreCase))
                ?? FontFamily.GenericSansSerif;
            FontStyle style = (bold ? FontStyle.Bold : FontStyle.Regular) | (italic ? FontStyle.Italic : FontStyle.Regular);
            Font = new Font(family, size * 96f / 72f, style, GraphicsUnit.Pixel);
            lock (measuring)
                LineSpacing = (int)Math.Ceiling(Font.GetHeight(measuring));
            Characters = new ReadOnlyCollection<char>(characters.ToList());
            characterSet = new HashSet<char>(characters);
            this.defaultCharacter = defaultCharacter;
        }

        internal Font Font { get; private set; }
        public ReadOnlyCollection<char> Characters { get; private set; }
        public int LineSpacing { get; private set; }

        /// <summary>Width of the widest line by LineSpacing times the number of lines ('\n' breaks lines).</summary>
        public Vector2 MeasureString(string text)
        {
            if (text.Length == 0)
                return Vector2.Zero;
            string[] lines = Substitute(text).Split('\n');
            float width = 0;
            lock (measuring)
                foreach (string line in lines)
                    width = Math.Max(width, measuring.MeasureString(line, Font, PointF.Empty, Format).Width);
            return new Vector2(width, lines.Length * LineSpacing);
        }

        /// <summary>Characters the font lacks become its default character, when it has one.</summary>
        internal string Substitute(string text)
        {
            if (defaultCharacter == null)
                return text;
            return new string(text.Select(c => c == '\n' || characterSet.Contains(c) ? c : defaultCharacter.Value).ToArray());
        }

        static StringFormat makeFormat()
        {
            StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            return format;
        }
    }
}
