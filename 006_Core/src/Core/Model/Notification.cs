/*
 * Maps a row of the Notification table. Each row holds a lookup key, a reference id and type,
 * display strings, an icon hash, an indexed update time, total and unread counts, and an unseen
 * flag.
 */
using System;
using SQLite;

namespace Core.Model
{
	[Table(TABLE)]
	public class Notification
	{
		/// <summary>
		/// A fixed count of 20 that other code can read.
		/// </summary>
		public const int NotificationLimit = 20;
		public const string TABLE = "Notification";

		public Notification ()
		{
		}

		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }


		[Indexed, SecondaryKey]
		public string Key { get; set; }


		public long ReferenceId { get; set; }


		public NotificationType Type { get; set; }

		public string DisplayPureName { get; set; }

		public string DisplayPureText { get; set; }

		public string DisplayText { get; set; }

		public byte[] IconHash { get; set; }


		[Indexed]
		public long UpdatedTime { get; set; }


		public int TotalCount { get; set; }

		public int UnreadCount { get; set; }

		public bool Unseen { get; set; }
	}
}
