namespace App.Droid
{
	using Android.App;
	using Android.Content;
	using Android.OS;
	using Android.Views;
	using Android.Widget;
	using Core;
	using Core.Html;
	using Core.Model;
    using System;
	using System.Linq;
	using System.Text;
	using System.Threading;
    using System.Threading.Tasks;
	using Vernacular;

    
    /// <summary>
    /// This is the launcher activity for the android executable. It's run first, and then is responsible for 
    /// redirecting the user depending on whether we think they've signed into their identity
    /// and whether or not they've completed first identity.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, Theme = "@style/Theme.Styled.Solid")]
        [IntentFilter(new[] { Android.Content.Intent.ActionView },
            Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
            DataScheme="omlet", DataHost="feed", DataPathPrefix="/join/")]
        [IntentFilter(new[] { Android.Content.Intent.ActionView },
            Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
            DataScheme="omlet", DataHost="addMe")]
        [IntentFilter(new[] { Android.Content.Intent.ActionView },
            Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
            DataScheme="omlet", DataHost="item", DataPath="/add")]
        public class OmletLaunchActivity : Activity, IContextProvider
	{
        // Loads the splash bitmaps; OnStart, OnStop and OnDestroy forward the lifecycle to it, so
        // it must exist before the first of these runs.
        private OmletBitmapTracker _Tracker;
        // Static, so it lasts for the whole process and not just one activity instance. DoLaunch
        // sets it just before opening the home or arcade screen.
        private static bool _SkipNextTime;
        // Set in OnDestroy and checked by DoLaunch after its awaits, because the activity can be
        // destroyed while those awaits are still pending.
        public bool IsDestroyed { get; set; }
        public OmletLaunchActivity()
        {
        }

        public const string ExtraQuitAfterFirstIdentity = "QuitAfterFirstIdentity";
        public const string ExtraQuickSignup = "QuickSignup";        
        // Created in OnCreate and cancelled in OnDestroy; DoLaunch reads its token so it stops
        // after migration if the activity has gone.
        private System.Threading.CancellationTokenSource _ActivityCancellationSource;
        private const int REQUEST_OMLET_ID = 676;

        protected override void OnCreate(Android.OS.Bundle bundle)
		{
            OmletStopwatch.DumpTime("OmletLaunchActivity.OnCreate");
			base.OnCreate(bundle);
            
			_Tracker = new OmletBitmapTracker();
            _ActivityCancellationSource = new CancellationTokenSource();
			var showGames = Intent.GetBooleanExtra("ShowGames", false);
			if (_SkipNextTime && Intent.Action == Android.Content.Intent.ActionMain)
			{
                if (showGames)
				{
					GA.TrackEvent(GA.Category.ArcadeFeature, GA.Action.ArcadeClickOmletArcadeIcon, "From Omlet Arcade Icon");
					LaunchArcadeScreen();
				}
                else
				{
					LaunchHomeScreen();
				}
				return;
			}
						
            if (showGames)
			{
				// The ShowGames extra picks the arcade splash over the default icon splash. The
				// same extra later picks the arcade screen over the home screen.
				SetContentView(CreateArcadeSplashScreenView(_Tracker, this));
			}
			else
			{
				SetContentView(CreateSplashScreenView(_Tracker, this));	
			}
            // When the dialog is shown, launching is left to the three callbacks passed in
            // (finish, launch, or open the legal screen). DoLaunch only runs here directly when no
            // dialog was shown.
            if (!CTAUtil.TryShowCTADialog(this, () => Finish(), () => DoLaunch(), () => ShowLegal()))
            {
                DoLaunch();
                OmletStopwatch.DumpTime("OmletLaunchActivity.OnCreate end");
            }
		}

		protected override void OnDestroy()
		{
            // Cancel before setting IsDestroyed and tearing down the tracker, so a DoLaunch still
            // waiting on migration sees the cancellation and returns.
            _ActivityCancellationSource.Cancel();
            IsDestroyed = true;
			_Tracker.OnDestroyView();
			base.OnDestroy();
		}

		protected override void OnStart()
		{
			base.OnStart();
			_Tracker.OnStart();
		}

		protected override void OnStop()
		{
			base.OnStop();
			_Tracker.OnStop();
		}
        private void ShowLegal()
        {
            StartActivity(new Intent(this, typeof(LegalUserPrivacyActivity)));
        }
        // Async void, so callers cannot await it. The order of steps matters: the crash handler is
        // registered first, then app startup and migration must finish before any database or
        // preference check.
        async void DoLaunch()
        {
            OmletStopwatch.DumpTime("OmletLaunchActivity.Launch");
            BaseActivityCore.RegisterCrashHandlerIfNecessary(this);
			var ct = _ActivityCancellationSource.Token;
            await AppSupport.StartupApplicationTask;
            await MigrationUtils.BlockForMigration(this, ct);
            // Cancellation covers teardown during the awaits; the IsDestroyed check below also
            // logs the case.
            if (ct.IsCancellationRequested)
                return;

            OmletStopwatch.DumpTime("StartupApplicationTask successfully awaited");
            if (IsDestroyed)
            {
                Logger.WriteLine("SEVERE: OmletLaunchActivity destroyed before launch!!");
                return;
            }

            // Both link kinds are stored on OmletApp before the sign-in check, so a link still
            // reaches the app when the user is first sent to signup or profile creation. OpenFeed
            // and addContact clear these fields when they handle the link here.
            if (Intent.Action == Android.Content.Intent.ActionView && Intent.Data.ToString().StartsWith("omlet://feed/join", StringComparison.OrdinalIgnoreCase))
            {
                OmletApp.PendingIntentJoinFeed = Intent.DataString;
            }

            if (Intent.Action == Android.Content.Intent.ActionView && Intent.Data.ToString().StartsWith("omlet://addMe", StringComparison.OrdinalIgnoreCase))
            {
                OmletApp.PendingIntentAddContact = Intent.DataString;
            }

            // A user counts as signed in only when the database exists and either the cached or
            // the uncached identity check passes. In every other case the user goes to
            // SignupActivity.
            if (DatabaseHelpers.DatabaseExists && (AppSupport.Shared.HasIdentifiedUser || AppSupport.Shared.HasIdentifiedUserUncached))
            {
                UpdateReceiverUtils.EnableReceivers();
                var preferences = AppPreferences.Load();
                var bFirstIdentity = preferences.Get<bool>("FirstIdentityRun", false);
                // FirstIdentityRun is false (or missing) until profile creation has finished, so a
                // signed-in user without a profile is sent to CreateProfileActivity.
                if (!bFirstIdentity)
                {

                    Logger.WriteLine("Profile not yet created, launching FirstIdentity...");
                    var i = new Intent(this, typeof(CreateProfileActivity));
                    // The quit-after-first-identity request is passed on to the next activity so
                    // it still applies after this launcher finishes.
                    if (this.Intent.GetBooleanExtra(ExtraQuitAfterFirstIdentity, false))
                        i.PutExtra(ExtraQuitAfterFirstIdentity, true);
                    OmletStopwatch.DumpTime("Start FirstIdentityActivity");
                    StartActivity(i);
                    OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
                    Finish();
                }
                else
                {
                    if (!preferences.Get<bool>("u", false))
                    {
                        // Reloads the preferences to edit them; the value read on the line above
                        // comes from the copy loaded earlier.
                        AppPreferences.Load().Edit().Set("u", true).Save();
                    }
                    if (preferences.Get<Boolean>("ScreenshotShareNotification", false))
                    {
                        StartService(new Intent(this, typeof(ScreenshotObserverService)));
                    }
                    // The three link kinds are checked in this order; any other intent falls
                    // through to the normal home launch.
                    if (this.Intent.Action == Android.Content.Intent.ActionView && Intent.Data.ToString().StartsWith("omlet://feed/join", StringComparison.OrdinalIgnoreCase))
                    {
                        var uri = new Uri(Intent.DataString);
                        OpenFeed(uri);
                    } else if (this.Intent.Action == Android.Content.Intent.ActionView && Intent.Data.ToString().StartsWith("omlet://addMe", StringComparison.OrdinalIgnoreCase))
                    {
                        var uri = new Uri(Intent.DataString);
                        addContact(uri);
                    } else if (this.Intent.Action == Android.Content.Intent.ActionView && Intent.Data.ToString().StartsWith("omlet://item/add", StringComparison.OrdinalIgnoreCase))
                    {
                        var uri = new Uri(Intent.DataString);
                        addItem(uri);
                    } else 
                    {
						// With the quit-after-first-identity extra, this branch only finishes: it
						// sends no notification and opens no home screen.
						if (!this.Intent.GetBooleanExtra(ExtraQuitAfterFirstIdentity, false))
						{
							// The notification is sent on a background task so the launch is not
							// held up; DieOnException is given the task so that failures are not
							// lost.
							ExceptionSupport.DieOnException(Task.Run(() =>
							{
								CloudNotificationViewModel.TrySendNotification();
							}));

                            _SkipNextTime = true;
                            var showGames = Intent.GetBooleanExtra("ShowGames", false);
                            if (showGames)
							{
                                OmletStopwatch.DumpTime("Start FeedListActivity with Games");
								GA.TrackEvent(GA.Category.ArcadeFeature, GA.Action.ArcadeClickOmletArcadeIcon, "From Omlet Arcade Icon");
								LaunchArcadeScreen();
							}
							else
							{
                                OmletStopwatch.DumpTime("Start FeedListActivity");
                                LaunchHomeScreen();
							}
						}
						// Finish also runs on the quit-after-first-identity path, where no next
						// activity was started.
						Finish();
                    }

                }
            }
            else
            {
                
                var i = new Intent(this, typeof(SignupActivity));
                if (this.Intent.GetBooleanExtra(ExtraQuitAfterFirstIdentity, false))
                    i.PutExtra(ExtraQuitAfterFirstIdentity, true);
                // ClearTop clears any activities above an existing SignupActivity instead of
                // stacking a new one on top.
                i.AddFlags(ActivityFlags.ClearTop);
                OmletStopwatch.DumpTime("Start intent");
                StartActivity(i);
                OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
                Finish();
            }
            OmletStopwatch.DumpTime("OmletLaunchActivity.Launch end");
        }
	
        private void LaunchHomeScreen()
        {
			StartActivity(OmletApp.GetHomeActivityType(this));
            OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
            Finish();
        }

		private void LaunchArcadeScreen()
		{
			// Unlike LaunchHomeScreen, this builds an explicit intent with ShowGames set and
			// ActionMain, so the home activity opens its games view.
			var intent = new Intent(this, OmletApp.GetHomeActivityType(this));
			intent.PutExtra("ShowGames", true);
			intent.SetAction(Android.Content.Intent.ActionMain);
			StartActivity(intent);
		    OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
			Finish();
		}

        async void addContact(Uri uri)
        {

            // Clearing the pending field first means the contact is not added a second time from
            // the stored link.
            OmletApp.PendingIntentAddContact = null;
            // OnContactAdded runs whether the add succeeds, faults or is cancelled;
            // IgnoreExceptions covers any failure of the continuation itself.
            ExceptionSupport.IgnoreExceptions( ActionUtility.DoMutualAddContactAsync (uri).ContinueWith(OnContactAdded), true);

        }

        private void addItem(System.Uri uri) 
        {
            // The item is only scheduled for sending; the home screen opens right away without
            // waiting for the result.
            Core.Messaging.Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new Core.Messaging.AddSharedItemHandler() { ShareLink = uri.ToString() }, false);
            LaunchHomeScreen();
        }

		private void OpenFeed(Uri uri)
		{
			OmletApp.PendingIntentJoinFeed = null;
			JoinFeed(uri);
		}

		private async void JoinFeed(Uri uri)
		{
            // The last path segment holds the encoded feed reference; the query string may carry a
            // "pin" parameter.
            var query = uri.Segments[uri.Segments.Length - 1];
            var queryParameters = CommonUtils.ParseQueryString(uri.Query);
            var pins = queryParameters.Where(x => x.Key == "pin").Select(x => x.Value);
            var pin = pins.FirstOrDefault();
            // An empty pin is made null so NewJoinFeedAsync gets either a real pin or none.
            if(string.IsNullOrEmpty(pin))
                pin = null;

            // The exception is carried out of the catch block and handled after it, so the alert
            // can be awaited before the activity finishes.
            var runtimeError = Task.FromResult<Exception>(null);
            try
            {
                // The segment is decoded from Base64 and then read as UTF-8 text. A bad segment
                // throws here and ends up in the same failure alert as a failed join.
                var decoded = Encoding.UTF8.GetString(CommonUtils.FromBase64String(query));
                var feed = await ActionUtility.NewJoinFeedAsync(decoded, pin);
                GA.TrackEvent(GA.Category.Sharing, GA.Action.SharingFeedLinkJoin);
                RunOnUiThread(() =>
                                  {
                                      var feedIntent = new Intent(this, typeof (FeedActivity));
                                      feedIntent.PutExtra("zaldaria.intent.extra.FEED_ID", feed.Id);
                                      OmletStopwatch.DumpTime("Start feedIntent");
                                      StartActivity(feedIntent);
                                      Finish();
                                  });
            }
            catch(Exception ex)
            {
                runtimeError = Task.FromResult(ex);
            }


            // runtimeError is already complete, so this await returns at once with null on success
            // or with the caught exception.
            var exception = await runtimeError;
            if(exception != null)
            {
                Logger.WriteLine("Failed to join chat: {0}", exception);
                var dismissed = PlatformTasks.AlertDialog(this, Catalog.GetString("Oops!"), Catalog.GetString("Sorry, there was a problem joining this chat."));
                await dismissed;
                Finish();
            }

        }

		public static View CreateSplashScreenView(OmletBitmapTracker tracker, Activity activity)
		{
			var v = new LinearLayout(activity);
			v.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			v.SetBackgroundColor(new Android.Graphics.Color(46, 172, 212));
			v.SetGravity(GravityFlags.Center);

			var image = new ImageView(activity);

			var screenSize = PlatformUtils.ScreenRect;
			// The icon is the smallest of three sizes: 3/5 of the screen width, 400 scaled by
			// density divided by 1.5, and 3/5 of the screen height, each multiplied by density.
			// For example, with width 400, height 700 and density 2, these are 480, about 533 and
			// 840, so the icon is 480 pixels square.
			var iconSize = (int)Math.Min(Math.Min(screenSize.Width * PlatformUtils.ScreenDensity * 3 / 5, 400 * PlatformUtils.ScreenDensity / 1.5), screenSize.Height * PlatformUtils.ScreenDensity * 3 / 5);

			image.SetScaleType(ImageView.ScaleType.FitCenter);
			var layoutParams = new LinearLayout.LayoutParams(iconSize, iconSize);
			layoutParams.Gravity = GravityFlags.Center;
			image.LayoutParameters = layoutParams;

            // The first callback sets the loaded bitmap and returns true; the second clears the
            // image view when the tracker releases the bitmap.
            tracker.GetBitmapFromResource(activity, Resource.Drawable.welcome_omlet, iconSize, CancellationToken.None, (b, initial) =>
			{
				image.SetImageBitmap(b);
				return true;
			  }, 
			()=>
			{
				image.SetImageBitmap(null);
			});
			v.AddView(image);

			return v;
		}


		public static View CreateArcadeSplashScreenView(OmletBitmapTracker tracker, Activity activity)
		{
			var inflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
			// Inflated with no parent, since OnCreate passes the view straight to SetContentView.
			var view = inflater.Inflate(Resource.Layout.screen_splash_arcade, null);
			var typeface = Android.Graphics.Typeface.CreateFromAsset(activity.Assets, "Shared/Fonts/PoetsenOne.ttf");

			var tvTitle = view.FindViewById<TextView>(Resource.Id.tvStartScreenTitle);
			tvTitle.Text = Catalog.GetString("Omlet Game Arcade");
			tvTitle.Typeface = typeface;

			var tvVersion = view.FindViewById<TextView>(Resource.Id.tvStartVersion);
            tvVersion.Text = Catalog.GetString("Beta 1.0");

			return view;
		}
        
        // Runs as the continuation of the mutual add. On success it opens the contact's profile.
        // On a fault or cancellation it logs the error and shows an alert, and the activity
        // finishes only after the alert is dismissed.
        void OnContactAdded(Task<Identity> t)
        {
            if(!t.IsCanceled && !t.IsFaulted)
            {
                var intent = new Intent(this, typeof(UserProfileActivity));
                intent.PutExtra("Contact.Id", t.Result.Id);
                StartActivity(intent);
                Finish();
            }
            else
            {
                Logger.WriteLine("Failed to add contact: {0}", t.Exception);
                PlatformTasks.AlertDialog(this, Catalog.GetString("Uh Oh"), Catalog.GetString("There was a problem trying to add that contact...")).ContinueWith(dismissed => Finish());
            }
        }
	}
}
