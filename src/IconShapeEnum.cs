/*
 * A new member must pass ImageTests, which draws every value filled and outlined and checks its
 * centre pixel.
 */
namespace RaldaNo
{
    /// <summary>
    /// Marker shapes drawn by CustomIcons.DrawShape.
    /// </summary>
    public enum IconShapeEnum
    {
        Triangle,
        Square,
        Circle,
        InvertedTriangle,
        Diamond,
        Hexagon,
        Star,
        Envil,
        FlagR,
        FlagL,
        FlagU,
        Rail,
        M,
        T,
        W,
        H,
        F
    }
}
