using System;

namespace Core.Util
{
    /// <summary>
    /// Text forms of binary values, as the blob processor writes hashes into its log.
    /// </summary>
    public static class Encode
    {
        public static string Base64(byte[] data)
        {
            return data == null ? null : Convert.ToBase64String(data);
        }
    }
}
