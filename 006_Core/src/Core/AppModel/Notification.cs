using System;

using SQLite;

namespace Core.AppModel
{
	/// <summary>
	/// Database table for our Notifications
	/// </summary>
	[Table(TABLE)]
	public class Notification
	{
		public const string TABLE = "Notification";
		/// <summary>
		/// Upper bound on notifications, enforced by the code that uses this constant.
		/// </summary>
		public const int NotificationLimit = 20;

		[AutoIncrement]
		[PrimaryKey]
		public long Id
		{
			get;
			set;
		}

		// Key to the notification (~ "messages", or "message:$\{feedKey\}")
		[SecondaryKey]
		[Indexed]
		public string Key
		{
			get;
			set;
		}

		// ID of feed or whatever
		public long ReferenceId
		{
			get;
			set;
		}

		public NotificationType Type
		{
			get;
			set;
		}

		public string DisplayText
		{
			get;
			set;
		}

		public byte[] IconHash
		{
			get;
			set;
		}

		[Indexed]
		public long UpdatedTime
		{
			get;
			set;
		}

		public int TotalCount
		{
			get;
			set;
		}

		public int UnreadCount
		{
			get;
			set;
		}

		public bool Unseen
		{
			get;
			set;
		}
	}
}
