/*
 * Holds the metadata of one remote file or folder as plain settable properties, with a helper that
 * turns Unix seconds into a DateTime.
 */
using System;
using Core.CloudStorage;

namespace Core
{
	public class CloudFileInfo
	{
		public CloudFileInfo()
		{
		}

		public string Identifier { get; set; }
		public bool IsDirectory { get; set; }
		public string Name { get; set; }
		public string UniqueReleventPath { get; set; }
		public long Size { get; set; }
		public DateTime Created { get; set; }
		public DateTime LastModified { get; set; }
		public string MD5 { get; set; }

		/// <summary>
		/// Baidu PCS gives file times as seconds since 1970 (UTC).
		/// </summary>
		public static DateTime ParseBaiduTimeStamp(long seconds)
		{
			// The result has DateTimeKind.Utc; seconds outside the range DateTimeOffset supports
			// throw ArgumentOutOfRangeException.
			return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
		}
	}
}
