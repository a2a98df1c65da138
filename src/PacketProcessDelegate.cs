using System.Collections;

namespace RaldaNo
{
    /// <summary>
    /// Receives the rows collected so far by DynamicTools.AddFromReader before the list is cleared.
    /// </summary>
    public delegate void PacketProcessDelegate(IList collection);
}
