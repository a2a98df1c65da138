namespace RaldaNo
{
    /// <summary>
    /// Frame styles of BitmapTools.CreateSelectedBitmap and CreateHighlightedBitmap.
    /// </summary>
    public enum IconStyleEnum
    {
        PictureSelect,
        PictureSelected,
        PictureSelectedDarken,
        PictureSelectedTransparent
    }
}
