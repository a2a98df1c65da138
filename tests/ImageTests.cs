/*
 * Pins the pixel output of BitmapTools and CustomIcons: frames for each IconStyleEnum, the
 * null-image placeholder, badge placement, canvas growth, shapes, resizing, text effects and
 * markers. Sources are solid bitmaps from Solid, so any pixel that is not the fill colour came
 * from the code under test. Pixels are compared through ToArgb because Color equality also
 * compares names.
 */
using System.Drawing;
using System.Linq;
using RaldaNo;
using Xunit;

namespace RaldaNo.Tests
{
    public class ImageTests
    {
        /// <summary>
        /// Internal so MappingTests can build PNG bytes from it as well.
        /// </summary>
        internal static Bitmap Solid(int w, int h, Color c)
        {
            return BitmapTools.CreateRectangle(w, h, c);
        }

        static void AssertPixel(Color expected, Bitmap bm, int x, int y)
        {
            Assert.Equal(expected.ToArgb(), bm.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void SelectedAndHighlightedFramesInEveryStyle()
        {
            var image = Solid(16, 16, Color.Lime);
            // The default style adds 3 pixels a side, so 16 + 6 = 22. It puts white at 1, red at 2
            // and the image from 3, with black on the far corner.
            var select = BitmapTools.CreateSelectedBitmap(image);
            Assert.Equal(new Size(22, 22), select.Size);
            AssertPixel(Color.Black, select, 21, 21);
            AssertPixel(Color.White, select, 1, 1);
            AssertPixel(Color.Red, select, 2, 2);
            AssertPixel(Color.Lime, select, 3, 3);

            // PictureSelected adds 5 a side, so 16 + 10 = 26. It puts black at 0, red at 1, white
            // at 2, black at 4 and the image from 5.
            var selected = BitmapTools.CreateSelectedBitmap(image, IconStyleEnum.PictureSelected);
            Assert.Equal(new Size(26, 26), selected.Size);
            AssertPixel(Color.Black, selected, 0, 0);
            AssertPixel(Color.Red, selected, 1, 1);
            AssertPixel(Color.White, selected, 2, 2);
            AssertPixel(Color.Black, selected, 4, 4);
            AssertPixel(Color.Lime, selected, 5, 5);

            // PictureSelectedDarken adds 4 a side; its corner pixel has green below 255, while the
            // centre keeps the image.
            var darken = BitmapTools.CreateSelectedBitmap(image, IconStyleEnum.PictureSelectedDarken);
            Assert.Equal(new Size(24, 24), darken.Size);
            Assert.True(darken.GetPixel(0, 0).G < 255);
            AssertPixel(Color.Lime, darken, 12, 12);

            // PictureSelectedTransparent keeps the image at the origin and adds 3 on the right and
            // bottom for a black shadow with alpha of about 100 to 104.
            var transparent = BitmapTools.CreateSelectedBitmap(image, IconStyleEnum.PictureSelectedTransparent);
            Assert.Equal(new Size(19, 19), transparent.Size);
            AssertPixel(Color.Lime, transparent, 0, 0);
            var shadow = transparent.GetPixel(18, 18);
            Assert.InRange(shadow.A, 100, 104);
            Assert.Equal(0, shadow.R + shadow.G + shadow.B);

            // Highlighting layers blues: dark, light, then plain at 0, 1 and 2 for
            // PictureSelected, and plain blue at 1 for the default style.
            var highlighted = BitmapTools.CreateHighlightedBitmap(image, IconStyleEnum.PictureSelected);
            AssertPixel(Color.DarkBlue, highlighted, 0, 0);
            AssertPixel(Color.LightBlue, highlighted, 1, 1);
            AssertPixel(Color.Blue, highlighted, 2, 2);
            AssertPixel(Color.Blue, BitmapTools.CreateHighlightedBitmap(image), 1, 1);
        }

        [Fact]
        public void NullImageGetsThePlaceholderAndAnUnknownStyleNothing()
        {
            // A null image yields a 16x16 picture with brown and yellow pixels, not a 22x22 frame.
            var framed = BitmapTools.CreateSelectedBitmap(null);
            Assert.Equal(new Size(16, 16), framed.Size);
            AssertPixel(Color.Brown, framed, 3, 3);
            AssertPixel(Color.Yellow, framed, 8, 8);
            // An undefined style value makes both methods return null rather than throw.
            Assert.Null(BitmapTools.CreateSelectedBitmap(framed, (IconStyleEnum)99));
            Assert.Null(BitmapTools.CreateHighlightedBitmap(framed, (IconStyleEnum)99));
        }

        [Fact]
        public void WarningBadgeIsPlacedByAnchor()
        {
            var image = Solid(32, 32, Color.Lime);
            // The default badge goes top-right with a 2-pixel margin. Its 12-pixel width puts its
            // left edge at 32 - 12 - 2 = 18, so it spans x 18 to 29 and y 2 to 13. Its colour is
            // read back from the image rather than fixed.
            var star = BitmapTools.CreateWarningBitmap(image);
            Assert.Equal(new Size(32, 32), star.Size);
            var badge = star.GetPixel(18, 2);
            Assert.NotEqual(Color.Lime.ToArgb(), badge.ToArgb());
            AssertPixel(badge, star, 29, 13);
            AssertPixel(Color.Lime, star, 17, 2);
            AssertPixel(Color.Lime, star, 30, 14);

            var blue = Solid(4, 4, Color.Blue);
            // Bottom | Left puts a 4x4 badge at x 2 and y 32 - 4 - 2 = 26.
            var bottomLeft = BitmapTools.CreateWarningBitmap(image, blue, AnchorStyleEnum.Bottom | AnchorStyleEnum.Left);
            AssertPixel(Color.Blue, bottomLeft, 2, 26);
            AssertPixel(Color.Lime, bottomLeft, 2, 25);
            // Both horizontal flags with no vertical one centre the badge on each axis: (32 - 4) /
            // 2 = 14.
            var centred = BitmapTools.CreateWarningBitmap(image, blue, AnchorStyleEnum.Left | AnchorStyleEnum.Right);
            AssertPixel(Color.Blue, centred, 14, 14);
            AssertPixel(Color.Lime, centred, 13, 14);

            // The badge is placed on the 22-pixel framed image, so its left edge is 22 - 12 - 2 =
            // 8.
            var selected = BitmapTools.CreateWarningSelectedBitmap(Solid(16, 16, Color.Lime));
            Assert.Equal(new Size(22, 22), selected.Size);
            AssertPixel(badge, selected, 8, 2);
            AssertPixel(Color.Black, selected, 0, 0);
        }

        [Fact]
        public void MixedBitmapGrowsForNegativeOffsets()
        {
            // An offset of -4 moves the base right by 4 and widens the canvas to 16 + 4 = 20. The
            // overlay at y 12 reaches 12 + 8 = 20, so the height grows too. Uncovered space stays
            // transparent, and the pen outlines the overlay with its right edge reaching x 8.
            var mixed = BitmapTools.CreateMixedBitmap(Solid(16, 16, Color.Red), Solid(8, 8, Color.Blue), -4, 12, new Pen(Color.Lime, 1));
            Assert.Equal(new Size(20, 20), mixed.Size);
            Assert.Equal(0, mixed.GetPixel(0, 0).A);
            AssertPixel(Color.Red, mixed, 4, 0);
            AssertPixel(Color.Blue, mixed, 3, 15);
            AssertPixel(Color.Lime, mixed, 0, 12);
            AssertPixel(Color.Lime, mixed, 8, 19);
        }

        [Fact]
        public void ShapesAndResize()
        {
            // With a pen the outline covers edge pixels 0 and 9; without one the ellipse leaves
            // its corner transparent.
            var rectangle = BitmapTools.CreateRectangle(10, 10, Color.Lime, Pens.Black);
            AssertPixel(Color.Black, rectangle, 0, 0);
            AssertPixel(Color.Lime, rectangle, 5, 5);
            AssertPixel(Color.Black, rectangle, 9, 5);
            AssertPixel(Color.Black, BitmapTools.CreateEllipse(10, 10, Color.Lime, Pens.Black), 9, 5);
            var ellipse = BitmapTools.CreateEllipse(10, 10, Color.Lime);
            AssertPixel(Color.Lime, ellipse, 5, 5);
            Assert.Equal(0, ellipse.GetPixel(0, 0).A);

            // Resizing to 20 gives 20x20 and disposes the source, so reading its Width throws. An
            // image already at the target size comes back as the same object.
            var resized = BitmapTools.ResizeImage(rectangle, 20);
            Assert.Equal(new Size(20, 20), resized.Size);
            AssertPixel(Color.Lime, resized, 10, 10);
            Assert.Throws<System.ArgumentException>(() => rectangle.Width);
            Assert.Same(resized, BitmapTools.ResizeImage(resized, 20));
        }

        [Fact]
        public void TextIsCentredWithShadowOrHalo()
        {
            using (var font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold))
            {
                var shadowed = Solid(40, 20, Color.Blue);
                // DrawText must add black pixels while the corner stays blue, because the text is
                // centred; DrawHaloText below must add red and white pixels in the same way.
                BitmapTools.DrawText(shadowed, "X", font);
                var colours = Colours(shadowed);
                Assert.Contains(Color.Black.ToArgb(), colours);
                Assert.Equal(Color.Blue.ToArgb(), shadowed.GetPixel(1, 1).ToArgb());

                var halo = Solid(40, 20, Color.Blue);
                BitmapTools.DrawHaloText(halo, "X", font, 3, Color.Red);
                colours = Colours(halo);
                Assert.Contains(Color.Red.ToArgb(), colours);
                Assert.Contains(Color.White.ToArgb(), colours);
                Assert.Equal(Color.Blue.ToArgb(), halo.GetPixel(1, 1).ToArgb());
            }
        }

        static int[] Colours(Bitmap bm)
        {
            return (from x in Enumerable.Range(0, bm.Width) from y in Enumerable.Range(0, bm.Height) select bm.GetPixel(x, y).ToArgb()).Distinct().ToArray();
        }

        [Fact]
        public void EveryMarkerShapeFilledOrOutlinedWithLabel()
        {
            foreach (IconShapeEnum shape in System.Enum.GetValues(typeof(IconShapeEnum)))
            {
                // Each shape is drawn at size 20 and checked at its centre. That pixel is the fill
                // colour when filled and fully transparent when outlined, and an outline must
                // still leave some visible pixel.
                var filled = CustomIcons.DrawShape(shape, 20, Color.Lime, true);
                Assert.Equal(Color.Lime.ToArgb(), filled.GetPixel(10, 10).ToArgb());
                var outlined = CustomIcons.DrawShape(shape, 20, Color.Lime, false);
                Assert.Equal(0, outlined.GetPixel(10, 10).A);
                Assert.Contains(Colours(outlined), c => Color.FromArgb(c).A > 0);
            }
            using (var font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold))
            {
                var labelled = CustomIcons.DrawShape(IconShapeEnum.Square, 20, Color.Lime, true, "W", font, Color.Red);
                Assert.Contains(Color.Red.ToArgb(), Colours(labelled));
                // Without a font the label is skipped, so no red appears.
                Assert.DoesNotContain(Color.Red.ToArgb(), Colours(CustomIcons.DrawShape(IconShapeEnum.Square, 20, Color.Lime, true, "W", null, Color.Red)));
            }

            // The zone shape is a ring: filled at (10, 3) but clear at the centre and in the
            // corner.
            var zone = CustomIcons.DrawZoneShape(IconShapeEnum.Circle, 20, 12, Color.Lime);
            AssertPixel(Color.Lime, zone, 10, 3);
            Assert.Equal(0, zone.GetPixel(10, 10).A);
            Assert.Equal(0, zone.GetPixel(0, 0).A);
        }

        [Fact]
        public void SelectedIconOnPadAndAlphaReplaced()
        {
            // The 8x8 image gets 5 pixels a side, so 8 + 10 = 18. Red is on the far corner and
            // white at 1. The Lime pad runs from 2 around the image, which spans 5 to 12, and
            // appears again at 13.
            var icon = CustomIcons.CreateSelectedIcon(Solid(8, 8, Color.Blue), Color.Lime);
            Assert.Equal(new Size(18, 18), icon.Size);
            AssertPixel(Color.Red, icon, 17, 17);
            AssertPixel(Color.White, icon, 1, 1);
            AssertPixel(Color.Lime, icon, 2, 2);
            AssertPixel(Color.Blue, icon, 5, 5);
            AssertPixel(Color.Lime, icon, 13, 13);

            // TransparenColor keeps the RGB values and only swaps in the given alpha.
            Assert.Equal(Color.FromArgb(100, 255, 0, 0), CustomIcons.TransparenColor(100, Color.Red));
        }
    }
}
