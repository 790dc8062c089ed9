using System;
using System.IO;
using Android.Content;
using Android.Runtime;
using Core;

namespace App.Droid
{
	/// <summary>
	/// Saves pictures the app makes into the device's own pictures.
	/// </summary>
	public static class ImageService
	{
		/// <summary>
		/// Copies the PNG picture into the public Pictures folder, named by its type and the time;
		/// when the context (its Java handle) is known, tells the media scanner about the file.
		/// </summary>
		public static void ToGallery(IntPtr contextHandle, Stream image, ImageType type)
		{
			var pictures = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath;
			Directory.CreateDirectory(pictures);
			var path = Path.Combine(pictures, string.Format("{0}_{1}.png", type.ToString().ToLowerInvariant(), CommonUtils.CurrentTimeMillis()));
			using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
				image.CopyTo(file);

			var context = Java.Lang.Object.GetObject<Context>(contextHandle, JniHandleOwnership.DoNotTransfer);
			if (context != null)
			{
				var scan = new Intent(Intent.ActionMediaScannerScanFile);
				scan.SetData(Android.Net.Uri.FromFile(new Java.IO.File(path)));
				context.SendBroadcast(scan);
			}
		}
	}
}
