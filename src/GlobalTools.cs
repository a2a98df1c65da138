using System;
using System.Text;

namespace RaldaNo
{
    public static class GlobalTools
    {
        /// <summary>
        /// The exception's message followed by the messages of its inner exceptions, one a line.
        /// </summary>
        public static string GetExceptionMessage(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (sb.Length > 0) sb.AppendLine();
                sb.Append(e.Message);
            }
            return sb.ToString();
        }
    }
}
