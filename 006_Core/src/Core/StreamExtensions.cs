using System.IO;
using System.Threading.Tasks;

namespace Core
{
    /// <summary>
    /// Reading a whole stream into memory (GarteviaBlobProcessor.SaveAndHashBlobAsync).
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the stream to its end. With a limit, a longer stream is refused with
        /// GarteviaBlobProcessor.FileTooLargeException as soon as it passes the limit.
        /// </summary>
        public static async Task<byte[]> ReadFullyAsync(this Stream stream, int? maxLength)
        {
            using (var memory = new MemoryStream())
            {
                var buffer = new byte[81920];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    memory.Write(buffer, 0, read);
                    if (maxLength != null && memory.Length > maxLength.Value)
                        throw new GarteviaBlobProcessor.FileTooLargeException(memory.Length);
                }
                return memory.ToArray();
            }
        }
    }
}
