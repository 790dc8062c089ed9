/*
 * Shows a screen the user cannot leave with Back, which downloads a new APK from a fixed URL into
 * app storage, shows progress, and then opens the system package installer. The download task and
 * the current activity are held in static fields. A recreated activity therefore reuses a running
 * download, and callbacks always reach the newest instance through _Current. The success and
 * failure continuations run on the UI thread: success enables Install and starts installing at
 * once, while failure turns the button into Retry.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;

namespace App.Droid
{
	[Activity(Label = "Update Required")]
	public class UpdateActivity : Activity
	{
		TextView _TextView;
		ProgressBar _Progress;
		Button _Button;

		/// <summary>
		/// Static so it outlives the activity instance that started it.
		/// </summary>
		static Task<string> _DownloadTask;

		static UpdateActivity _Current;

		const string LATEST_APK = "https://updates.example/app-Aligned.apk";

		const string UPDATE_APK = "update.apk";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// Set before KickOffDownload so progress and continuations update this instance rather
			// than a destroyed one.
			_Current = this;
			Title = Vernacular.Catalog.GetString("Update Required");

			var layout = new LinearLayout(this) { Orientation = Orientation.Vertical };

			_TextView = new TextView(this) {
				Text = Vernacular.Catalog.GetString("An update is required, please wait while it downloads"),
				LayoutParameters = new LinearLayout.LayoutParams(
					ViewGroup.LayoutParams.WrapContent,
					ViewGroup.LayoutParams.WrapContent,
					6) { Gravity = GravityFlags.Center }
			};
			layout.AddView(_TextView);

			_Progress = new ProgressBar(
				this, null, global::Android.Resource.Attribute.ProgressBarStyleHorizontal
			) {
				Indeterminate = false,
				LayoutParameters = new LinearLayout.LayoutParams(
					ViewGroup.LayoutParams.FillParent,
					ViewGroup.LayoutParams.WrapContent,
					4) { Gravity = GravityFlags.Center },
				Progress = 0
			};
			layout.AddView(_Progress);

			_Button = new Button(this) {
				Text = Vernacular.Catalog.GetString("Install"),
				Enabled = false,
				LayoutParameters = new LinearLayout.LayoutParams(
					ViewGroup.LayoutParams.WrapContent,
					ViewGroup.LayoutParams.WrapContent,
					3) { Gravity = GravityFlags.Center }
			};
			_Button.Click += ButtonOnClick;
			layout.AddView(_Button);

			this.SetContentView(layout);
			KickOffDownload();
		}

		private void ButtonOnClick(object sender, EventArgs eventArgs)
		{
			// The one button acts as Retry after a failed download and as Install after a
			// successful one.
			if (_DownloadTask.Exception != null) {
				// Restart download.
				_DownloadTask = null;
				KickOffDownload();
				return;
			}

			InstallApk();
		}

		void InstallApk()
		{
			var installIntent = new Intent(Intent.ActionView);
			installIntent.SetDataAndType(
				Android.Net.Uri.FromFile(new Java.IO.File(_DownloadTask.Result)),
				"application/vnd.android.package-archive"
			);
			installIntent.PutExtra("android.intent.extra.NOT_UNKNOWN_SOURCE", true);
			installIntent.PutExtra("android.intent.extra.ALLOW_REPLACE", true);

			// Launch the package installer to upgrade the application.
			StartActivityForResult(installIntent, 1337);
		}

		private void KickOffDownload()
		{
			// A running download is left alone, and a failed one only shows Retry. A finished
			// successful task falls through and starts a fresh download.
			if (_DownloadTask != null) {
				if (!_DownloadTask.IsCompleted) {
					return;
				}

				if (_DownloadTask.Exception != null) {
					_Button.Text = Vernacular.Catalog.GetString("Retry");
					_Button.Enabled = true;
					return;
				}
			}
			_Button.Enabled = false;

			// Start separate tasks to allow retrying after exception.
			_DownloadTask = OSMTask.Factory
				.StartNew(DownloadApk);
			// Exactly one of these two continuations runs; NotOnRanToCompletion covers both
			// faulted and cancelled tasks.
			_DownloadTask.ContinueWith(
				t => _Current.EnableInstall(t), CancellationToken.None,
				TaskContinuationOptions.OnlyOnRanToCompletion,
				TaskScheduler.FromCurrentSynchronizationContext()
			);
			_DownloadTask.ContinueWith(
				t => _Current.EnableRetry(t), CancellationToken.None,
				TaskContinuationOptions.NotOnRanToCompletion,
				TaskScheduler.FromCurrentSynchronizationContext()
			);
		}

		private String DownloadApk()
		{
			var request = WebRequest.Create(LATEST_APK);

			// WorldReadable lets the installer, running in another process, read the file from
			// private storage.
			using (var file = OpenFileOutput(UPDATE_APK, FileCreationMode.WorldReadable)) {
				using (var response = request.GetResponse())
				using (var responseStream = response.GetResponseStream()) {
					var bytes = new byte[64 * 1024];
					var received = 0;
					while (true) {
						var read = responseStream.Read(bytes, 0, bytes.Length);
						file.Write(bytes, 0, read);
						received += read;
						// For example, 32768 of 131072 bytes received gives 25; the 100L keeps the
						// multiplication in long arithmetic.
						var progress = (int)(100L * received / response.ContentLength);
						// Progress is posted through DispatchAdapter because this loop runs on a
						// background task.
						new DispatchAdapter().Invoke(() => {
							_Current.UpdateProgress(progress);
						});

						// The loop ends on a zero-byte read, after the zero-length write and a
						// last progress update.
						if (read == 0) {
							break;
						}
					}
				}
			}

			// This absolute path becomes the task Result, which InstallApk reads.
			return GetFileStreamPath(UPDATE_APK).AbsolutePath;
		}

		private void UpdateProgress(int progress)
		{
			_Progress.Progress = progress;
		}

		private void EnableInstall(Task<String> t)
		{
			_TextView.Text = Vernacular.Catalog.GetString("Download complete");
			_Button.Enabled = true;
			// Installation starts on its own; the button stays enabled so the installer can be
			// opened again.
			InstallApk();
		}

		private void EnableRetry(Task<String> obj)
		{
			Logger.WriteLine("Download failed: {0}", obj.Exception);
			_TextView.Text = Vernacular.Catalog.GetString("Download failed, try again");
			_Button.Enabled = true;
		}

		public override void OnBackPressed() { /* prevent back press */ }
	}
}
