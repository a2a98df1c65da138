/*
 * Checks KnownColors' nearest-name lookup, and checks that the two colour text parsers accept the
 * same formats: names in any case, six hex digits, and R.G.B or A.R.G.B decimals.
 */
using System.Drawing;
using RaldaNo;
using Xunit;

namespace RaldaNo.Tests
{
    public class ColorTests
    {
        [Fact]
        public void NearestNamedColour()
        {
            Assert.Equal("Red", KnownColors.GetColorName(Color.FromArgb(255, 250, 0, 0)));
            Assert.Equal("Navy", KnownColors.GetColorName(Color.Navy, "Gray"));
            // Zero alpha decides before the RGB values, so near-white with A = 0 is named
            // Transparent.
            Assert.Equal("Transparent", KnownColors.GetColorName(Color.FromArgb(0, 250, 250, 250)));
        }

        [Fact]
        public void ColourTextParsing()
        {
            foreach (var parse in new System.Func<object, Color>[] { KnownColors.FromDbToColorConverter, DynamicTools.FromDbToColorConverter })
            {
                Assert.Equal(Color.FromArgb(0, 255, 255, 255), parse("Transparent"));
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), parse("ff0000").ToArgb());
                Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), parse("1.2.3").ToArgb());
                Assert.Equal(Color.FromArgb(10, 1, 2, 3).ToArgb(), parse("10.1.2.3").ToArgb());
                Assert.Equal(Color.Navy, parse("navy"));
                Assert.Equal(Color.LemonChiffon, parse("LemonChiffon"));
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), parse("FF0000").ToArgb());
                // Null, blank text, a non-string, two parts, a component over 255 and an unknown
                // name each give Color.Empty instead of throwing.
                foreach (var bad in new object[] { null, " ", 5, "1.2", "300.0.0", "nocolour" })
                {
                    Assert.Equal(Color.Empty, parse(bad));
                }
            }
            // Here the parsers part: for "255.0.0" DynamicTools returns the named Color.Red, while
            // KnownColors returns an unnamed colour.
            Assert.Equal(Color.Red, DynamicTools.FromDbToColorConverter("255.0.0"));
            Assert.False(KnownColors.FromDbToColorConverter("255.0.0").IsNamedColor);
        }
    }
}
