using System.Threading.Tasks;
using Core.Model;

namespace Core
{
    /// <summary>
    /// A batch of changes to a storage context of its own (QuadeliaClient.NewOpenedStorageContext),
    /// written to the database together, off the caller's thread.
    /// </summary>
    public class BackgroundCommit
    {
        readonly BaseStorageContext _Storage;

        public BackgroundCommit(BaseStorageContext storage)
        {
            _Storage = storage;
            _Storage.BeginChanges();
        }

        /// <summary>
        /// Writes the batch; the task ends once it is in the database.
        /// </summary>
        public Task CommitAndAcknowledgeAsync()
        {
            return Task.Run(() => _Storage.SaveChanges());
        }
    }

    public static class BackgroundCommitExtensions
    {
        /// <summary>
        /// Starts a batch of changes on the context.
        /// </summary>
        public static Task<BackgroundCommit> NewBackgroundCommit(this BaseStorageContext storage)
        {
            return Task.FromResult(new BackgroundCommit(storage));
        }
    }
}
