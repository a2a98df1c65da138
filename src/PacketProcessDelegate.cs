using System.Collections;

namespace RaldaNo
{
    /// <summary>
    /// Receives each packet of rows collected by DynamicTools.AddFromReader.
    /// </summary>
    public delegate void PacketProcessDelegate(IList collection);
}
