using System;
using System.IO;
using System.Threading.Tasks;

namespace Core
{
    public static partial class PlatformUtils
    {
        /// <summary>
        /// The blob's file name under the blobs folder, as GarteviaBlobProcessor.LocalPathForBlob
        /// lays it out (the hash string's first two characters, then the hash string), so a file
        /// stored under it is found by its hash; null for no hash.
        /// </summary>
        public static string MaybeConvertHashBytesToString(byte[] hash)
        {
            if (hash == null)
                return null;
            var hashString = CommonUtils.HashAsString(hash);
            return Path.Combine(hashString.Substring(0, 2), hashString);
        }

        /// <summary>
        /// Runs the action on the main (UI) thread later, never inline, even when called there.
        /// </summary>
        public static void AsyncExecOnMainThread(Action action)
        {
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);
        }

        /// <summary>
        /// Runs the operation again, waiting longer each time (the pipeline's network backoff),
        /// until its result meets the condition; gives that result. An exception of the operation
        /// ends the retries.
        /// </summary>
        public static async Task<T> RetryOperationUntilConditionMet<T>(Func<Task<T>> operation, Func<T, bool> condition)
        {
            var backoff = Messaging.Pipeline.CreateNetworkBackoff();
            while (true)
            {
                var result = await operation();
                if (condition(result))
                    return result;
                await backoff.DelayAsync();
            }
        }
    }
}
