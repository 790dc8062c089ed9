/*
 * Resolves a slash-separated path to a Google Drive item by walking it one name at a time,
 * starting from the root. GetFolderItem splits the path. For each non-empty name it calls
 * GetFolder with the id of the item found at the previous step. GetFolder lists that folder
 * through GoogleDriveHelperBase.ListFolder and picks the entry whose name matches. A name that is
 * not found raises MissingException, and a non-folder before the last position raises
 * PermanentException.
 */
using System;
using System.Collections.Concurrent;
using Core;
using System.Threading;
using System.Threading.Tasks;
using Gartevia;
using Core.Model;

namespace Core.CloudStorage.GoogleDrive
{
	public static partial class GoogleDriveHelper
	{
		/// <summary>
		/// Returns the child of folder_id named file, or null when the listing has no such entry.
		/// </summary>
		async public static Task<GoogleDriveFolderItem> GetFolder(CancellationToken cancellationToken,LDCloudConfig config, string folder_id, string file)
		{
			GoogleDriveFolderItems folderItems= await GoogleDriveHelperBase.ListFolder(cancellationToken,config,folder_id);

			GoogleDriveFolderItem folder =  folderItems.FindItemByName(file);

			if (folder != null) {
				return folder;
			}
			return null;
		}

		private static object GoogleDriveFolderIdCachedMap_LockObject = new object ();
		private static ConcurrentDictionary<string, GoogleDriveFolderIdCachedCachedItem> GoogleDriveFolderIdCachedMap = new ConcurrentDictionary<string, GoogleDriveFolderIdCachedCachedItem>();

		public async static Task<GoogleDriveFolderItem> GetFolderItem(CancellationToken cancellationToken,LDCloudConfig config, string path)
		{
			string[] components = path.Split ('/');

			int start = string.IsNullOrEmpty (components [0]) ? 1 : 0; // if the path starts with a slash, skip the first component (which will be empty)
			// Lookups begin under the Drive root, and each found item's Id becomes the parent for
			// the next name.
			string parentId = "root";
			GoogleDriveFolderItem folder = null;

			for (int i = start; i < components.Length; ++i) {

				if (string.IsNullOrEmpty (components [i])) {
					continue; // skip empty components (allows path to end with "/")
				}

				GoogleDriveFolderItem f = await GetFolder (cancellationToken,config, parentId, components [i]);

				if (f == null) {
					throw new MissingException ("folder missing");
				}
				// Only the last component may be a file. With a trailing slash, as in "a/b/", b
				// sits before the empty last component, so b must also be a folder.
				if (i < components.Length - 1 && !f.IsFolder) {
					throw new PermanentException ("bad path hierarchy");
				}

				folder = f;
				parentId = folder.Id;
			}

			// A path with no non-empty component, such as "" or "/", never enters the loop body
			// and yields the root item.
			if (folder == null) {
				return GoogleDriveFolderItem.getRootFolder ();
			} else {
				return folder;
			}
		}
	}
}
