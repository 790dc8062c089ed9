using System;
using System.IO;
using System.Threading.Tasks;
using Core.Html;
using Newtonsoft.Json.Linq;

namespace Core.PhotoStorage
{
	/// <summary>
	/// Where a chat's photos are kept and how one is saved to the device's own pictures.
	/// </summary>
	public class AttachmentInterface
	{
		public static readonly AttachmentInterface SharedInstance = new AttachmentInterface();

		/// <summary>
		/// The folder the photos' paths (FeedPhoto.BlobPath) are under: none, as those paths are
		/// whole (the blob files').
		/// </summary>
		public static readonly string DukeChatPicturesPath = string.Empty;

		/// <summary>
		/// Copies the photo into the device's public pictures folder; gives the copy's address as
		/// the ".url" of the answer.
		/// </summary>
		public Task<object> SaveMediaToExterior(IContextProvider context, string path)
		{
			return Task.Run<object>(() =>
			{
				var pictures = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath;
				Directory.CreateDirectory(pictures);
				var target = Path.Combine(pictures, Path.GetFileName(path) + ".jpg");
				File.Copy(path, target, true);
				return new JObject { { ".url", new Uri(target).AbsoluteUri } };
			});
		}
	}
}
