using System.Linq;
using System.Net.Http.Headers;

namespace Core
{
    public static class HttpHeadersExtensions
    {
        /// <summary>
        /// The header's value (its values joined by commas, as they arrived), or defaultValue when
        /// the header is absent.
        /// </summary>
        public static string GetValue(this HttpHeaders headers, string name, string defaultValue)
        {
            return headers.TryGetValues(name, out var values) ? string.Join(",", values) : defaultValue;
        }
    }
}
