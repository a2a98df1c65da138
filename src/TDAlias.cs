namespace RaldaNo
{
    /// <summary>
    /// Maps a reader column (FieldName) to the property named FieldAlias.
    /// </summary>
    public class TDAlias
    {
        public string FieldName { get; set; }
        public string FieldAlias { get; set; }

        public override string ToString()
        {
            return string.Format("{0} as {1}", FieldName, FieldAlias);
        }
    }
}
