/*
 * Flattens a name/value collection, such as request headers, into "Key:value" lines that end in
 * CRLF.
 */
using System.Collections.Specialized;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using GWA;
using GWA.Engine;

namespace GWA.Engine
{
    public static class WebUtils
    {
        public static string NameValueCollectionToString(NameValueCollection Headers)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string Key in Headers.AllKeys)
            {
                sb.Append(Key);
                sb.Append(':');
                // The indexer joins several values of one key with commas, so each key still
                // yields one line.
                sb.Append(Headers[Key]);
                sb.Append("\r\n");
            }
            return sb.ToString();
        }
    }
}
