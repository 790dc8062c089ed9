/*
 * Supplies installed activities' icons as PNG data, either as a cached file URL or as a stream
 * through an HTTP-bridged method. NetworkService's static constructor registers the single
 * Instance with LocalHttpService. UriForActivityIcon names its cache file by package and version
 * code, so an updated app gets a new file. GetIcon runs on a one-slot TaskPool and blocks until
 * the PNG is ready. Both methods throw ArgumentException for icons that are not BitmapDrawable,
 * and both force a garbage collection on exit whether they succeed or throw.
 */
using System;
using System.IO;
using System.Threading;
using System.Web;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core;
using Core.Http;
using Core.Html;
using Core.Messaging;
using Java.Lang;
using Android.App;

namespace App.Droid
{
    [Preserve(AllMembers=true)]
    public class ResourceService
    {
        /// <summary>
        /// Same string NetworkService passes when it registers this instance.
        /// </summary>
        public const string Token = "Resource";

        static ResourceService _Instance;
        public static ResourceService Instance 
        {
            // Created on first read and reused afterwards.
            get { return _Instance ?? (_Instance = new ResourceService()); }
        }

        public static string UriForActivityIcon(Activity context, Intent intent)
        {
            var iconRoot = System.IO.Path.Combine(PlatformUtils.AppDataDirectoryPrivate, "icons");
            if (!Directory.Exists(iconRoot))
            {
                Directory.CreateDirectory(iconRoot);
            }

            var packageName = intent.Component.PackageName;
            var packageInfo = context.PackageManager.GetPackageInfo(packageName, 0);
            // Example: package a.b at version code 12 maps to icons/a.b-12.png under the private
            // data directory.
            var filePath = System.IO.Path.Combine(iconRoot, string.Format("{0}-{1}.png", packageName, packageInfo.VersionCode));
            var url = @"file://"+filePath;
            
            // A cached file is returned as is, without loading the drawable.
            if (File.Exists(filePath))
            {
                return url;
            }

            try
            {
                // If the icon is not a BitmapDrawable, the exception goes to the caller after the
                // finally block runs.
                using (var drawable = context.PackageManager.GetActivityIcon(intent))
                {
                    if (!(drawable is BitmapDrawable))
                    {
                        throw new ArgumentException("Not a bitmap drawable");
                    }
                    Bitmap bitmap = ((BitmapDrawable)drawable).Bitmap;
                    using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        bitmap.Compress(Bitmap.CompressFormat.Png, 75, fs);
                    }
                    return url;
                }
            }
            finally
            {
                GC.Collect();
            }
        }
        
        static TaskPool _ResourceLoaderPool = new TaskPool(1);  // Resources loaded in the process share a single pooled resource loader per Processs. Resource loading is limited to this pool.

        [HttpBridged]
        Stream GetIcon(string intentUri)
        {
            // Work goes through the shared pool, and Result blocks the bridged caller until this
            // load completes.
            return _ResourceLoaderPool.Run(() =>
                {
                    try
                    {
                        // The argument arrives URL-encoded and must be decoded before it can be
                        // parsed back into an Intent.
                        var intent = Intent.ParseUri(HttpUtility.UrlDecode(intentUri), IntentUriType.None);

                        using (var drawable = Application.Context.PackageManager.GetActivityIcon(intent))
                        {
                            if (!(drawable is BitmapDrawable))
                            {
                                throw new ArgumentException("Not a bitmap drawable");
                            }
                            Bitmap bitmap = ((BitmapDrawable)drawable).Bitmap;
                            var ms = new MemoryStream();
                            bitmap.Compress(Bitmap.CompressFormat.Png, 75, ms);
                            // Rewound so the reader starts at the first PNG byte; the stream is
                            // returned undisposed for the caller to own.
                            ms.Position = 0;
                            return ms;
                        }
                    }
                    finally
                    {
                        GC.Collect();
                    }
                },
                CancellationToken.None).Result;
        }
    }
}
