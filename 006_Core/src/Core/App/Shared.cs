/*
 * Holds the process-wide storage context, created once with double-checked locking, and tells
 * whether a given context is that shared one.
 */
using Core.Model;

namespace Core.App
{
	public static partial class Shared
	{
		private static AppModel.AppStorageContext _Storage;

		public static AppModel.AppStorageContext Storage
		{
			get
			{
				if (_Storage == null)
				{
					lock (typeof (Shared))
					{
						if (_Storage == null)
						{
							_Storage = AppModel.AppStorageContext.Create(DatabaseHelpers.Connect(), true);
							// The context itself becomes the connection's required lock, the same
							// object Locked locks on.
							_Storage.DatabaseConnection.RequiredLock = _Storage;
						}
					}
				}

				return _Storage;
			}
		}

		public static bool IsSharedStorageContext(BaseStorageContext baseStorageContext)
		{
			return ReferenceEquals(baseStorageContext, _Storage);	
		}
	}
}
