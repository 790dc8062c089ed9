/*
 * Holds only a parameterless constructor and a private static lock object.
 */
using System.Collections.Concurrent;

using Core.Model;

namespace Core.CloudStorage.GoogleDrive
{
	public class GoogleDriveBlobMapCache
	{
		public GoogleDriveBlobMapCache ()
		{
		}
		private static object DataRootCreation_LockObj = new object();
	}
}
