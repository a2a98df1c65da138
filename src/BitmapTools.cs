/*
 * Builds new icon bitmaps from source images with GDI+: framed selection and highlight variants,
 * corner badges, composites, filled shapes and square resizes, plus helpers that centre text with
 * a drop shadow or a halo. Every builder allocates a fresh Bitmap and draws on it through a
 * Graphics it disposes, so the caller owns the result and must dispose it; ResizeImage may instead
 * hand back its input. A null source image is replaced by the placeholder from
 * CreateDefaultBitmap. CreateWarningSelectedBitmap chains the selection and badge builders.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace RaldaNo
{
    public class BitmapTools
    {
        /// <summary>
        /// Placeholder used for null inputs: a 2-pixel brown frame around a yellow fill, so the
        /// default 10x10 bitmap has a 6x6 yellow centre.
        /// </summary>
        public static Bitmap CreateDefaultBitmap(int width = 10, int height = 10)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics gr = Graphics.FromImage(bitmap))
            {
                Rectangle rt = new Rectangle(0, 0, width, height);
                gr.FillRectangle(Brushes.Brown, rt);
                gr.FillRectangle(Brushes.Yellow, rt.Left + 2, rt.Top + 2, rt.Width - 4, rt.Height - 4);
            }
            return bitmap;
        }
        /// <summary>
        /// Create a Selected Icon
        /// </summary>
        /// <param name="image">Image to build Selected Icon</param>
        /// <param name="style">Selection Rectangle style</param>
        /// <returns>The newly created Icon</returns>
        public static Bitmap CreateSelectedBitmap(Image image, IconStyleEnum style = IconStyleEnum.PictureSelect)
        {
            // m is the margin added around the image on each side, except in the transparent
            // style, where it is the shadow offset.
            int m;
            Bitmap result = null;
            Graphics gr = null;

            if (image == null) image = CreateDefaultBitmap();

            switch (style)
            {
                // Three 1-pixel frames at insets 0, 1 and 2, then the image at inset 3; a 16x16
                // image gives 22x22, and the outer frame's width of w1 - 1 reaches the last pixel
                // column, 21.
                case IconStyleEnum.PictureSelect:
                    m = 3;
                    int w1 = image.Width + m * 2;
                    int h1 = image.Height + m * 2;
                    result = new Bitmap(w1, h1);
                    gr = Graphics.FromImage(result);
                    gr.DrawRectangle(Pens.Black, 0, 0, w1 - 1, h1 - 1);
                    gr.DrawRectangle(Pens.White, 1, 1, w1 - 3, h1 - 3);
                    gr.DrawRectangle(Pens.Red, 2, 2, w1 - 5, h1 - 5);
                    gr.DrawImage(image, m, m, image.Width, image.Height);
                    break;
                // A black background with red and white frames at insets 1 and 2 leaves black at
                // insets 0, 3 and 4 before the image at inset 5; 16x16 becomes 26x26.
                case IconStyleEnum.PictureSelected:
                    m = 5;
                    int w2 = image.Width + m * 2;
                    int h2 = image.Height + m * 2;
                    result = new Bitmap(w2, h2);
                    gr = Graphics.FromImage(result);
                    gr.FillRectangle(Brushes.Black, new Rectangle(0, 0, w2, h2));
                    gr.DrawRectangle(Pens.Red, 1, 1, w2 - 3, h2 - 3);
                    gr.DrawRectangle(Pens.White, 2, 2, w2 - 5, h2 - 5);
                    gr.DrawImage(image, m, m, image.Width, image.Height);

                    break;
                // The image is first stretched over the whole canvas with a gamma of 0.05 to form
                // the border, then drawn unchanged at inset 4 on top of it.
                case IconStyleEnum.PictureSelectedDarken:
                    m = 4;
                    int w3 = image.Width + m * 2;
                    int h3 = image.Height + m * 2;

                    ImageAttributes darknessAttributes = new ImageAttributes();
                    darknessAttributes.SetGamma(0.05F);

                    result = new Bitmap(w3, h3);
                    gr = Graphics.FromImage(result);
                    gr.DrawImage(image, new Rectangle(0, 0, w3, h3), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, darknessAttributes);
                    gr.DrawImage(image, new Rectangle(m, m, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                    darknessAttributes.Dispose();
                    break;
                // Only m is added, not 2m: a shadow copy sits 3 pixels down and right, and the
                // original is drawn at the origin over it.
                case IconStyleEnum.PictureSelectedTransparent:
                    m = 3;
                    int w4 = image.Width + m;
                    int h4 = image.Height + m;

                    ImageAttributes transparentAttributes = new ImageAttributes();

                    // Zeroing the red, green and blue scales turns every pixel black, and the
                    // alpha scale keeps 40 percent of its opacity, giving a translucent
                    // silhouette.
                    ColorMatrix transparentMatrix = new ColorMatrix();
                    transparentMatrix.Matrix00 = 0.0f; // red
                    transparentMatrix.Matrix11 = 0.0f; // green
                    transparentMatrix.Matrix22 = 0.0f; // blue
                    transparentMatrix.Matrix33 = 0.4f; // alpha

                    transparentAttributes.SetColorMatrix(transparentMatrix);

                    result = new Bitmap(w4, h4);
                    gr = Graphics.FromImage(result);
                    gr.DrawImage(image, new Rectangle(m, m, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, transparentAttributes);
                    gr.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                    transparentAttributes.Dispose();

                    break;
            }
            // Any style not handled above leaves gr and result null, so the method returns null.
            if (gr != null) gr.Dispose();

            return result;
        }
        /// <summary>
        /// Create a Highlighted Icon
        /// </summary>
        /// <param name="image">Image to build Highlighted Icon</param>
        /// <param name="style">Selection Rectangle style</param>
        /// <returns>The newly created Icon</returns>
        public static Bitmap CreateHighlightedBitmap(Image image, IconStyleEnum style = IconStyleEnum.PictureSelect)
        {
            int m;
            Bitmap result = null;
            Graphics gr = null;

            if (image == null) image = CreateDefaultBitmap();

            switch (style)
            {
                // The geometry matches CreateSelectedBitmap's styles, with blue tones in place of
                // the colours of the first two styles.
                case IconStyleEnum.PictureSelect:
                    m = 3;
                    int w1 = image.Width + m * 2;
                    int h1 = image.Height + m * 2;
                    result = new Bitmap(w1, h1);
                    gr = Graphics.FromImage(result);
                    gr.DrawRectangle(Pens.Black, 0, 0, w1 - 1, h1 - 1);
                    gr.DrawRectangle(Pens.Blue, 1, 1, w1 - 3, h1 - 3);
                    gr.DrawRectangle(Pens.LightBlue, 2, 2, w1 - 5, h1 - 5);
                    gr.DrawImage(image, m, m, image.Width, image.Height);
                    break;
                case IconStyleEnum.PictureSelected:
                    m = 5;
                    int w2 = image.Width + m * 2;
                    int h2 = image.Height + m * 2;
                    result = new Bitmap(w2, h2);
                    gr = Graphics.FromImage(result);
                    // Unlike the selected variant, the dark blue frame is on the outermost pixel
                    // ring and the blue frame at inset 2.
                    gr.FillRectangle(Brushes.LightBlue, new Rectangle(0, 0, w2, h2));
                    gr.DrawRectangle(Pens.DarkBlue, 0, 0, w2 - 1, h2 - 1);
                    gr.DrawRectangle(Pens.Blue, 2, 2, w2 - 5, h2 - 5);
                    gr.DrawImage(image, m, m, image.Width, image.Height);

                    break;
                case IconStyleEnum.PictureSelectedDarken:
                    m = 4;
                    int w3 = image.Width + m * 2;
                    int h3 = image.Height + m * 2;

                    ImageAttributes darknessAttributes = new ImageAttributes();
                    darknessAttributes.SetGamma(0.05F);

                    result = new Bitmap(w3, h3);
                    gr = Graphics.FromImage(result);
                    gr.DrawImage(image, new Rectangle(0, 0, w3, h3), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, darknessAttributes);
                    gr.DrawImage(image, new Rectangle(m, m, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                    darknessAttributes.Dispose();
                    break;
                case IconStyleEnum.PictureSelectedTransparent:
                    m = 3;
                    int w4 = image.Width + m;
                    int h4 = image.Height + m;

                    ImageAttributes transparentAttributes = new ImageAttributes();

                    ColorMatrix transparentMatrix = new ColorMatrix();
                    transparentMatrix.Matrix00 = 0.0f; // red
                    transparentMatrix.Matrix11 = 0.0f; // green
                    transparentMatrix.Matrix22 = 0.0f; // blue
                    transparentMatrix.Matrix33 = 0.4f; // alpha

                    transparentAttributes.SetColorMatrix(transparentMatrix);

                    result = new Bitmap(w4, h4);
                    gr = Graphics.FromImage(result);
                    gr.DrawImage(image, new Rectangle(m, m, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, transparentAttributes);
                    gr.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                    transparentAttributes.Dispose();

                    break;
            }
            if (gr != null) gr.Dispose();

            return result;
        }

        /// <summary>
        /// Create an image with a warning in the corner
        /// </summary>
        /// <param name="image">Image to build Selected Icon</param>
        /// <returns>The newly created Icon</returns>
        public static Bitmap CreateWarningBitmap(Image image)
        {
            // Delegates with the resource badge placed in the top-right corner.
            return CreateWarningBitmap(image, null, AnchorStyleEnum.Top | AnchorStyleEnum.Right);
        }
        /// <summary>
        /// Create an image with a warning in the corner
        /// </summary>
        /// <param name="image">Image to build Selected Icon</param>
        /// <param name="warningImage">Image of warning symbol</param>
        /// <param name="anchor">Position of warning symbol</param>
        /// <returns>The newly created Icon</returns>
        public static Bitmap CreateWarningBitmap(Image image, Bitmap warningImage, AnchorStyleEnum anchor = AnchorStyleEnum.Top | AnchorStyleEnum.Right)
        {
            if (image == null) image = CreateDefaultBitmap();

            // Without a badge image, the star from the project resources is used, and disposed
            // once drawn.
            bool ownWarningImage = warningImage == null;
            if (warningImage == null) warningImage = Properties.Resources.star;

            int imWidth = image.Width;
            int imHeight = image.Height;

            int wWidth = warningImage.Width;
            int wHeight = warningImage.Height;
            int x;
            int y;

            // Only the horizontal flags matter here; Left and Right together, or neither, fall to
            // the default and centre the badge.
            AnchorStyleEnum anchorMasked = anchor & (AnchorStyleEnum.Left | AnchorStyleEnum.Right);
            switch (anchorMasked)
            {
                case AnchorStyleEnum.Left:
                    x = 2;
                    break;
                case AnchorStyleEnum.Right:
                    // Keeps a 2-pixel gap from the right edge, clamped at 0: a 32-wide image with
                    // a 12-wide badge gives x = 18, while a badge wider than the image starts at
                    // 0.
                    x = Math.Max(imWidth - 2 - wWidth, 0);
                    break;
                default:
                    x = Math.Max((imWidth - wWidth) / 2, 0);
                    break;
            }

            // Vertical placement follows the same rules with Top and Bottom.
            anchorMasked = anchor & (AnchorStyleEnum.Top | AnchorStyleEnum.Bottom);
            switch (anchorMasked)
            {
                case AnchorStyleEnum.Top:
                    y = 2;
                    break;
                case AnchorStyleEnum.Bottom:
                    y = Math.Max(imHeight - 2 - wHeight, 0);
                    break;
                default:
                    y = Math.Max((imHeight - wHeight) / 2, 0);
                    break;
            }

            // The result keeps the source size, so a badge larger than the image is clipped rather
            // than enlarging the canvas.
            Bitmap result = new Bitmap(imWidth, imHeight);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(image, 0, 0, imWidth, imHeight);
                g.DrawImage(warningImage, x, y, wWidth, wHeight);
            }
            if (ownWarningImage) warningImage.Dispose();

            return result;
        }

        /// <summary>
        /// Create a Selected Icon
        /// </summary>
        /// <param name="image">Image to build Selected Icon</param>
        /// <returns>The newly created Icon</returns>
        public static Bitmap CreateWarningSelectedBitmap(Bitmap image)
        {
            // The badge lands on the framed bitmap, so its 2-pixel gap is measured from the
            // frame's outer edge.
            using (var selected = CreateSelectedBitmap(image))
                return CreateWarningBitmap(selected);
        }

        /// <summary>
        /// Create a mixed Icon
        /// </summary>
        /// <param name="firstImage">The starting image</param>
        /// <param name="secondImage">The secondary image to super impose</param>
        /// <param name="x2">The x-location of the secondary image</param>
        /// <param name="y2">The y-location of the secondary image</param>
        /// <param name="pen">The pen used to draw a box around the secondary image</param>
        /// <returns>The newly created Icon</returns>
        public static Bitmap CreateMixedBitmap(Image firstImage, Image secondImage, int x2, int y2, Pen pen = null)
        {
            int w1 = firstImage.Width;
            int h1 = firstImage.Height;
            int w2 = secondImage.Width;
            int h2 = secondImage.Height;

            int w3 = w1;
            int h3 = h1;

            int dx1 = 0;
            int dy1 = 0;

            // A negative offset moves the first image instead and widens the canvas: a 16x16 first
            // image and an 8x8 second image at (-4, 12) give dx1 = 4, x2 = 0, w3 = 20 and h3 =
            // max(16, 12 + 8) = 20.
            if (x2 < 0) // need to shift right
            {
                dx1 = -x2;
                x2 = 0;
                w3 += dx1;
            }

            if (y2 < 0) // need to shift down
            {
                dy1 = -y2;
                y2 = 0;
                h3 += dy1;
            }

            // The canvas grows to cover whichever image reaches further right or down.
            w3 = Math.Max(w3, x2 + w2);
            h3 = Math.Max(h3, y2 + h2);

            Bitmap result = new Bitmap(w3, h3);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(firstImage, dx1, dy1, w1, h1);
                g.DrawImage(secondImage, x2, y2, w2, h2);
                if (pen != null)
                {
                    // The box is the second image's size minus the pen width plus 1, so a 2-pixel
                    // pen around an 8-pixel-wide image draws a 7-wide box.
                    g.DrawRectangle(pen, x2, y2, w2 - pen.Width + 1, h2 - pen.Width + 1);
                }
            }

            return result;
        }

        public static Bitmap CreateRectangle(int w, int h, Color fillColor, Pen borderPen = null)
        {
            Bitmap result = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(result))
            {
                using (SolidBrush brush = new SolidBrush(fillColor))
                {
                    g.FillRectangle(brush, 0, 0, w, h);
                    if (borderPen != null)
                    {
                        // The border box is w minus half of one more than the pen width, so a
                        // 1-pixel pen gives a box of w - 1 and a 3-pixel pen one of w - 2; height
                        // follows the same rule.
                        g.DrawRectangle(borderPen, 0, 0, w - (borderPen.Width + 1) / 2, h - (borderPen.Width + 1) / 2);
                    }
                }
            }

            return result;
        }

        public static Bitmap CreateEllipse(int w, int h, Color fillColor, Pen borderPen = null)
        {
            Bitmap result = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(result))
            {
                using (SolidBrush brush = new SolidBrush(fillColor))
                {
                    g.FillEllipse(brush, 0, 0, w, h);
                    if (borderPen != null)
                    {
                        // Sized the same way as the rectangle border.
                        g.DrawEllipse(borderPen, 0, 0, w - (borderPen.Width + 1) / 2, h - (borderPen.Width + 1) / 2);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// The output is always square at newSize; non-square input is stretched to fit.
        /// </summary>
        public static Bitmap ResizeImage(Bitmap image, int newSize, bool disposeSource = true)
        {
            // An image already at the target size is returned as the same instance and is never
            // disposed, even with disposeSource set.
            if (image.Width == newSize && image.Height == newSize)
            {
                return image;
            }

            Bitmap newImage = new Bitmap(newSize, newSize);
            using (Graphics g = Graphics.FromImage(newImage))
            {
                g.DrawImage(image, 0, 0, newSize, newSize);
            }

            // When disposeSource is true the caller must not use the input afterwards.
            if (disposeSource)
            {
                image.Dispose();
            }
            return newImage;
        }

        public static void DrawText(Bitmap image, string text, Font font)
        {
            using (Graphics gr = Graphics.FromImage(image))
            {

                // The measured size centres the text, which is drawn in black over a white shadow
                // at alpha 130, offset by 1 pixel.
                SizeF size = gr.MeasureString(text, font);
                BitmapTools.RenderDropshadowText(gr, text, font, Color.Black, Color.White, 130, new PointF((image.Width - size.Width) / 2, (image.Height - size.Height) / 2), 1.0f);
            }
        }

        public static void DrawHaloText(Bitmap image, string text, Font font, float haloSize = 2.0f, Color? foreColor = null, Color? backColor = null)
        {
            using (Graphics gr = Graphics.FromImage(image))
            {

                SizeF size = gr.MeasureString(text, font);
                // Converts the font's point size into units at the Graphics' vertical DPI for
                // AddString: at 96 dpi, 9 points gives 96 * 9 / 72 = 12.
                float emSize = gr.DpiY * font.SizeInPoints / 72.0f;
                // Missing colours default to black text with a white halo; the centred position is
                // nudged 1.5 pixels right and half a pixel down.
                BitmapTools.RenderHaloText(gr, text, font.FontFamily, (int)font.Style, emSize, foreColor ?? Color.Black, backColor ?? Color.White, new PointF((image.Width - size.Width + 1.0f) / 2.0f + 1.0f, (image.Height - size.Height + 1.0f) / 2.0f), haloSize);
            }
        }

        public static void RenderDropshadowText(Graphics graphics, string text, Font font, Color foreground, Color shadow, int shadowAlpha, PointF location, float distance = 2.0f)
        {
            // n runs 1 then 0, so the shadow is drawn first at distance pixels down and right, and
            // the foreground text lands on top at location.
            for (int n = 1; n >= 0; n--)
            {
                using (SolidBrush brush = new SolidBrush(n < 1 ? foreground : Color.FromArgb(shadowAlpha, shadow)))
                {
                    graphics.DrawString(text, font, brush, new PointF(location.X + n * distance, location.Y + n * distance));
                }
            }
        }

        public static void RenderHaloText(Graphics g, string text, FontFamily fontFamily, int fontStyle, float emFontSize, Color foreground, Color shadow, PointF location, float haloSize = 3.0f)
        {
            using (GraphicsPath gp = new GraphicsPath())
            {
                // Building the text as an outline path lets the halo be stroked around the glyphs
                // and the glyphs be filled separately.
                gp.AddString(text, fontFamily, fontStyle, emFontSize, location, StringFormat.GenericTypographic);
                // This sets the SmoothingMode on the caller's Graphics and leaves it set after
                // returning.
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (Pen pen = new Pen(shadow, haloSize))
                {
                    // The pen is centred on the glyph edges, so half of haloSize falls outside
                    // them as the halo; the fill that follows covers the inner half.
                    g.DrawPath(pen, gp);
                }
                using (SolidBrush brush = new SolidBrush(foreground))
                {
                    g.FillPath(brush, gp);
                }
            }
        }
    }
}
