/*
 * Names colours and parses colour text. GetColorName returns a colour's own name, or else the
 * nearest predefined Color by squared ARGB distance. FromDbToColorConverter parses the same text
 * formats as the DynamicTools parser but returns dotted numbers as unnamed colours.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace RaldaNo
{
    public static class KnownColors
    {
        public static string GetColorName(Color inColour)
        {
            return GetColorName(inColour, "Gray");
        }

        /// <summary>
        /// The default name only matters if no predefined colour is found. The first candidate
        /// always beats Int32.MaxValue, and ties keep the earlier candidate.
        /// </summary>
        public static string GetColorName(Color inColour, string defaultColor)
        {
            if (inColour.IsNamedColor)
            {
                return inColour.Name;
            }

            int leastDistance = Int32.MaxValue;
            Color closestColour = Color.FromName(defaultColor);
            // The public static Color properties are the predefined named colours such as Red and
            // AliceBlue. Color's other public static members are methods and are not enumerated
            // here.
            foreach (Color colour in typeof(Color).GetProperties(BindingFlags.Static | BindingFlags.Public).Select(f => (Color)f.GetValue(null, null)).Where(c => c.IsNamedColor))
            {
                int distance = ColorDistance(colour, inColour);
                if (distance < leastDistance)
                {
                    closestColour = colour;
                    leastDistance = distance;
                }
            }

            return closestColour.Name;
        }

        private static int ColorDistance(Color c1, Color c2)
        {
            int alphaDiff = c1.A - c2.A;
            int redDiff = c1.R - c2.R;
            int greenDiff = c1.G - c2.G;
            int blueDiff = c1.B - c2.B;

            // Squared Euclidean distance over all four channels. The largest value, 4 × 255² =
            // 260100, fits comfortably in an int.
            return (alphaDiff * alphaDiff) + (redDiff * redDiff) + (greenDiff * greenDiff) + (blueDiff * blueDiff);
        }

        public static Color FromDbToColorConverter(object value)
        {
            string valueString = value as string;
            if ((valueString == null) || (valueString.Trim().Length == 0))
            {
                return Color.Empty;
            }
            try
            {
                if (valueString.ToLower().Equals("transparent"))
                    return Color.FromArgb(0, 255, 255, 255);
                else if ((valueString.ToLower().IndexOf("ff") > -1) && valueString.All(Uri.IsHexDigit))
                    return ColorTranslator.FromHtml("#" + valueString);
                else if (valueString.IndexOf(".") > -1)
                {
                    // For three or four parts this returns Color.FromArgb directly. Unlike
                    // DynamicTools, it does not map the result back to a named known colour.
                    string[] rgbValues = valueString.Split('.');
                    if (rgbValues.Length == 3)
                    {
                        return Color.FromArgb(
                                            int.Parse(rgbValues[0]),
                                            int.Parse(rgbValues[1]),
                                            int.Parse(rgbValues[2])
                                            );
                    }
                    else if (rgbValues.Length == 4)
                    {
                        return Color.FromArgb(
                                            int.Parse(rgbValues[0]),
                                            int.Parse(rgbValues[1]),
                                            int.Parse(rgbValues[2]),
                                            int.Parse(rgbValues[3])
                                            );

                    }
                    else
                        return Color.Empty;
                }
                else
                    return Color.FromKnownColor((KnownColor)Enum.Parse(typeof(KnownColor), valueString, true));
            }
            catch
            {
                return Color.Empty;
            }
        }
    }
}
