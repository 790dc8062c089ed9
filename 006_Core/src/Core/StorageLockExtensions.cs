using System;
using System.Threading.Tasks;

namespace Core
{
    /// <summary>
    /// Locked on the shared storage for the code of namespace Core that imports neither model
    /// namespace (the view models call App.Shared.Storage.Locked without one): handed on to
    /// Core.Model's, which runs the accessor holding the context's own lock.
    /// </summary>
    public static class StorageLockExtensions
    {
        public static TReturn Locked<TReturn>(this AppModel.AppStorageContext context, Func<AppModel.AppStorageContext, TReturn> accessor)
        {
            return Model.StorageContextExtensions.Locked(context, accessor);
        }

        public static void Locked(this AppModel.AppStorageContext context, Action<AppModel.AppStorageContext> accessor)
        {
            Model.StorageContextExtensions.Locked(context, accessor);
        }

        /// <summary>
        /// Locked, run on a pool thread: the caller awaits the accessor's result (or its end)
        /// instead of waiting for the context's lock.
        /// </summary>
        public static Task<TReturn> LockedAsync<TReturn>(this AppModel.AppStorageContext context, Func<AppModel.AppStorageContext, TReturn> accessor)
        {
            return Model.StorageContextExtensions.LockedAsync(context, accessor);
        }

        public static Task LockedAsync(this AppModel.AppStorageContext context, Action<AppModel.AppStorageContext> accessor)
        {
            return Task.Run(() => Locked(context, accessor));
        }
    }
}
