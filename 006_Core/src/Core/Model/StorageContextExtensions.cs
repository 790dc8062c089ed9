/*
 * Runs an accessor while holding a monitor lock on the context object itself, so Locked calls on
 * the same context run one at a time.
 */
using System;

namespace Core.Model
{
	public static partial class StorageContextExtensions
	{
		public static TReturn Locked<TReturn, TContext>(this TContext context, Func<TContext, TReturn> accessor)
			where TContext : BaseStorageContext
		{
			lock (context)
				return accessor(context);
		}
		
		public static void Locked<TContext>(this TContext context, Action<TContext> accessor)
			where TContext : BaseStorageContext
		{
			lock (context)
				accessor(context);
		}
	}
}
