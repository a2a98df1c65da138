/*
 * Draws small square GDI+ icons: a black-outlined shape, optionally filled, with an optional
 * centred text label. DrawShape builds every shape from integer fractions of the requested size.
 * DrawZoneShape calls it twice and stamps a smaller white copy onto a larger coloured one.
 * CreateSelectedIcon puts an existing icon on a coloured, bordered background. Each method returns
 * a new Bitmap that the caller owns and must dispose.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RaldaNo
{
	public class CustomIcons
	{
		/// <summary>
		/// Draws a shape with no label by passing an empty label, which the label step skips.
		/// </summary>
		public static Bitmap DrawShape( IconShapeEnum shape, int size, Color color, bool fillObject )
		{
			return DrawShape(shape, size, color, fillObject, string.Empty, null, null);
		}

        /// <summary>
        /// The bitmap is size by size pixels. A new Bitmap has a transparent 32-bit ARGB
        /// background, so only the shape and label pixels are painted. Every case draws the fill
        /// before the outline so the black edge stays visible on top.
        /// </summary>
        public static Bitmap DrawShape(IconShapeEnum shape, int size, Color color, bool fillObject, string label, Font labelFont, Color? labelColor)
        {
            var bitmap = new Bitmap(size, size);
            // Pens.Black is a shared system pen, so it stays outside the using blocks and is never
            // disposed here.
            var shapePen = Pens.Black;
            using (var gra = Graphics.FromImage(bitmap))
            {
                using (var shapeBrush = new SolidBrush(color))
                {
                    // High-quality smoothing antialiases the diagonal edges, which matters at
                    // small icon sizes.
                    gra.SmoothingMode = SmoothingMode.HighQuality;

					Point[] points;


					// Most vertices are inset to 1 and size - 1 so the one-pixel outline stays
					// inside the bitmap. Fractions use integer division: for size 16, size / 2 is
					// 8 and size / 4 is 4. A value not listed here draws no shape, but the label
					// is still drawn.
					switch (shape)
					{
						case IconShapeEnum.Triangle:  // Triángulo
							// For size 16 the vertices are (1,15), (15,15) and (8,1): the base
							// runs along the bottom and the apex is at the top centre.
							points = new[]
										 {new Point(1, size - 1), new Point(size - 1, size - 1), new Point(size / 2, 1)};
							if( fillObject ) gra.FillPolygon(shapeBrush, points);
                           
							gra.DrawPolygon(shapePen, points);
							break;
						case IconShapeEnum.Square: // Quadrado
							// Fill and outline share the same rectangle, from 1 to size - 1 on
							// both axes.
							if( fillObject ) gra.FillRectangle(shapeBrush, 1, 1, size - 2, size - 2);

							gra.DrawRectangle(shapePen, 1, 1, size - 2, size - 2);
							break;
						case IconShapeEnum.Circle: // circulo
							if( fillObject ) gra.FillEllipse(shapeBrush, 1, 1, size - 2, size - 2);

							gra.DrawEllipse(shapePen, 1, 1, size - 2, size - 2);
							break;
						case IconShapeEnum.InvertedTriangle:  // invertido
							// This is the triangle flipped vertically, with the apex at the bottom
							// centre and the base along the top edge.
							points = new[]
										 {new Point(size / 2, size - 1), new Point(size - 1, 1), new Point(1, 1)};
							if( fillObject ) gra.FillPolygon(shapeBrush, points);
							gra.DrawPolygon(shapePen, points);
							break;
						case IconShapeEnum.Diamond: // diamente
							// The top vertex sits at y 0 rather than 1, so for size 16 the points
							// are (8,0), (15,8), (8,15) and (1,8).
							points = new[]
										 {
											 new Point(size / 2, 0), new Point(size - 1, size / 2), new Point(size / 2, size - 1),
											 new Point(1, size / 2)
										 };
							if( fillObject ) gra.FillPolygon(shapeBrush, points);
							gra.DrawPolygon(shapePen, points);
							break;
						case IconShapeEnum.Hexagon: // hage
							// For size 16 the vertices are (1,4), (8,0), (15,4), (15,11), (8,15)
							// and (1,11): pointed at top and bottom, with vertical sides.
							points = new[]
										 {
											 new Point(1, size / 4), new Point(size / 2, 0), new Point(size - 1, size / 4),
											 new Point(size - 1, size - 1 - size / 4), new Point(size / 2, size - 1),
											 new Point(1, size - 1 - size / 4)
										 };
							if( fillObject ) gra.FillPolygon(shapeBrush, points);
							gra.DrawPolygon(shapePen, points);
							break;
						case IconShapeEnum.Star: // estrela
							// The four outer corners alternate with four inward points a quarter
							// of the way in. For size 16 the inward points are (8,4), (12,8),
							// (8,12) and (4,8), giving a four-pointed star.
							points = new[]
										 {
											 new Point(1, 1), new Point(size / 2, size / 4), new Point(size - 1, 1),
											 new Point(size - size / 4, size / 2), new Point(size - 1, size - 1),
											 new Point(size / 2, size - size / 4), new Point(1, size - 1), new Point(size / 4, size / 2)
										 };
							if( fillObject ) gra.FillPolygon(shapeBrush, points);
							gra.DrawPolygon(shapePen, points);
							break;
						case IconShapeEnum.Envil:  // ~|
							// Top and bottom edges are inset to y 2 and size - 3. Both sides are
							// notched inward to a point a third of the width in, at half height.
							points = new[]
										 {
											 new Point(1, 2), new Point(size - 1, 2), new Point(size - size / 3, size / 2),
											 new Point(size - 1, size - 3), new Point(1, size - 3), new Point(size / 3, size / 2)
										 };
							if( fillObject ) gra.FillPolygon(shapeBrush, points);
							gra.DrawPolygon(shapePen, points);
							break;
						case IconShapeEnum.FlagR: // flag 1
							// A rectangle whose right edge is notched inward to size - size / 4 at
							// half height, like a pennant flying right.
							points = new[]
										 {
											 new Point(1, 1), new Point(size - 1, 1), new Point(size - size / 4, size / 2),
											 new Point(size - 1, size - 1), new Point(1, size - 1)
										 };
							if( fillObject ) gra.FillPolygon(shapeBrush, points);
							gra.DrawPolygon(shapePen, points);
							break;
						case IconShapeEnum.FlagL: // flag 2
							// The mirror of FlagR: the notch is on the left edge, at x size / 4.
							points = new[]
										 {
											 new Point(1, 1), new Point(size - 1, 1), new Point(size - 1, size - 1),
											 new Point(1, size - 1), new Point(size / 4, size / 2)
										 };
							if( fillObject ) gra.FillPolygon(shapeBrush, points);
							gra.DrawPolygon(shapePen, points);
							break;
						case IconShapeEnum.FlagU: // flag 3
							// Notched at the top and bottom centre by a quarter of the height, so
							// for size 16 the notches reach y 4 and y 12.
							points = new[]
										 {
											 new Point(1, 1), new Point(size / 2, size/4), new Point(size - 1, 1), new Point(size - 1, size - 1),
											 new Point(size / 2, size - size / 4), new Point(1, size - 1)
										 };
							if( fillObject ) gra.FillPolygon(shapeBrush, points);
							gra.DrawPolygon(shapePen, points);
							break;
						case IconShapeEnum.Rail: // |I|
							points = new[]
										 {
											 new Point(1, 1), new Point(size - 1, 1),
											 new Point(size - 1, size / 4 ),
											 new Point(size - size / 4, size / 4),
											 new Point(size - size / 4, size - size / 4),
											 new Point(size-1, size - size / 4 ),
											 new Point(size - 1, size - 1), new Point(1, size - 1),
											 new Point(1, size - size / 4),
											 new Point(size / 4, size - size / 4),
											 new Point(size / 4, size / 4),
											 new Point(1, size / 4),
										 };
							if( fillObject ) gra.FillPolygon(shapeBrush, points);
							gra.DrawPolygon(shapePen, points);
							break;
                        case IconShapeEnum.M: // M
                            // A rectangle with a single notch dipping to size / 4 at the top
                            // centre.
                            points = new[]
                                         {
                                             new Point(1, 1), 
                                             new Point(size / 2, size / 4),
                                             new Point(size - 1, 1),
                                             new Point(size - 1, size - 1),
                                             new Point(1, size - 1),
                                         };
                            if (fillObject) gra.FillPolygon(shapeBrush, points);
                            gra.DrawPolygon(shapePen, points);
                            break;
                        case IconShapeEnum.T: // T
                            // A full-width top bar a quarter of the height deep, above a stem
                            // spanning x size / 4 to size - size / 4. The listed point (size / 4,
                            // size - size / 4) lies on the stem's left edge, so the outline keeps
                            // the simple T.
                            points = new[]
                                         {
                                             new Point(1, 1),
                                             new Point(size - 1, 1),
                                             new Point(size - 1, size / 4),
                                             new Point(size - size / 4, size / 4),
                                             new Point(size - size / 4, size - 1),
                                             new Point(size / 4, size - 1),
                                             new Point(size / 4, size - size / 4),
                                             new Point(size / 4, size / 4),
                                             new Point(1, size / 4),
                                         };
                            if (fillObject) gra.FillPolygon(shapeBrush, points);
                            gra.DrawPolygon(shapePen, points);
                            break;
                        case IconShapeEnum.W: // W
                            // A rectangle with a single notch rising to size - size / 4 at the
                            // bottom centre, the vertical mirror of M.
                            points = new[]
                                         {
                                             new Point(1, 1), 
                                             new Point(size - 1, 1),
                                             new Point(size - 1, size - 1),
                                             new Point(size / 2, size - size / 4),
                                             new Point(1, size - 1),
                                         };
                            if (fillObject) gra.FillPolygon(shapeBrush, points);
                            gra.DrawPolygon(shapePen, points);
                            break;
                        case IconShapeEnum.H: // H
                            // A rectangle with a notch cut into the middle third of both the top
                            // and bottom edges, each a quarter of the height deep. For size 16 the
                            // notches span x 4 to 12 and reach y 4 and y 12.
                            points = new[]
                                         {
                                             new Point(1, 1),
                                             new Point(size / 4, 1),
                                             new Point(size / 4, size / 4),
                                             new Point(size - size / 4, size / 4),
                                             new Point(size - size / 4, 1),
                                             new Point(size - 1, 1),
                                             new Point(size - 1, size-1),
                                             new Point(size - size / 4, size - 1),
                                             new Point(size - size / 4, size - size / 4),
                                             new Point(size / 4, size - size / 4),
                                             new Point(size / 4, size - 1),
                                             new Point(1, size - 1),
                                         };
                            if (fillObject) gra.FillPolygon(shapeBrush, points);
                            gra.DrawPolygon(shapePen, points);
                            break;
                        case IconShapeEnum.F: // F
                            // Outline of a full top bar, then a block stepping in to size - size /
                            // 4 on the right. Below size - size / 4 only the left strip from x 1
                            // to size / 4 continues to the bottom.
                            points = new[]
                                         {
                                             new Point(1, 1), 
                                             new Point(size - 1, 1),
                                             new Point(size - 1, size / 4),
                                             new Point(size - size / 4, size / 4),
                                             new Point(size - size / 4, size - size / 4),
                                             new Point(size / 4, size - size / 4),
                                             new Point(size / 4, size - 1),
                                             new Point(1, size - 1),
                                         };
                            if (fillObject) gra.FillPolygon(shapeBrush, points);
                            gra.DrawPolygon(shapePen, points);
                            break;
					}

                    // Both a non-empty label and a font are required. Without a label colour the
                    // text is black.
                    if (!string.IsNullOrEmpty(label) && labelFont != null)
                    {
                        using (var labelBrush = new SolidBrush(labelColor ?? Color.Black))
                        using (var drawFormat = new StringFormat())
                        {
                            drawFormat.Alignment = StringAlignment.Center;
                            drawFormat.LineAlignment = StringAlignment.Center;
                            // The text is centred in a layout rectangle whose height depends on
                            // the shape, which moves the text's vertical centre. For size 16, a
                            // triangle gets height 24 and centre y 12, in its wider lower part. An
                            // inverted triangle gets 16 / 2 = 8 and centre y 4. Every other shape
                            // is centred at y 8.
                            gra.DrawString(label, labelFont, labelBrush, new RectangleF(0, 0, bitmap.Width, shape == IconShapeEnum.Triangle ? bitmap.Height * 1.5f : shape == IconShapeEnum.InvertedTriangle ? bitmap.Height / 2 : bitmap.Height), drawFormat);
                        }
                    }
                }
            }

			return bitmap;
		}

		/// <summary>
		/// Draws a filled ring-like zone: the shape at size1 in the given colour, then the same
		/// shape at size2 filled white on top. The inner copy brings its own black outline, so the
		/// result has two outlines.
		/// </summary>
		public static Bitmap DrawZoneShape( IconShapeEnum shape, int size1, int size2, Color color)
		{
			var outerShape = DrawShape(shape, size1, color, true);
			using (var gra = Graphics.FromImage(outerShape))
			{
				// The inner bitmap is only needed while it is copied onto the outer one, so it is
				// disposed right after drawing.
				using (var innerShape = DrawShape( shape, size2, Color.White, true ))
					// For size1 20 and size2 12 the inner shape is drawn at (4,4).
					gra.DrawImage( innerShape, (size1 - size2) / 2, (size1 - size2) / 2 );
                
            }
            outerShape.MakeTransparent(Color.Transparent);
            return outerShape;
		}

		/// <summary>
		/// Returns a new bitmap 10 pixels larger on each axis, so a 16×16 icon gives 26×26. The
		/// caller keeps ownership of bm.
		/// </summary>
		public static Bitmap CreateSelectedIcon(Bitmap bm, Color color)
		{
			var bkImage = new Bitmap( bm.Width + 10, bm.Height + 10 );
			using( var gg = Graphics.FromImage( bkImage ) )
			{
				using( var colorBrush = new SolidBrush( color ) )
				{
					// The whole background is filled with the given colour before the two borders
					// are drawn over its edges.
					gg.FillRectangle( colorBrush, new Rectangle( 0, 0, bkImage.Width, bkImage.Height ) );
					// GDI+ rectangle outlines cover width + 1 pixels, so width - 1 keeps the red
					// border on the outermost pixel row and column. The white border at width - 3
					// sits one pixel inside it.
					gg.DrawRectangle( Pens.Red, 0, 0, bkImage.Width - 1, bkImage.Height - 1);
					gg.DrawRectangle( Pens.White, 1, 1, bkImage.Width - 3, bkImage.Height - 3 );
					// The icon is copied at its own pixel size with a 5-pixel margin, which leaves
					// three pixels of background colour inside the white border.
					gg.DrawImageUnscaled( bm, 5, 5 );
				}
			}
			return bkImage;
		}

		/// <summary>
		/// Keeps the RGB channels and replaces only the alpha. A must be 0–255, or Color.FromArgb
		/// throws ArgumentException.
		/// </summary>
		public static Color TransparenColor( int A, Color color)
		{
			return Color.FromArgb( A, color.R, color.G, color.B );
		}
	}
}
