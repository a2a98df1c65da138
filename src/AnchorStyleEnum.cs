using System;

namespace RaldaNo
{
    /// <summary>
    /// Corner or edge of a badge; the horizontal and vertical flags are combined and masked
    /// separately.
    /// </summary>
    [Flags]
    public enum AnchorStyleEnum
    {
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8
    }
}
