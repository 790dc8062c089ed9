using System.Threading.Tasks;
using Core.Messaging;

namespace Core
{
    /// <summary>
    /// One request of the sticker library to the service, run by QuadeliaClient.ExecuteTask,
    /// giving the service's answer.
    /// </summary>
    public abstract class QuadeliaOperation<TResult>
    {
        public abstract Task<TResult> ExecuteAsync(GarteviaClient client);
    }
}
