using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GALTETIX.GRAPHICS
{
    /// <summary>
    /// The generated test patterns. Each draw fills the whole image that g draws on.
    /// </summary>
    public static class GENERATED
    {
        /// <summary>
        /// DETAILS must stay 0 and the values contiguous: frm_displayImage steps and wraps them.
        /// </summary>
        public enum GeneratedModes
        {
            DETAILS = 0,
            GRAYSCALE,
            SPLIT_WHITE_BLACK,
            GRAYSCALE_LEVELS_16,
            GRAYSCALE_LEVELS_32,
            GRAYSCALE_LEVELS_256,
            SCALEBARS_RGBW_16,
            SCALEBARS_RGBW_32,
            SCALEBARS_RGBW_256,
            COLORBARS,
            BLACK_FLAT,
            WHITE_FLAT,
            GRAY_FLAT,
            RED_FLAT,
            GREEN_FLAT,
            BLUE_FLAT,
            MAGENTA_FLAT,
            CYAN_FLAT,
            YELLOW_FLAT,
            RED_GRADIENT,
            GREEN_GRADIENT,
            BLUE_GRADIENT,
            MAGENTA_GRADIENT,
            CYAN_GRADIENT,
            YELLOW_GRADIENT,
        }

        public static readonly SolidBrush B_BLACK = new SolidBrush(Color.Black);
        public static readonly SolidBrush B_WHITE = new SolidBrush(Color.White);
        public static readonly SolidBrush B_GRAY = new SolidBrush(Color.FromArgb(128, 128, 128));
        public static readonly SolidBrush B_RED = new SolidBrush(Color.FromArgb(255, 0, 0));
        public static readonly SolidBrush B_GREEN = new SolidBrush(Color.FromArgb(0, 255, 0));
        public static readonly SolidBrush B_BLUE = new SolidBrush(Color.FromArgb(0, 0, 255));
        public static readonly SolidBrush B_MAGENTA = new SolidBrush(Color.FromArgb(255, 0, 255));
        public static readonly SolidBrush B_CYAN = new SolidBrush(Color.FromArgb(0, 255, 255));
        public static readonly SolidBrush B_YELLOW = new SolidBrush(Color.FromArgb(255, 255, 0));

        private static RectangleF area(Graphics g)
        {
            return g.VisibleClipBounds;
        }

        public static void drawFlatColor(Graphics g, SolidBrush b)
        {
            g.FillRectangle(b, area(g));
        }

        /// <summary>
        /// From the left edge in the first colour to the right edge in the second.
        /// </summary>
        public static void drawGradientColor(Graphics g, SolidBrush from, SolidBrush to)
        {
            RectangleF r = area(g);
            using (LinearGradientBrush lgb = new LinearGradientBrush(new RectangleF(r.X - 1, r.Y, r.Width + 2, r.Height), from.Color, to.Color, LinearGradientMode.Horizontal))
                g.FillRectangle(lgb, r);
        }

        /// <summary>
        /// Left half in the first colour, right half in the second.
        /// </summary>
        public static void drawSplitColor(Graphics g, SolidBrush left, SolidBrush right)
        {
            RectangleF r = area(g);
            g.FillRectangle(left, r.X, r.Y, r.Width / 2, r.Height);
            g.FillRectangle(right, r.X + r.Width / 2, r.Y, r.Width - r.Width / 2, r.Height);
        }

        /// <summary>
        /// Equal colour steps from 0 to 255 across n vertical bars, from left to right.
        /// </summary>
        private static void drawSteps(Graphics g, RectangleF r, int n, Color full)
        {
            for (int i = 0; i < n; i++)
            {
                int level = n == 1 ? 255 : i * 255 / (n - 1);
                Color c = Color.FromArgb(full.R * level / 255, full.G * level / 255, full.B * level / 255);
                float x0 = r.X + r.Width * i / n;
                float x1 = r.X + r.Width * (i + 1) / n;
                using (SolidBrush b = new SolidBrush(c))
                    g.FillRectangle(b, (float)Math.Floor(x0), r.Y, (float)(Math.Floor(x1) - Math.Floor(x0)), r.Height);
            }
        }

        /// <summary>
        /// n equal bars from black on the left to white on the right.
        /// </summary>
        public static void drawLevelGrayscale(Graphics g, int n)
        {
            drawSteps(g, area(g), n, Color.White);
        }

        /// <summary>
        /// Red, green, blue and white bands from top to bottom, each in n steps from black to full.
        /// </summary>
        public static void drawScaleBars(Graphics g, int n)
        {
            RectangleF r = area(g);
            Color[] bands = { Color.FromArgb(255, 0, 0), Color.FromArgb(0, 255, 0), Color.FromArgb(0, 0, 255), Color.White };
            for (int i = 0; i < bands.Length; i++)
            {
                float y0 = (float)Math.Floor(r.Y + r.Height * i / bands.Length);
                float y1 = (float)Math.Floor(r.Y + r.Height * (i + 1) / bands.Length);
                drawSteps(g, new RectangleF(r.X, y0, r.Width, y1 - y0), n, bands[i]);
            }
        }

        /// <summary>
        /// Eight vertical bars: white, yellow, cyan, green, magenta, red, blue, black.
        /// </summary>
        public static void drawColorBars(Graphics g)
        {
            RectangleF r = area(g);
            SolidBrush[] bars = { B_WHITE, B_YELLOW, B_CYAN, B_GREEN, B_MAGENTA, B_RED, B_BLUE, B_BLACK };
            for (int i = 0; i < bars.Length; i++)
            {
                float x0 = (float)Math.Floor(r.X + r.Width * i / bars.Length);
                float x1 = (float)Math.Floor(r.X + r.Width * (i + 1) / bars.Length);
                g.FillRectangle(bars[i], x0, r.Y, x1 - x0, r.Height);
            }
        }

        private static void drawCentredText(Graphics g, string text, Brush background, Brush foreground)
        {
            RectangleF r = area(g);
            g.FillRectangle(background, r);
            using (Font f = new Font(FontFamily.GenericSansSerif, Math.Max(8f, r.Height / 24f)))
            using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                g.DrawString(text, f, foreground, r, sf);
        }

        /// <summary>
        /// The display's name and its timing, e.g. "1920x1080p @ 60Hz, 32bpp".
        /// </summary>
        public static void drawDetails(Graphics g, string name, string hres, string vres, string refr, string bpp, bool interlaced)
        {
            drawCentredText(g, name + "\n" + hres + "x" + vres + (interlaced ? "i" : "p") + " @ " + refr + "Hz, " + bpp + "bpp", B_BLACK, B_WHITE);
        }

        /// <summary>
        /// Shown when the requested timing could not be set.
        /// </summary>
        public static void drawSafeMode(Graphics g, bool tooSmall)
        {
            drawCentredText(g, "SAFE MODE\nThe requested timing could not be shown." + (tooSmall ? "\nThe resolution is too small." : ""), B_BLUE, B_WHITE);
        }

        /// <summary>
        /// A plain crosshatch for any name that is not a generated pattern.
        /// </summary>
        public static void drawDefaultPattern(Graphics g)
        {
            using (HatchBrush hb = new HatchBrush(HatchStyle.LargeGrid, Color.Gray, Color.Black))
                g.FillRectangle(hb, area(g));
        }
    }
}
