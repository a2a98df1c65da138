/*
 * Demonstrates the library end to end. It draws a 16x16 ellipse icon, frames it as selected,
 * badges the framed copy as a warning, and draws a labelled gold triangle marker. It saves the
 * three PNGs to the folder named by the first argument, or the current directory by default. It
 * then fills Row objects from an in-memory DataTable through DynamicTools.AddFromReader and prints
 * each one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using RaldaNo;

namespace Example
{
    public class Row
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Color Colour { get; set; }

        public override string ToString()
        {
            // GetColorName reports the nearest named colour, so a near-red such as 250.0.0 still
            // prints as Red.
            return string.Format("{0} {1} {2}", Id, Name, KnownColors.GetColorName(Colour));
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : ".";
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(folder);

            using (var icon = BitmapTools.CreateEllipse(16, 16, Color.SteelBlue, Pens.Black))
            using (var selected = BitmapTools.CreateSelectedBitmap(icon))
            using (var warning = BitmapTools.CreateWarningBitmap(selected))
            using (var font = new Font(FontFamily.GenericSansSerif, 8))
            using (var marker = CustomIcons.DrawShape(IconShapeEnum.Triangle, 24, Color.Gold, true, "A", font, Color.Black))
            {
                selected.Save(Path.Combine(folder, "selected.png"), ImageFormat.Png);
                warning.Save(Path.Combine(folder, "warning.png"), ImageFormat.Png);
                marker.Save(Path.Combine(folder, "marker.png"), ImageFormat.Png);
            }
            Console.WriteLine("Saved selected.png, warning.png and marker.png in " + Path.GetFullPath(folder));

            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            // Colour is stored as text, both as an R.G.B triple and as a colour name, while
            // Row.Colour is a Color, so the mapping has to convert it.
            table.Columns.Add("Colour", typeof(string));
            table.Rows.Add(1, "first", "255.0.0");
            table.Rows.Add(2, "second", "Navy");

            var rows = new List<Row>();
            DynamicTools.AddFromReader(rows, typeof(Row), table.CreateDataReader());
            foreach (var row in rows)
            {
                Console.WriteLine(row);
            }
        }
    }
}
