/*
 * Shows a splash view, waits until the app knows whether a signed-in user exists, and then either
 * runs a single signup attempt or forwards its own intent to the activity that really handles it.
 * OnResume makes the decision. A cached account starts forwarding at once. Otherwise a background
 * task waits for the database, then hops back to the UI thread to choose between signup and
 * forwarding. Two flags, kept across recreation, limit signup to one attempt and forwarding to one
 * launch, and subclasses may preset RealActivityType to skip the action-based mapping.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Content.Res;
using Android.Widget;
using Android.Net;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Util;

namespace App.Droid
{
	/// <summary>
	/// A proxy activity to handle the case wherein a user tries to send content
	/// to Omlet but has not yet signed up.
	/// </summary>
	/// <remarks>
	/// Because the signup flow relies on a resume handler in OmletApp, but OmletApp
	/// will not be ready to create the views used for the signup handler, we relied on some
	/// hacky timeout stuff to ensure we show the signup flow early enough.  This seemed to cause
	/// freakout cases when the timing was wrong.  Instead, we use this proxy activity which
	/// dispatches to the appropriate place.
	/// </remarks>
	[Activity(
		Label = "@string/app_name",
		Theme = "@style/Theme.Styled.Solid"
    )]
    [IntentFilter(new[] { "zaldaria.intent.action.BRARIBEX_SEND" },
        Categories = new[] { Intent.CategoryDefault },
		DataMimeType = "text/plain")]
    [IntentFilter(new[] { "zaldaria.intent.action.BRARIBEX_SEND" },
        Categories = new[] { Intent.CategoryDefault },
		DataMimeType = "image/*")]
    [IntentFilter(new[] { "zaldaria.intent.action.BRARIBEX_SEND_MULTIPLE" },
        Categories = new[] { Intent.CategoryDefault },
		DataMimeType = "image/*")]
    [IntentFilter(new[] { "zaldaria.intent.action.BRARIBEX_SEND" },
        Categories = new[] { Intent.CategoryDefault },
		DataMimeType = "*/*")]
    [IntentFilter(new[] { Intent.ActionSend },
        Categories = new[] { Intent.CategoryDefault },
		DataMimeType = "text/plain")]
    [IntentFilter(new[] { Intent.ActionSend },
        Categories = new[] { Intent.CategoryDefault },
		DataMimeType = "*/*")]
    [IntentFilter(new[] { Intent.ActionSend },
        Categories = new[] { Intent.CategoryDefault },
		DataMimeType = "image/*")]
    [IntentFilter(new[] { Intent.ActionSendMultiple },
        Categories = new[] { Intent.CategoryDefault },
		DataMimeType = "image/*")]
    [IntentFilter(new[] { Intent.ActionSendMultiple },
        Categories = new[] { Intent.CategoryDefault },
		DataMimeType = "*/*")]
    [IntentFilter(new[] { "zaldaria.intent.action.SIGNUP" },
                  Categories = new[] { Intent.CategoryDefault })]
	[IntentFilter(new[] { Intent.ActionPick },
		Categories = new[] { Intent.CategoryDefault },
		DataMimeType = "vnd.zaldaria/identity")]
	[IntentFilter(new[] { "zaldaria.intent.action.PICK_MULTIPLE_CONTACTS" },
		Categories = new[] { Intent.CategoryDefault })]
	[IntentFilter(new[] { Intent.ActionPick },
		Categories = new[] { Intent.CategoryDefault },
		DataMimeType= "vnd.zaldaria/group")]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "omlet",
        DataHost = "addAccount")]
    [MetaData("android.service.chooser.chooser_target_service",
		Value = "zaldaria.omlet.DirectShareService")]
	public class ApiProxyActivity : Activity
	{	
		// _SignupWasRequired is written by the background task and read in the UI callback. The
		// other two flags are restored in OnCreate, so a recreated activity neither repeats the
		// signup launch nor forwards twice.
		private bool _SignupWasRequired, _SignupWasAttempted, _StartedRealActivity;

        // Target activity class. When it is left null, StartRealActivity picks one from the intent
        // action and type. If it is still null after that, the intent is dropped.
        protected Type RealActivityType;
		// True means the target is started and this activity finishes at once instead of waiting
		// for a result; it is set for send intents.
		protected bool NoActivityResult;
		OmletBitmapTracker _Tracker;

		public ApiProxyActivity()
		{
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			Title = Vernacular.Catalog.GetString("Omlet Chat");
			_Tracker = new OmletBitmapTracker();
            // The splash view stays up while the account check runs, so the screen is not blank
            // before forwarding is decided.
            SetContentView(OmletLaunchActivity.CreateSplashScreenView(_Tracker, this));

            if (savedInstanceState != null) {

				_SignupWasAttempted = savedInstanceState.GetBoolean("attempted");
				_StartedRealActivity = savedInstanceState.GetBoolean("started");
			}
		}

		protected override void OnStart() {
			base.OnStart();
			_Tracker.OnStart();
		}

		protected override void OnStop() {
			base.OnStop();
			_Tracker.OnStop();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_Tracker.OnDestroyView();
		}

        protected override void OnResume()
		{
			base.OnResume();
            // Fast path: once the core is initialized and the account is cached, no database wait
            // is needed.
            if (Core.AppSupport.IsInitialized && Core.AppSupport.Shared.MyAccountCached != null) {
                StartRealActivity();
            }
            else {
				// CheckSignupRequired blocks on database creation, so it runs off the UI thread.
				// The IsDestroyed checks here and after the dispatch skip the work if the activity
				// went away in the meantime.
				Task.Run(() => {
					if(IsDestroyed)
						return;
					_SignupWasRequired = CheckSignupRequired();
					// Dialogs and activity launches must happen on the UI thread, hence the
					// dispatch back.
					new Core.DispatchAdapter().Invoke(() => {
						if(IsDestroyed)
							return;
						if (_SignupWasRequired) {
							// ResumeWithSignup is passed as the continue callback and
							// OnCTADeclined finishes the activity. When TryShowCTADialog returns
							// false, signup begins straight away.
							if (!CTAUtil.TryShowCTADialog(this, OnCTADeclined, ResumeWithSignup, OnCTALegal)) {
								ResumeWithSignup();
							}
                        }
						else {
						    StartRealActivity();
						}
					});
				});
			}
		}

		private void OnCTADeclined() {
			Finish();
		}

		private void OnCTALegal() {
			StartActivity(new Intent(this, typeof(LegalUserPrivacyActivity)));
		}

		private void ResumeWithSignup()
		{
			// A second pass means the user came back from the signup flow still without an
			// identified user, so the activity finishes instead of looping into signup again.
			if (_SignupWasAttempted) {
				Finish();
			}
			else {
				_SignupWasAttempted = true;
				Core.Logger.WriteLine("-- No account registered, launching signup flow");

				// A partner-specific version of Omlet does not have a setup process, and thus no OmletLaunchActivity,
				// so we special-case this to dispatch preemptively.
				var specialFeature = (Intent.GetStringExtra("zaldaria.intent.extra.FEATURE") ?? "").ToLower();
				// With that feature and the SIGNUP action, StartRealActivity maps straight to
				// SignupActivity, skipping the launch screen.
				if (specialFeature == "briveria-sms" && Intent.Action == "zaldaria.intent.action.SIGNUP") {
                    StartRealActivity();
				}
				else {
                    var intent = new Intent(this, typeof(OmletLaunchActivity));
                    intent.PutExtra("QuickSignup", true);
					intent.PutExtra("QuitAfterFirstIdentity", true);
					StartActivity(intent);
					// Passing zero for both animations suppresses the transition from the splash
					// to the launch screen.
					OverridePendingTransition(0, 0);
				}
			}
		}

		// Only targets started with StartActivityForResult report here. Their result code and data
		// are passed unchanged to whoever started this activity, which then closes.
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
			SetResult(resultCode, data);
			Finish();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			outState.PutBoolean("required", _SignupWasRequired);
			outState.PutBoolean("attempted", _SignupWasAttempted);
			outState.PutBoolean("started", _StartedRealActivity);
		}

		private bool CheckSignupRequired()
		{
			// Blocks the calling thread until the database exists, since HasIdentifiedUser depends
			// on it.
			Core.Model.DatabaseHelpers.DatabaseCreationTask.Wait();
			return !Core.AppSupport.Shared.HasIdentifiedUser;
		}

        private void StartRealActivity() {

            // Guards against a double launch, for example OnResume running again after the dialog
            // or after recreation.
            if (_StartedRealActivity) {
                return;
			}

            _StartedRealActivity = true;

            string action = Intent.Action;
			string type = Intent.Type;
			// -1 marks an absent feed id.
			long chatHead = Intent.GetLongExtra("zaldaria.intent.extra.FEED_ID", -1);

			// ATTENTION: This was coded to send content directly to the chat associated with
			// the sharing shortcut selected by the user (the original design partner request),
			// but if we want to get the item to one of N chats, we'll need another way to send an
			// intent with more information.
			if (action == Intent.ActionSend && chatHead != -1) {
				// Direct share: ACTION_SEND with feed id 42 sends the shared content to feed 42,
				// opens that feed and finishes without showing any picker.
				SendContentActivity.SendContentFromIntent(this, Intent, chatHead, null);
                StartActivity(OmletApp.GetFeedIntent(this, chatHead));
				Finish();
				return;
			}

			// Skipped when a subclass preset the type, as ContactProfileActivity does.
			if (RealActivityType == null) {
                // Matches VIEW intents whose data host is addAccount, coming from the browsable
                // filter.
                if (action == Intent.ActionView && Intent.Data != null && Intent.Data.Host == "addAccount") {
                    RealActivityType = typeof(LookupFriendActivity);
                }
                else if (action == "zaldaria.intent.action.SIGNUP") {
                    RealActivityType = typeof(SignupActivity);
                }
                else if (action == "zaldaria.intent.action.PICK_MULTIPLE_CONTACTS" || (action == Intent.ActionPick && type == "vnd.zaldaria/identity")) {
					RealActivityType = typeof(PickIdentityActivity);
				}
				else if (action == Intent.ActionPick && type == "vnd.zaldaria/group") {
					RealActivityType = typeof(GroupPickerActivity);
                }
				else {
					bool sendIntent;
					// A case-insensitive prefix match, so both BRARIBEX_SEND and
					// BRARIBEX_SEND_MULTIPLE count as send intents.
					if (action != null && action.StartsWith("zaldaria.intent.action.BRARIBEX_SEND", StringComparison.OrdinalIgnoreCase)) {
						sendIntent = true;
					}
					else if (action == Intent.ActionSend || action == Intent.ActionSendMultiple) {
						sendIntent = true;
					}
					else {
						sendIntent = false;
					}
					
					if (sendIntent) {
						RealActivityType = typeof(SendContentActivity);
						NoActivityResult = true;
					}
					else {
						// Any other action, including null, leaves no target; the code below then
						// logs a warning and finishes.
						RealActivityType = null;
					}
				}
			}
				
			if (RealActivityType == null) {
				Core.Logger.WriteLine("WARNING: no activity found to handle intent action {0}", action);
				Finish();
			}
			else {
				// Copying the incoming intent keeps its action, data, type and extras, so the
				// target sees the same request.
				var intent = new Intent(Intent);
				intent.SetClass(this, RealActivityType);

				if (NoActivityResult) {
					StartActivity(intent);
					Finish();
				}
				else {
					// The copied flags may include FORWARD_RESULT from the original caller, and
					// Android rejects that flag when a result is also requested. Clearing it lets
					// OnActivityResult relay the result instead.
					intent.SetFlags(intent.Flags & ~(ActivityFlags.ForwardResult));
					StartActivityForResult(intent, 0);
				}
			}
		}
	}
}
