/*
 * Lets the user pick an image source and starts the matching activity for result under the
 * caller's request code. The sources are the camera, the photo library, or an optional in-app
 * image search. The picked media returns to the caller's activity under that code.
 * ProcessMediaFile then optionally resizes the file on a background task and stores it with
 * SaveAndHashBlob.
 */
using System;
using Android.Content;
using Android.App;
using Android.Provider;
using Android.Database;
using System.Linq;
using Core;
using Core.Model;
using Core.Screens;
using Core.Html;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Security.Cryptography;
using Xamarin.Media;


namespace App.Droid
{
	public static partial class PhotoSelectionUtil
    {
		/// <summary>
		/// A sentinel default. When the title still equals it, the title is replaced by the
		/// localized "Choose a picture".
		/// </summary>
		private const string DefaultPhotoPickerTitle = "PhotoPickerTitle";

        public static void GetPicture(IContextProvider context, int photorequest, bool transparent, string title = DefaultPhotoPickerTitle, bool ShowImageSearch = true)
        {
            if (title == DefaultPhotoPickerTitle)
                title = Vernacular.Catalog.GetString ("Choose a picture");

            string camera = Vernacular.Catalog.GetString ("Camera");
            string photo = Vernacular.Catalog.GetString ("Photo Library");
            string imageSearch = Vernacular.Catalog.GetString("Image Search");
            // The order of this list matters, because the selected index t.Result is mapped back
            // through it. For example, index 2 means image search only when ShowImageSearch added
            // that third entry.
            List<string> options = new List<string>();
            options.Add(camera);
            options.Add(photo);
            if (ShowImageSearch) {
                options.Add(imageSearch);
            }
            // The continuation runs only when the selection task completes normally. Each chosen
            // action is passed to DispatchAdapter.Invoke rather than run directly on the
            // continuation's thread.
            ExceptionSupport.IgnoreExceptions(PlatformTasks.OptionsSelection(context, title,  options.ToArray(), null, null).ContinueWith(t =>
                { 
                    string chosenItem = options[t.Result];
                    // Matching is done on the localized label text.
                    if (chosenItem == camera) {                     
                        new DispatchAdapter().Invoke(() => {
                            CapturePicture(context, photorequest);
                        });
                    } else if (chosenItem == photo) {
                        new DispatchAdapter().Invoke(() => {
                            ChoosePicture(context, photorequest);
                        });
                    } else if (chosenItem == imageSearch) {
                        new DispatchAdapter().Invoke(() => {
                            ImageWebSearch(context, photorequest, transparent);
                        });
                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion), true);
        }

        /// <summary>
        /// Shows an alert and stops when the picker reports no camera. A null intent from
        /// GetTakePhotoUI leads to a second alert about access.
        /// </summary>
        public static void CapturePicture(IContextProvider context, int camerarequest)
        {       
            var picker = context.GetMediaPicker();
            if(!picker.IsCameraAvailable)
            {
                PlatformTasks.AlertDialog(context, Vernacular.Catalog.GetString("Camera not available"),
                    Vernacular.Catalog.GetString("There's no camera on this device!"), null);
                return;
            }
            // The captured file is named capture.jpg through the options passed to the picker.
            var intent = picker.GetTakePhotoUI(new StoreCameraMediaOptions() { Name = "capture.jpg" });

            if (intent != null)
            {
                context.StartActivityForResult(intent, camerarequest);
            }
            else
            {
                PlatformTasks.AlertDialog(context, Vernacular.Catalog.GetString("Cannot open camera"),
                    Vernacular.Catalog.GetString("Can't access the camera. Please check permission settings and try again!"), null);
            }
        }

        /// <summary>
        /// The pick intent is started as returned, without a null check.
        /// </summary>
        public static void ChoosePicture(IContextProvider context, int galleryrequest)
        {
            var picker = context.GetMediaPicker();

            var intent = picker.GetPickPhotoUI();

            context.StartActivityForResult(intent, galleryrequest);
        }

        /// <summary>
        /// The transparent flag travels as an extra to ImageSearchActivity.
        /// </summary>
        public static void ImageWebSearch(IContextProvider context, int galleryrequest, bool transparent)
        {        
            GA.TrackEvent (GA.Category.Feed, GA.Action.FeedImageSearch);

            var intent = new Intent (context.GetContext(), typeof(ImageSearchActivity));
            intent.PutExtra ("transparent", transparent);
            context.StartActivityForResult(intent, galleryrequest);
        }

        public static Task<byte[]> ProcessMediaFile (Xamarin.Media.MediaFile file, int longEdge = 640, bool square = true)
        {
            return Task.Run (() => 
                {
                    var uri = new Uri(string.Format("file://{0}", file.Path));
                    System.IO.Stream stream;
                    if (longEdge > 0)
                    {
                        var reference = PlatformUtils.ResizeImage(uri, longEdge, square);
                        if (reference == null)
                        {
                            throw new System.IO.FileNotFoundException(string.Format("While resizing image: {0}", uri));
                        }
                        stream = reference.Image;
                    }
                    else
                    {
                        stream = new System.IO.FileStream(file.Path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    }
                    return AppSupport.Shared.SaveAndHashBlob(stream);
                });
        }

    }
}
