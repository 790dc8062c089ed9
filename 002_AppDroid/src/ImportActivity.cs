/*
 * Imports chat data from an export file into a stored feed and then opens that feed. OnCreate
 * shows a splash view and then takes one of two paths. With a feed URI extra, it imports at once,
 * using the URI's last path segment as the feed identifier. Without one, it starts a group picker,
 * stores the picked result in OnActivityResult and imports it in the following OnResume.
 * ImportData runs Exporter.ImportFeedAsync on a background task, shows progress in a dialog, shows
 * errors as alerts and finishes the activity in every case. ImportCommand lists .omz files in the
 * download folder, lets the user choose one and launches this activity with that file and the
 * feed's URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Core;
using Core.AppModel;
using Core.Html;
using Core.Messaging;
using Core.Screens;

namespace App.Droid
{
	/// <summary>
	/// Because these configuration changes are handled in place, the activity is not recreated, so
	/// OnCreate does not rerun and start the import or the picker again.
	/// </summary>
	[Activity (Label = "@string/Import", Icon="@drawable/ic_launcher", ConfigurationChanges=Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenLayout | Android.Content.PM.ConfigChanges.ScreenSize)]			
	public class ImportActivity : BaseSherlockHtmlProviderActivity, IContextProvider
	{
		/// <summary>
		/// Request code for the group picker. OnActivityResult ignores results that carry any other
		/// code.
		/// </summary>
		private const int RequestPickGroup = 1337;
        /// <summary>
        /// Holds the picker result between OnActivityResult and OnResume. It is cleared after use
        /// so that a later resume does not import a second time.
        /// </summary>
        private Intent _ResultIntent;

        /// <summary>
        /// Passed to the splash view. Its OnStart, OnStop and OnDestroyView calls follow the
        /// activity lifecycle below.
        /// </summary>
        private OmletBitmapTracker _Tracker;

		#region implemented abstract members of BaseHtmlProviderActivity

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

            _Tracker = new OmletBitmapTracker ();
            SetContentView (OmletLaunchActivity.CreateSplashScreenView (_Tracker, this));

            // With the feed URI extra, its last path segment becomes the identifier passed to
            // ImportData. Without it, the user must pick a group first.
            if (Intent.Extras != null && Intent.Extras.GetString("zaldaria.intent.extra.FEED_URI") != null) {
                var path = Android.Net.Uri.Parse(Intent.Extras.GetString("zaldaria.intent.extra.FEED_URI")).LastPathSegment;
                ImportData(path);
            } else {
                var intent = new Intent(Intent.ActionPick);
                intent.SetType ("vnd.zaldaria/group");
                StartActivityForResult(intent, RequestPickGroup);
            }
		}

        protected override void OnDestroy ()
        {
            _Tracker.OnDestroyView ();
            base.OnDestroy ();
        }

        protected override void OnStart ()
        {
            base.OnStart ();
            _Tracker.OnStart ();
        }

        protected override void OnStop ()
        {
            base.OnStop ();
            _Tracker.OnStop ();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The import is deferred to here rather than run inside OnActivityResult, because
            // OnResume follows OnActivityResult when the activity returns from the picker.
            if(_ResultIntent != null)
            {
                var path = _ResultIntent.Data.LastPathSegment;

                ImportData(path);
                _ResultIntent = null;
            }
        }

        protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RequestPickGroup) {
                if (resultCode == Result.Ok) {
                    _ResultIntent = data;
                } else {
                    // A cancelled pick ends the activity with nothing imported.
                    Finish();
                }
            }
        }

        /// <summary>
        /// async void: every exception is caught here, since there is no caller to
        /// catch it. The screen stays on for the whole import.
        /// </summary>
        async void ImportData (string feedIdentifier)
        {
            Window.AddFlags (Android.Views.WindowManagerFlags.KeepScreenOn);

            var progress_dialog = ProgressDialog.Show (this, string.Empty, "Preparing to import...");
            // Progress<string> raises ProgressChanged on the context it was created in, so the
            // dialog text is updated on the UI thread even though the import reports from a pool
            // thread.
            var progress = new Progress<string>();
            progress.ProgressChanged += (object sender, string s) => {
                progress_dialog.SetMessage(s);
            };

            Task alert_dialog = null;
            try {
                // The stream opener is passed as a delegate, so Exporter opens the content stream
                // from Intent.Data only when it needs it.
                await Task.Run(() => Exporter.ImportFeedAsync(feedIdentifier, 
                    () => ContentResolver.OpenInputStream(Intent.Data), 
                    progress));
                Toast.MakeText (this, "Import completed", ToastLength.Short).Show ();

                // After a successful import, the feed is read back by the same identifier and
                // opened with an ActionView intent restricted to this package.
                var feed = global::Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(feedIdentifier));
                var uri = OSMContentProvider.UriForFeed(feed.Id);
                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, "vnd.zaldaria/group");
                intent.SetPackage(PackageName);
                StartActivity(intent);
            } catch (Exporter.MissingIdentityMapException) {
                alert_dialog = PlatformTasks.AlertDialog (this, "Error", "You did not put the identity mapping JSON in the OMZ file.");
            } catch (Exporter.AlreadyImportedException) {
                alert_dialog = PlatformTasks.AlertDialog (this, "Error", "This data was already imported. You must delete the chat you imported it into or clear the data of Omlet");
            } catch (Exception e) {
                // Any other failure is shown to the user, and the screen flag, dialog
                // and Finish below still run.
                alert_dialog = PlatformTasks.AlertDialog (this, "Error", e.Message);
            }

            // Reached after success and after every caught error, so the screen flag is cleared
            // and the dialog dismissed in both cases.
            Window.ClearFlags (Android.Views.WindowManagerFlags.KeepScreenOn);

            progress_dialog.Dismiss ();
            // Awaiting the alert keeps the activity alive until the user closes it, and Finish
            // runs only after that.
            if (alert_dialog != null) {
                await alert_dialog;
            }

            Finish ();
        }

		#endregion

        /// <summary>
        /// A listing failure, an empty list or a cancelled choice each returns without launching
        /// anything; the first two also show an alert. The chosen index selects the file path, and
        /// the launch runs through DispatchAdapter with context cast to Activity and to Context.
        /// </summary>
        public static async Task ImportCommand(IContextProvider context, string feedKey, string command)
        {
            var feed = global::Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(feedKey));
            var omzs = new List<string>();
            try
            {
                // Only files ending in .omz, in any letter case, are offered. For example,
                // chat.OMZ is listed.
                omzs = Directory.EnumerateFiles("/sdcard/Download").Where(x => x.EndsWith(".omz", StringComparison.OrdinalIgnoreCase)).ToList();
            }
            catch(Exception)
            {
                PlatformTasks.AlertDialog(context, "Error", "Unable to list /sdcard/Download");
                return;
            }
            if(omzs.Count == 0)
            {
                PlatformTasks.AlertDialog(context, "Error", "No .omz files found in /sdcard/Download");
                return;
            }
            int result;
            try
            {
                // Only file names are shown, but the returned index maps back to the full path in
                // omzs because both sequences keep the same order.
                result = await PlatformTasks.OptionsSelection(context, "Import Chat Data", omzs.Select(Path.GetFileName).ToArray());
            }
            catch(OperationCanceledException)
            {
                return;
            }
            new DispatchAdapter().Invoke(() => {
                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(global::Android.Net.Uri.FromFile(new Java.IO.File(omzs[result])), "application/octet-stream");
                intent.SetPackage(((Activity)context).PackageName);
                intent.SetComponent(new Android.Content.ComponentName((Android.Content.Context)context, Java.Lang.Class.FromType(typeof(ImportActivity))));
                // The feed URI extra makes OnCreate import straight into this feed instead of
                // opening the picker.
                intent.PutExtra("zaldaria.intent.extra.FEED_URI", OSMContentProvider.UriForFeed(feed.Id).ToString());
                ((Activity)context).StartActivity(intent);
            });
        }
	}
}
