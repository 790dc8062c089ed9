using System.Threading;
using System.Threading.Tasks;
using Core.Messaging;

namespace Core
{
    /// <summary>
    /// The sticker library's client: runs its requests (QuadeliaOperation) through the pipeline's
    /// client and opens storage contexts of its own for what it stores.
    /// </summary>
    public class QuadeliaClient
    {
        public static readonly QuadeliaClient Instance = new QuadeliaClient();

        /// <summary>
        /// The operation's answer; with a time limit, an operation that takes longer is given up
        /// with TaskTimeoutException.
        /// </summary>
        public async Task<TResult> ExecuteTask<TResult>(QuadeliaOperation<TResult> operation, int timeoutMilliseconds = Timeout.Infinite)
        {
            var work = operation.ExecuteAsync(Pipeline.SharedInstance.Client);
            if (timeoutMilliseconds != Timeout.Infinite &&
                await Task.WhenAny(work, Task.Delay(timeoutMilliseconds)).ConfigureAwait(false) != work)
                throw new TaskTimeoutException(timeoutMilliseconds);
            return await work.ConfigureAwait(false);
        }

        /// <summary>
        /// A storage context on a connection of its own to the app's database.
        /// </summary>
        public Task<AppModel.AppStorageContext> NewOpenedStorageContext()
        {
            return Task.Run(() => AppModel.AppStorageContext.Create(Model.DatabaseHelpers.Connect(), true));
        }
    }
}
