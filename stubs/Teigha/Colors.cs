// A stand-in for Teigha.Colors: the Teigha library cannot be had, so this holds only what the callers use.
using System;

namespace Teigha.Colors
{
    public enum ColorMethod
    {
        ByLayer = 0xC0,
        ByBlock = 0xC1,
        ByColor = 0xC2,
        ByAci = 0xC3
    }

    /// <summary>An entity or layer colour: by layer, by block, an AutoCAD Color Index or a true colour.</summary>
    public class Color
    {
        private static readonly int[] s_Low = { 0x000000, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x808080, 0xC0C0C0 };
        private static readonly int[] s_Greys = { 51, 91, 132, 173, 214, 255 };
        private static readonly int[] s_Shades = { 255, 165, 127, 76, 38 };

        private short m_Index;
        private System.Drawing.Color m_Rgb;

        public ColorMethod ColorMethod { get; private set; }

        /// <summary>The index for ByAci, 256 for ByLayer, 0 for ByBlock and -1 for a true colour.</summary>
        public short ColorIndex
        {
            get
            {
                switch (ColorMethod)
                {
                    case ColorMethod.ByLayer: return 256;
                    case ColorMethod.ByBlock: return 0;
                    case ColorMethod.ByColor: return -1;
                    default: return m_Index;
                }
            }
        }

        public System.Drawing.Color ColorValue
        {
            get { return ColorMethod == ColorMethod.ByColor ? m_Rgb : AciColor(ColorIndex); }
        }

        public static Color FromColorIndex(ColorMethod method, short index)
        {
            return new Color { ColorMethod = method, m_Index = index };
        }

        public static Color FromColor(System.Drawing.Color rgb)
        {
            return new Color { ColorMethod = ColorMethod.ByColor, m_Rgb = System.Drawing.Color.FromArgb(rgb.R, rgb.G, rgb.B) };
        }

        /// <summary>
        /// The AutoCAD Color Index palette: 1-9 the standard colours, 10-249 the 24 hues of 15
        /// degrees in five shades, each odd index half saturated, 250-255 greys; 0 and any other
        /// index give black.
        /// </summary>
        private static System.Drawing.Color AciColor(int index)
        {
            if (index >= 10 && index <= 249)
            {
                double v = s_Shades[(index % 10) / 2];
                double s = (index % 2 == 1) ? 0.5 : 1.0;
                double h = (index - 10) / 10 * 15 / 60.0;
                int sector = (int)h;
                double f = h - sector;
                int V = (int)v, p = (int)(v * (1 - s)), q = (int)(v * (1 - s * f)), t = (int)(v * (1 - s * (1 - f)));
                switch (sector)
                {
                    case 0: return System.Drawing.Color.FromArgb(V, t, p);
                    case 1: return System.Drawing.Color.FromArgb(q, V, p);
                    case 2: return System.Drawing.Color.FromArgb(p, V, t);
                    case 3: return System.Drawing.Color.FromArgb(p, q, V);
                    case 4: return System.Drawing.Color.FromArgb(t, p, V);
                    default: return System.Drawing.Color.FromArgb(V, p, q);
                }
            }
            int rgb = 0;
            if (index > 0 && index < 10)
            {
                rgb = s_Low[index];
            }
            else if (index >= 250 && index <= 255)
            {
                rgb = s_Greys[index - 250] * 0x010101;
            }
            return System.Drawing.Color.FromArgb((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
        }
    }
}
