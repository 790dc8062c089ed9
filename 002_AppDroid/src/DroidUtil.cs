/*
 * Static Android helpers: checks for installed packages, an italic text span, and a network check
 * that alerts the user when offline.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.OS;
using Android.Views;
using Android.Graphics;
using Android.Webkit;
using Android.Widget;
using Android.Net;
using Android.Content.Res;


using Xamarin;
using Xamarin.Auth;

using FA = Android.Support.V4.App.FragmentActivity;
using Android.Views.InputMethods;
using Android.Provider;

using ZXing.Mobile;
using Core;
using Android.Database;

namespace App.Droid {
    public class DroidUtil {

        static string GooglePlayStorePackageNameOld = "com.google.market";
        static string GooglePlayStorePackageNameNew = "com.android.vending";
        /// <summary>
        /// Checks the current Play Store package name first, then the older one.
        /// </summary>
        public static bool IsPlayStoreInstalled(Android.Content.Context context) {

            return IsPackageInstalled(context, GooglePlayStorePackageNameNew) || IsPackageInstalled(context, GooglePlayStorePackageNameOld);

        }
        public static bool IsPackageInstalled(Android.Content.Context context, string packageName) {
            // GetPackageInfo throws when the package is absent. Every exception, not only
            // NameNotFound, is reported as not installed.
            try {
                context.PackageManager.GetPackageInfo(packageName, 0);
            }
            catch (PackageManager.NameNotFoundException) {
                return false;
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        public static ISpannable GetItalicText(string text) {
			var spannable = new SpannableString(text);
			// The span covers the whole text. InclusiveInclusive makes characters later inserted
			// at either edge italic too, and an empty string gives a zero-length span.
			spannable.SetSpan(
				new StyleSpan(TypefaceStyle.Italic),
				0,
				text.Length,
				SpanTypes.InclusiveInclusive
			);
			return spannable;
		}

		public static bool CheckIfNetworkAvailable(Context context) {
            if (context == null) {
                throw new ArgumentNullException(
                    "DroidUtil::CheckIfNetworkConnection:: A null context is passed in!  Don't do that!");
            }
            var manager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            NetworkInfo networkInfo = manager.ActiveNetworkInfo;
			// No active network, or one that is not yet connected, counts as offline.
			bool haveConnection = networkInfo != null && networkInfo.IsConnected;

            if (!haveConnection)
            {
                // Side effect: an alert is shown through the context viewed as an
                // IContextProvider, with DieOnException handling the dialog task, before false is
                // returned.
                var contextProvider = new PlatformBinding<Core.Html.IContextProvider>(context as Core.Html.IContextProvider);
                ExceptionSupport.DieOnException(contextProvider.AlertDialog(Vernacular.Catalog.GetString("Oops!"), Vernacular.Catalog.GetString("There was a problem connecting network, please try again!")));
                return false;
            }
            return true;
        }

	}




}
