using System.IO;
using Core.Html;

namespace Core
{
    /// <summary>
    /// A blob the app has stored, known by its hash.
    /// </summary>
    public class ByteBlob
    {
        public byte[] Hash { get; set; }
    }

    public static class ByteBlobExtensions
    {
        /// <summary>
        /// Stores the stream's bytes as a blob for the screen (AppSupport.SaveAndHashBlob).
        /// </summary>
        public static ByteBlob ByteBlobFromStream(this IContextProvider context, Stream stream)
        {
            return new ByteBlob { Hash = AppSupport.Shared.SaveAndHashBlob(stream) };
        }
    }
}
