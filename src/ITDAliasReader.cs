using System.Collections.Generic;

namespace RaldaNo
{
    /// <summary>
    /// A data reader that carries column aliases; AccessorCollection.GetProperties maps through
    /// them when the caller's reader implements this.
    /// </summary>
    public interface ITDAliasReader
    {
        IEnumerable<TDAlias> Aliases { get; }
    }
}
