using System;
using System.Threading.Tasks;

namespace Core.Model
{
	public static partial class StorageContextExtensions
	{
		/// <summary>
		/// Locked, run on a pool thread: the caller awaits the accessor's result instead of
		/// waiting for the context's lock.
		/// </summary>
		public static Task<TReturn> LockedAsync<TReturn, TContext>(this TContext context, Func<TContext, TReturn> accessor)
			where TContext : BaseStorageContext
		{
			return Task.Run(() => context.Locked(accessor));
		}
	}
}
