using System.IO;
using System.Threading.Tasks;

namespace Core
{
    /// <summary>
    /// Reading a whole stream into memory (GarteviaBlobProcessor.SaveAndHashBlobAsync, the voice
    /// note's recording).
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the stream to its end. With a limit, a longer stream is refused with
        /// GarteviaBlobProcessor.FileTooLargeException as soon as it passes the limit.
        /// </summary>
        /// <summary>
        /// The stream's bytes to its end (CommonUtils.ReadAsByteArray), called on the stream.
        /// </summary>
        public static byte[] ReadAsByteArray(this Stream stream)
        {
            return CommonUtils.ReadAsByteArray(stream);
        }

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
