/*
 * Supports the settings screen. Label properties return catalog-translated text. Action methods
 * open PlatformTasks dialogs and continue on the returned tasks to run whatever the user picked.
 * Logout asks for confirmation, shows progress, calls ActionUtility.IntitiateLogout, runs the
 * optional callbacks, then exits the app after an alert. Feedback either composes an email or
 * looks up a feedback identity over RPC, adds it as a contact if needed, and hands its feed id to
 * the caller; QR sign-in decodes a scanned code into a public key and registers it as a device.
 */
namespace Core
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Collections.Generic;
	using System.Globalization;

	using CoreRpc = Gartevia;

	using System.Text;

	using Chaos.NaCl;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	using Core.Html;
	using Core.Model;
	using Core.Messaging;

	public class SettingsViewModel : ViewModel
	{
		/// <summary>
		/// Starts as an empty delegate, so invoking it never needs a null check.
		/// </summary>
		EventHandler Update = (a, b) => {};

		public SettingsViewModel ()
		{
		}

		public bool OwnedGalvorio()
		{
			// The owned identity strings are read inside Storage.Locked; parsing happens
			// afterwards, outside that callback.
			var identities = App.Shared.Storage.Locked (sc => sc.Messaging.Device.OwnedIdentities);
			// True when any owned identity is of the Galvorio type; the China platform check alone
			// is also enough.
			var hasWalletOnDevice = identities.Select (RawIdentity.Parse).FirstOrDefault (ident => ident.Type == RawIdentity.IdentityType.Galvorio) != null;
			return hasWalletOnDevice || PlatformUtils.IsChina;
		}

		/// <summary>
		/// Returns early, doing nothing, when the confirmation is declined or the dialog throws;
		/// otherwise every failure after the progress dialog appears lands in the single catch
		/// below.
		/// </summary>
		public async Task LogOut(IContextProvider ctx, Action completeLogout = null, Action CustomExitAction = null)
		{
			var title = LocalizedLogout;
			var msg = Vernacular.Catalog.GetString ("Log out of Elvora and clear all data only on this device?", "https://translations.example/translation/2014_June_V1/AccountManagementHtmlProvider_188.jpg");
			var neg = Vernacular.Catalog.GetString ("Cancel");
			var pos = LocalizedLogout;

			// A confirmation dialog that throws is treated the same as Cancel.
			try {
				if (!await PlatformTasks.ConfirmationDialog (ctx, title, msg, neg, pos))
					return;
			} catch {
				return;
			}

			// prog is settled with TrySetResult(false) on both the success path and the error
			// path, so the progress dialog is completed either way.
			var prog = PlatformTasks.ProgressDialog (ctx, Vernacular.Catalog.GetString ("Please wait"), Vernacular.Catalog.GetString ("Logging you out...", "https://translations.example/translation/2014_June_V1/AccountManagementHtmlProvider_196.JPG"));

			try {
				// An exception from the logout call, completeLogout or the custom exit action
				// skips the exit alert and goes to the catch, which shows a connection error
				// instead of exiting.
				await ActionUtility.IntitiateLogout(remoteLaunchUnregister: true);

				if (completeLogout != null)
					completeLogout ();

				// A custom exit action runs on the thread pool before the exit alert and app
				// shutdown.
				if (CustomExitAction != null) 
				{
					await Task.Run (CustomExitAction);
				}

				prog.TrySetResult (false);

				// The exit continuation is scheduled on the current synchronization context, so
				// LogOut must run where one exists, or FromCurrentSynchronizationContext throws.
				// The continuation has no options, so the app exits however the alert task ends.
				ExceptionSupport.DieOnException(PlatformTasks.AlertDialog (
				ctx, 
				Vernacular.Catalog.GetString("Exiting"), 
				Vernacular.Catalog.GetString("Elvora will now exit.", "https://translations.example/translation/2014_June_V1/AccountManagementHtmlProvider_214.jpg"))
				.ContinueWith(t2  =>
				{
					PlatformUtils.Exit();
				},
				TaskScheduler.FromCurrentSynchronizationContext()));
			} catch (Exception e) {
				prog.TrySetResult (false);
				Logger.WriteLine ("failed to disable the push on logout: {0}", e);

				ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog (
					ctx, 
					Vernacular.Catalog.GetString("Error logging out", "https://translations.example/translation/2014_June_V1/AccountManagementHtmlProvider_223.jpg"), 
					Vernacular.Catalog.GetString("Please check your internet connection and try again.", "https://translations.example/translation/2014_June_V1/AccountManagementHtmlProvider_224.jpg")), true);
			}

		}

		public void SetLanguage(IContextProvider ctx)
		{
			string optionTitle = Vernacular.Catalog.GetString ("Pick a Language", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_474.jpg");
			var options = new List<string> ();
			// Labels are added in the same order as LanguageManager.SupportedLanguages, so the
			// chosen index maps straight back to a language code.
			foreach (var lang in LanguageManager.SupportedLanguages) {
				CultureInfo t = new CultureInfo (lang);
				// The two Chinese script cultures get fixed labels in place of
				// CultureInfo.NativeName.
				if (t.Name.Equals ("zh-Hans")) {
					options.Add ("简体中文");
				} else if (t.Name.Equals ("zh-Hant")) {
					options.Add ("繁體中文");
				} else {
					options.Add (t.NativeName);
				}
			}
			ExceptionSupport.IgnoreExceptions(
				PlatformTasks.OptionsSelection (
					ctx, 
					optionTitle,
					options.ToArray (), 
					null, 
					null)
			.ContinueWith (t => 
				{
					// Reading t.Result on a canceled task would throw, so a canceled picker leaves
					// the language unchanged.
					if (!t.IsCanceled)
					{
						var lang_code = LanguageManager.SupportedLanguages [t.Result];
						PlatformUtils.UpdateLanguage (ctx, lang_code);
					}
				}), 
			true);
		}

		/// <summary>
		/// On iOS the menu has three entries: QR sign-in, grant and deny access to chat data. On
		/// other platforms it holds only the QR entry, so any selection there starts QR sign-in.
		/// </summary>
		public void ShowDeveloperOptions(IContextProvider ctx, Action startQrSignin)
		{
			var title = Vernacular.Catalog.GetString("Let other apps access chat data?", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_539.jpg");
			var qr = LocalizedQRSignin;
			var grantAccess = Vernacular.Catalog.GetString("Grant access", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_540_2.jpg");
			var denyAccess = Vernacular.Catalog.GetString("Deny access", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_540.jpg");

			string[] options;
			if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS) {
				options = new string[]{qr, grantAccess, denyAccess};
			} else {
				options = new string[]{qr};
			}

			ExceptionSupport.IgnoreExceptions(PlatformTasks.OptionsSelection(ctx, title, options, null, null)
				.ContinueWith(t =>
				{
					if (!t.IsCanceled)
					{
						// The picked label is matched by string equality against the same local
						// strings that built options. For example, on iOS index 2 gives
						// denyAccess.
						var opt = options[t.Result];
						if (opt == qr)
						{
							// Without camera access the QR flow stops without any message.
							if (!PlatformUtils.HasCameraAccess(ctx))
								return;

							startQrSignin();
						}
						else
						{
							// value is true only for the grant entry; the deny entry stores false
							// under the "3pa" preference key, and a toast confirms either setting.
							var value = opt == grantAccess;
							AppPreferences.Load().Edit().Set("3pa", value).Save();

							if (value) {
								PlatformTasks.Toast (ctx, Vernacular.Catalog.GetString ("3rd party apps may access your chat data.", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_546.jpg"), false);
							}
							else
							{
								PlatformTasks.Toast(ctx, Vernacular.Catalog.GetString("3rd party apps cannot access your chat data.", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_548.jpg"), false);
							}
						}
					}
				}), true);
		}

		public void PromptForFeedback(IContextProvider ctx, Action<long> feedHandler)
		{
			// The click is tracked before the menu opens, so it is counted even if the user
			// cancels.
			GA.TrackEvent(GA.Category.UI, GA.Action.FeedbackClicked);

			var options = new []
			{
				Vernacular.Catalog.GetString("Chat with Team Elvora", "This option starts a chat between the user and the Elvora team so that the user can provide feedback ; https://translations.example/translation/2014_June_V1/SidebarHtmlProvider_372.jpg"),
				Vernacular.Catalog.GetString("Email"),
			};
			var optTask = PlatformTasks.OptionsSelection(ctx, 
				Vernacular.Catalog.GetString("Feedback"), 
				options, null, null);
			// The continuation is skipped when the selection is canceled or faulted, so t.Result
			// is read only after a successful pick. Index 0 is the team chat and 1 is email,
			// matching the order of options.
			optTask.ContinueWith(t =>
			{
				switch (t.Result)
				{
				case 0:
					ElvoraFeedback(ctx, feedHandler);
					GA.TrackEvent(GA.Category.UI, GA.Action.FeedbackWithElvoraTeam);
					break;
				case 1:
					EmailFeedback(ctx);
					GA.TrackEvent(GA.Category.UI, GA.Action.FeedbackEmail);
					break;
				default:
					break;
				}
			}, TaskContinuationOptions.NotOnCanceled|TaskContinuationOptions.NotOnFaulted);
		}

		/// <summary>
		/// Sends to a fixed recipient with an empty body; ComposeEmail runs through DispatchAdapter
		/// rather than on the continuation's own thread.
		/// </summary>
		void EmailFeedback(IContextProvider ctx)
		{
			var purpose = Vernacular.Catalog.GetString("Feedback");
			var recipient = "contact@mail.example";
			var subject = Vernacular.Catalog.GetString("I'd like to leave some feedback!");
			var body = string.Empty;

			new DispatchAdapter ().Invoke (() => PlatformTasks.ComposeEmail(ctx, purpose, recipient, subject, body));
		}

		/// <summary>
		/// async void, so the caller cannot await it. It resolves the feedback identity, makes sure
		/// it is a stored contact, then fetches its feed and passes the feed id to feedHandler.
		/// </summary>
		async void ElvoraFeedback(IContextProvider ctx, Action<long> feedHandler)
		{
			var progress = PlatformTasks.ProgressDialog(ctx, string.Empty, Vernacular.Catalog.GetString("Just a moment..."), true);
			var rpcClient = await Pipeline.SharedInstance.Client.MsgClient;

			RawIdentity elvoraRawIdentity;
			try
			{
				// The RPC result is cast to the account key and wrapped as a Gartevia identity.
				// Any failure here, including a failed cast, falls back to a fixed email identity.
				var elvoraIdKey = (string) await rpcClient.Call(new CoreRpc.LDGetFeedbackAccountRequest());
				elvoraRawIdentity = RawIdentity.Create(elvoraIdKey, RawIdentity.IdentityType.Gartevia);
			}
			catch (Exception e)
			{
				Logger.WriteLine("Using default feedback account: {0}", e);
				elvoraRawIdentity = RawIdentity.Create("feedback@mail.example", RawIdentity.IdentityType.Email);
			}

			// Stored identities are keyed by the raw identity's string form, so a contact added
			// earlier is reused rather than added again.
			var elvoraFeedbackIdentity = App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(elvoraRawIdentity.ToString()));

			if (elvoraFeedbackIdentity == null)
			{

				var newUserName = Vernacular.Catalog.GetString ("Elvora", "Elvora is the name of our app and we'd like to leave it as \"Elvora\" in all languages, if you don't reccomend this for your language please let us know.");
				elvoraFeedbackIdentity = await ActionUtility.AddContactAsync(newUserName, elvoraRawIdentity);

				// If the contact cannot be added, the progress dialog is settled and the method
				// stops without calling feedHandler.
				if (elvoraFeedbackIdentity == null) 
				{
					Logger.WriteLine ("error adding elvora feedback contact");
					progress.TrySetResult (false);
					return;
				}
			}

			var elvoraFeedbackIdentities = new List<Identity>();
			elvoraFeedbackIdentities.Add(elvoraFeedbackIdentity);
			// The feed is requested with the true flag, and a non-null feed is expected back. A
			// null result throws inside the continuation, which DieOnException receives.
			var feedTask = ActionUtility.GetFeedForIdentities(elvoraFeedbackIdentities, true);

			ExceptionSupport.DieOnException(feedTask.ContinueWith(task =>
			{
				var feed = task.Result;

				if (feed != null) 
				{
					// feedHandler runs through DispatchAdapter with the feed id, not on the
					// continuation's thread.
					new DispatchAdapter().Invoke (delegate {
						feedHandler (feed.Id);
					});
					progress.TrySetResult (false);
				}
				else
				{
					throw new InvalidProgramException("Requested to auto-create feed, but that didn't happen.");
				}

				progress.TrySetResult(false);
			}));
		}

		/// <summary>
		/// _CrashClicks counts consecutive clicks, each less than one second after the previous
		/// one; _CrashClickTime holds the time of the last counted click.
		/// </summary>
		int _CrashClicks = 0;
		DateTime _CrashClickTime = DateTime.Now;
		/// <summary>
		/// Five rapid clicks ask for a reason and then throw an exception carrying it. For example,
		/// clicks at 0, 0.5, 1.0, 1.4 and 1.8 s reach count 5 on the last one. Any gap of one
		/// second or more restarts the count at 1.
		/// </summary>
		public async void LogCrash(IContextProvider ctx)
		{
			if ((DateTime.Now - _CrashClickTime) < TimeSpan.FromSeconds(1))
			{
				if(++_CrashClicks == 5)
				{
					_CrashClicks = 0;
					string reason;
					try 
					{
						reason = await PlatformTasks.StringEntry (ctx, "Why Crash?", null, false) ;
					} 
					catch (Exception) 
					{
						// A canceled or failed prompt returns with the counter already reset to 0,
						// and the click time is not updated.
						return;
					}

					reason = string.Format ("User says {0}", reason);
					Logger.WriteLine (reason);
					// Because the method is async void, this exception is not returned to the
					// caller; it is raised on the captured context.
					throw new Exception (reason);
				}

			}
			else
			{
				this._CrashClicks = 1;
			}
			// The prompt path both returns and throws before reaching this line, so it never
			// updates the timestamp.
			this._CrashClickTime = DateTime.Now;
		}

		/// <summary>
		/// Each label property calls the catalog on every read, so the text always reflects the
		/// current language.
		/// </summary>
		public string LocalizedError {
			get { return Vernacular.Catalog.GetString ("Error"); }
		}

		public string LocalizedElvoraWillBuzzYouOncePer {
			get { return Vernacular.Catalog.GetString ("Elvora will alert once per", "https://translations.example/translation/2014_June_V1/FeedListActivity_1256.jpg"); }
		}

		public string LocalizedNoAlertFrequencyOptions {
			get { return Vernacular.Catalog.GetString ("No Elvora alert frequency options available"); }
		}
		public string LocalizedNotiFrequency {
			get { return Vernacular.Catalog.GetString ("Elvora alert frequency", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_168.jpg"); }
		}
		public string LocalizedNotiStyle {
			get { return Vernacular.Catalog.GetString ("Elvora alert style", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_174.jpg"); }
		}
		public string LocalizedNotiProvider {
			get { return Vernacular.Catalog.GetString ("Notification provider", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_182.jpg"); }
		}
		public string LocalizedNotiScreenshotShare {
			get { return Vernacular.Catalog.GetString ("Screenshot sharing"); }
		}
		public string LocalizedCloudStorage {
			get { return Vernacular.Catalog.GetString ("Cloud storage", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_210.jpg"); }
		}

		public string LocalizedMyProfile {
			get { return Vernacular.Catalog.GetString ("My profile"); }
		}
		public string LocalizedConnectedAccounts {
			get { return Vernacular.Catalog.GetString ("Connected accounts"); }
		}
		public string LocalizedQRSignin {
			get { return Vernacular.Catalog.GetString ("QR signin"); }
		}
		public string LocalizedAccountManagement {
			get { return Vernacular.Catalog.GetString ("Account Management"); }
		}
		public string LocalizedManageFriends {
			get { return Vernacular.Catalog.GetString ("Manage Friends"); }
		}
		public string LocalizedSystemSettings {
			get { return Vernacular.Catalog.GetString ("System Settings"); }
		}
		public string LocalizedAboutElvora {
			get { return Vernacular.Catalog.GetString ("About Elvora"); }
		}

		public string LocalizedFaqElvora {
			get { return Vernacular.Catalog.GetString ("FAQ"); }
		}
		public string LocalizedFacebookElvora {
			get { return Vernacular.Catalog.GetString ("Elvora on Facebook"); }
		}
		public string LocalizedTwitterElvora {
			get { return Vernacular.Catalog.GetString ("Elvora on Twitter"); }
		}
		public string LocalizedFeedback {
			get { return Vernacular.Catalog.GetString ("Feedback"); }
		}
		public string LocalizedVersionNumber {
			get { return Vernacular.Catalog.GetString ("Version Number"); }
		}
		public string LocalizedNotifications {
			get { return Vernacular.Catalog.GetString ("Notifications"); }
		}

		public string LocalizedLanguage {
			get {
				return Vernacular.Catalog.GetString("Set language", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_216.jpg");
			}
		}

		public string LocalizedStickers {
			get { return Vernacular.Catalog.GetString ("Stickers"); }
		}
		public string LocalizedEula {
			get { return Vernacular.Catalog.GetString ("EULA", "End User License Agreement, or the Terms of Service. It's legal information about using the Elvora messaging service.  It is best if this translates to something relatively short. ; https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_222.jpg"); }
		}
		public string LocalizedPrivacyPolicy {
			get { return Vernacular.Catalog.GetString ("Privacy policy", "Clicking this shows the Privacy Policy.  It's legal information which describes how your data is used. ; https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_228.jpg"); }
		}
		public string LocalizedBlockedUsers {
			get { return Vernacular.Catalog.GetString ("Blocked contacts", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_234.jpg"); }
		}

		public string LocalizedHiddenUsers {
			get { return Vernacular.Catalog.GetString ("Hidden contacts"); }
		}

		public string LocalizedLogout {
			get { return Vernacular.Catalog.GetString ("Log out"); }
		}

		/// <summary>
		/// The link itself goes through the catalog, so each translation can supply its own link.
		/// </summary>
		public string LocalizedFaqUrl {
			get { return 
				Vernacular.Catalog.GetString ("http://www.app.example/help.html"); 
			}
		}

		/// <summary>
		/// Accepts only text that starts with the scheme prefix. The last slash-separated segment
		/// must decode from base64 to exactly MontgomeryCurve25519.PublicKeySizeInBytes bytes.
		/// </summary>
		public async Task CompleteQRSignin(string text, IContextProvider ctx)
		{
			byte[] challenge;
			const string prefix = "elvora://omws/";

			try
			{
				// A null text throws here inside the try, so it gets the same invalid-code toast
				// as a bad scheme or wrong key size.
				if (!text.StartsWith(prefix))
					throw new Exception("Wrong scheme");

				// Only the final segment is used; anything between the prefix and the last slash
				// is ignored.
				var split = text.Split('/');
				challenge = CommonUtils.FromBase64String(split[split.Length - 1]);

				if (challenge.Length != MontgomeryCurve25519.PublicKeySizeInBytes)
					throw new Exception("wrong key size");
			}
			catch (Exception e)
			{
				Logger.WriteLine("Error parsing signup code: {0}", e);
				PlatformTasks.Toast(ctx, Vernacular.Catalog.GetString("Invalid signup code"), true);
				return;
			}

			var conn = await Pipeline.SharedInstance.Client.MsgClient;
			try
			{
				// Registers the decoded key as a new device through the shared message client.
				await conn.Call(new CoreRpc.LDAddDeviceRequest{ PublicKey = challenge });
			}
			catch (GarteviaException e)
			{
				// Only temporary failures get the network alert; a permanent rejection returns
				// silently. Exceptions other than GarteviaException are not caught here and reach
				// the caller.
				if (!e.IsPermanent)
					PlatformTasks.AlertDialog(ctx, Vernacular.Catalog.GetString("Network Unavailable"),
						Vernacular.Catalog.GetString("Please check your internet connection and try again."), null);
				return;
			}
		}
	}
}
