/*
 * Renders each generated pattern onto a fresh 256 by 64 bitmap and checks pixels at known columns
 * and rows. It also checks how force structures compare, enumerate and parse numeric text. Draw
 * hands a pattern routine a Graphics over a new bitmap and returns that bitmap. Levels counts the
 * distinct colours in one row, which the level tests compare with the requested step count.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GALTETIX.STRUCTS;
using Xunit;
using GENERATED = GALTETIX.GRAPHICS.GENERATED;

namespace GALTETIX.Tests
{
    public class DisplayModelTests
    {
        static Bitmap Draw(System.Action<Graphics> draw)
        {
            var bmp = new Bitmap(256, 64);
            // The using block disposes only the Graphics, so drawing has finished before the
            // bitmap is read; the bitmap itself goes back to the caller.
            using (var g = Graphics.FromImage(bmp)) draw(g);
            return bmp;
        }

        static int Levels(Bitmap bmp, int y)
        {
            return Enumerable.Range(0, bmp.Width).Select(x => bmp.GetPixel(x, y).ToArgb()).Distinct().Count();
        }

        [Fact]
        public void FlatSplitAndGradientPatternsCoverTheImage()
        {
            var flat = Draw(g => GENERATED.drawFlatColor(g, GENERATED.B_RED));
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), flat.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), flat.GetPixel(255, 63).ToArgb());

            var split = Draw(g => GENERATED.drawSplitColor(g, GENERATED.B_BLACK, GENERATED.B_WHITE));
            // Columns 127 and 128 straddle the middle of the 256-pixel width, so the split must
            // fall exactly at half.
            Assert.Equal(Color.Black.ToArgb(), split.GetPixel(127, 10).ToArgb());
            Assert.Equal(Color.White.ToArgb(), split.GetPixel(128, 10).ToArgb());

            var gradient = Draw(g => GENERATED.drawGradientColor(g, GENERATED.B_WHITE, GENERATED.B_BLACK));
            Assert.True(gradient.GetPixel(0, 10).R > 240);
            Assert.True(gradient.GetPixel(255, 10).R < 15);
            // A quarter of the way across must be brighter than three quarters, so the ramp runs
            // from the first colour down to the second.
            Assert.True(gradient.GetPixel(64, 10).R > gradient.GetPixel(192, 10).R);
        }

        [Fact]
        public void LevelPatternsHaveTheirNumberOfSteps()
        {
            foreach (int n in new[] { 16, 32, 256 })
            {
                var gray = Draw(g => GENERATED.drawLevelGrayscale(g, n));
                // With 256 columns, 16 levels leave 16 pixels per step, 32 leave 8 and 256 leave
                // one, so every level shows in row 10, the first black and the last white.
                Assert.Equal(n, Levels(gray, 10));
                Assert.Equal(Color.Black.ToArgb(), gray.GetPixel(0, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), gray.GetPixel(255, 10).ToArgb());
            }

            var bars = Draw(g => GENERATED.drawScaleBars(g, 16));
            // Rows 8, 24, 40 and 56 lie in the middle of four 16-pixel bands; the rightmost column
            // of each band holds full red, green, blue and white.
            Assert.Equal(16, Levels(bars, 8));
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bars.GetPixel(255, 8).ToArgb());
            Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), bars.GetPixel(255, 24).ToArgb());
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bars.GetPixel(255, 40).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bars.GetPixel(255, 56).ToArgb());
        }

        [Fact]
        public void ColorBarsRunWhiteToBlack()
        {
            var bars = Draw(g => GENERATED.drawColorBars(g));
            var expected = new[] { Color.White, Color.Yellow, Color.Cyan, Color.Lime, Color.Magenta, Color.Red, Color.Blue, Color.Black };
            for (int i = 0; i < 8; i++)
                Assert.Equal(expected[i].ToArgb(), bars.GetPixel(i * 32 + 16, 10).ToArgb());
        }

        [Fact]
        public void ForceStructuresCompareAndEnumerateByKind()
        {
            var windows = new FORCESTRUCTURE_WINDOWS("1920", "1080", "60", "32");
            Assert.True(windows.equalTo(new FORCESTRUCTURE_WINDOWS("1920", "1080", "60", "32")));
            Assert.False(windows.equalTo(new FORCESTRUCTURE_WINDOWS("1920", "1080", "50", "32")));
            var nvidia = new FORCESTRUCTURE_NVIDIA("1920", "1080", "60", "32", "PROGRESSIVE", "CVT");
            // Structures of different kinds never compare equal, in either direction, even when
            // resolution, rate and depth match.
            Assert.False(windows.equalTo(nvidia));
            Assert.False(nvidia.equalTo(windows));
            Assert.False(windows.IsInterlaced);
            Assert.True(new FORCESTRUCTURE_NVIDIA("1920", "1080", "60", "32", "INTERLACED", "CVT").IsInterlaced);

            var row = new List<object>();
            windows.addToEnumList(row);
            // The row starts with the kind's name, then width, height and depth as int and the
            // rate as double; the NVIDIA row adds the scan type text and the timing method parsed
            // into its enum.
            Assert.Equal(new object[] { "WINDOWS", 1920, 1080, 60.0, 32 }, row.ToArray());
            row.Clear();
            nvidia.addToEnumList(row);
            Assert.Equal(new object[] { "NVIDIA", 1920, 1080, 60.0, 32, "PROGRESSIVE", FORCESTRUCTURE_NVIDIA.TimingCalculationMethods.CVT }, row.ToArray());

            // Text that does not parse gives 0 for that field only, and the other fields keep
            // their values.
            var bad = new FORCESTRUCTURE_WINDOWS("1280", "x", "60", "32");
            Assert.Equal(1280, bad.HRES);
            Assert.Equal(0, bad.VRES);
        }
    }
}
