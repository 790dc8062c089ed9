/*
 * Drives account signup by phone number or email and the PIN confirmation that follows. The
 * constructor picks an initial phone number and region from a raw number, else the device region,
 * else US. It also starts a background task that builds the sorted country list, which
 * ChooseCountryCodeAsync awaits later. SubmitPhoneNumber or SubmitEmail opens an IDP session and
 * stores the returned pending identity in a shared field, so SubmitConfirmationPin must run after
 * one of them to have something to confirm. Failed PIN attempts are counted across calls and
 * decide which retry dialog is shown.
 */
using Core.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Core
{
	public partial class SignupViewModel : ViewModel
	{
		/// <summary>
		/// Where the signup was started from; the constructor stores it, and the submit methods
		/// compare it to decide the purpose string sent to the IDP.
		/// </summary>
		public enum SignupSource
		{
			Unknown,
			Launcher,
			App,
			AccountLink,
			AccountWizard
		}

		/// <summary>
		/// Screen layouts the signup flow can use; a caller asks for one through
		/// RequestedSignupVariant and reads the outcome from DefaultVariant.
		/// </summary>
		public enum SignupVariant
		{
			Default,
			PhonePreferred,
			PhoneExclusive,
			PhoneAndFacebook,
			SpecificPhoneExclusive,
			GoogleOnly,
			FacebookOnly,
			EmailOnly,
			GalvorioOnly,
			SmallAlreadyVerified,
			SubmitPhone,
			Welcome,
			Variation003,
			Variation006,
			EmailRegistration
		}

		/// <summary>
		/// Default here means no explicit request, which makes DefaultVariant fall back to its own
		/// choice.
		/// </summary>
		public SignupVariant RequestedSignupVariant { get; set; } = SignupVariant.Default;
		/// <summary>
		/// A ten-character random hex string kept in the signup preferences. Once it is saved,
		/// every later construction reads back the same value instead of generating a new one.
		/// </summary>
		public string RandomId { get; private set; }

		/// <summary>
		/// A requested variant other than Default always wins; otherwise the result is
		/// PhonePreferred.
		/// </summary>
		public SignupVariant DefaultVariant {
			get {
				if (RequestedSignupVariant != SignupVariant.Default) {
					return RequestedSignupVariant;
				}

				return PlatformUtils.IsChina ? SignupVariant.PhonePreferred : SignupVariant.PhonePreferred;
			}
		}

		/// <summary>
		/// The identity returned by the last successful phone or email submission.
		/// SubmitConfirmationPin confirms it, and its retry paths resubmit its address. It stays
		/// null until a submission succeeds and keeps its previous value when a submission fails.
		/// </summary>
		RawIdentity _PendingIdentity;

		SignupSource _CurrentSignupSource;

		/// <summary>
		/// Both arguments are optional. The region is resolved in up to three steps, each running
		/// only while _InitialRegionISO is still null: the raw number, then the device region, then
		/// US with dialing code 1.
		/// </summary>
		public SignupViewModel (string rawNumber = null, SignupSource signupSource = SignupSource.Unknown)
		{
			_CurrentSignupSource = signupSource;

			//
			// Get a random entropy buffer for generating the device UID
			//
			var p = Prefs;
			// An empty stored value counts as missing, so a new id is generated in that case.
			RandomId = p.Get ("random", string.Empty);
			if (string.IsNullOrEmpty (RandomId)) {
				RandomId = CommonUtils.RandomHexString (10);
				// Saved at once, so other instances built later read back the same id.
				p.Edit ().Set ("random", RandomId).Save ();
			}

			// Parse the raw number provided
			_PhoneUtil = PhoneNumbers.PhoneNumberUtil.GetInstance ();

			_InitialRegionISO = null;
			if (!string.IsNullOrEmpty (rawNumber)) {
				try {
					// The number is normalized and parsed with no default region, so it has to
					// carry its own country code, as an international form with a leading plus
					// does. Any parse failure is logged and leaves the region null for the
					// fallbacks below.
					var n = _PhoneUtil.Parse (RawIdentity.NormalizePhone (rawNumber, null), null);
					if (_PhoneUtil.IsValidNumber (n)) {
						// Only a valid number fills the initial fields. NationalNumber drops the
						// country code, so for a country-code-1 number only the remaining national
						// digits are kept here, and the 1 goes into _InitialRegionCode.
						_InitialPhoneNumber = string.Format ("{0}", n.NationalNumber);
						_InitialRegionISO = _PhoneUtil.GetRegionCodeForNumber (n).ToUpper ();
						_InitialRegionCode = n.CountryCode;
					}
				} catch (Exception ex) {
					Logger.WriteLine ("Couldn't parse phone number, {0}: {1}", rawNumber, ex);
				}
			}

			// If we couldn't get region from the number, then base it on the
			// region for the current device.
			try {
				// Runs only when the raw number gave no region. Any exception is logged, and the
				// US fallback below applies only if the region is still null afterwards.
				if (_InitialRegionISO == null) {
					_InitialRegionISO = PlatformUtils.ISORegionPreferSystem;
					_InitialRegionCode = _PhoneUtil.GetCountryCodeForRegion (_InitialRegionISO);
				}
			} catch (Exception ex) {
				Logger.WriteLine ("Failed to get device region: {0}", ex);
			}

			if (_InitialRegionISO == null) {
				// Failing all else, default to the English speaking zone
				_InitialRegionISO = "US";
				_InitialRegionCode = 1;
			}

			// Fetch all of the Country Codes in a background thread (since it's CPU intensive)
			_CountryCodesTask = Task.Run (() => {
				// For each supported Region, get a user friendly name
				var codes = new List<CountryCode>();
				// Regions the platform cannot name (null name) are skipped. A region that makes
				// the library throw ArgumentException is logged and skipped too, so the list can
				// be shorter than the supported-region set.
				foreach (var i in _PhoneUtil.GetSupportedRegions ()) {
					try {
						var isoName = i.ToUpper ();
						var name = PlatformUtils.GetLocalizedCountryName (isoName);
						if (name == null)
							continue;

						int code = _PhoneUtil.GetCountryCodeForRegion (isoName);
						codes.Add (new CountryCode {
							Code = isoName,
							Name = name,
							PhoneCode = code
						});
					} catch (ArgumentException ex) {
						Console.WriteLine ("Bad region {0}", ex);
					}
				}

				// Sort based on the localized names
				codes.Sort ();

				// The list is ordered by localized name through CountryCode.CompareTo.
				return codes;
			});
		}

		/// <summary>
		/// Loads the signup preference store on each access; the constructor reads and writes the
		/// random id through it.
		/// </summary>
		public AppPreferences Prefs {
			get {
				return AppPreferences.Load ("signup");
			}
		}

		#region Phone Number Signup handling

		/// <summary>
		/// The shared phone-number library instance. It is set in the constructor before any
		/// parsing in this class runs.
		/// </summary>
		PhoneNumbers.PhoneNumberUtil _PhoneUtil;
		/// <summary>
		/// Started once in the constructor; every ChooseCountryCodeAsync call awaits this same
		/// task, so the list is built only once.
		/// </summary>
		Task<List<CountryCode>> _CountryCodesTask;
		string _InitialRegionISO = null;
		int _InitialRegionCode;
		/// <summary>
		/// Always non-null after construction because of the US fallback.
		/// </summary>
		public string InitialRegionISO { get { return _InitialRegionISO; } }
		public int InitialRegionCode { get { return _InitialRegionCode; } }

		/// <summary>
		/// Null unless the constructor's raw number parsed to a valid number.
		/// </summary>
		string _InitialPhoneNumber;
		public string InitialPhoneNumber {
			get {
				return _InitialPhoneNumber;
			}
		}
		#endregion

		/// <summary>
		/// Warms identity creation in the background, then raises the IDP client's interest count;
		/// OnDetach makes the matching decrement. Because the method is async void, an exception
		/// from awaiting the client is not seen by the caller.
		/// </summary>
		protected override async void OnAttach ()
		{
			base.OnAttach ();

			// Force the creation of the client identity to be pre-cached since it takes some time to create
			ExceptionSupport.IgnoreExceptions (Task.Run (() => {
				// The created identity is discarded; only the warm-up matters. Exceptions from the
				// task are handed to ExceptionSupport.IgnoreExceptions.
				RawIdentity.Create ("+14085554321", RawIdentity.IdentityType.Unknown);
			}), true);

			var client = await Pipeline.SharedInstance.Client.IdpClient;
			client.IncrementInterest ();
		}

		protected override async void OnDetach ()
		{
			base.OnDetach ();

			var client = await Pipeline.SharedInstance.Client.IdpClient;
			client.DecrementInterest ();
		}

		/// <summary>
		/// Waits for the background list, then shows one option per entry as the name followed by
		/// "+" and the dialing code, for example a country name with "+1". The chosen index maps
		/// straight back into the list, so the options must keep the list's order.
		/// </summary>
		public async Task<CountryCode> ChooseCountryCodeAsync (Core.Html.IContextProvider ctx)
		{
			var e = await _CountryCodesTask;

			var strings = new string[e.Count];
			int i = 0;
			foreach (var y in e)
				strings [i++] = string.Format ("{0} +{1}", y.Name, y.PhoneCode);

			int optionIndex = await PlatformTasks.OptionsSelection (ctx, string.Empty, strings);

			return e[optionIndex];
		}

		/// <summary>
		/// Parses the number against the given region and throws FormatException for an invalid
		/// number. Otherwise it creates a phone identity from the E.164 form; for example, national
		/// digits with region US become "+1" followed by those digits.
		/// </summary>
		public RawIdentity IdentityForPhoneNumber (string regionName, string phoneNumber)
		{
			//
			// Test the incoming phone number
			//
			var n = _PhoneUtil.Parse (phoneNumber, regionName);
			if (!_PhoneUtil.IsValidNumber (n))
				throw new FormatException ("No bueno");

			//
			// Put thru the normalized identity handler now
			//
			var pr = _PhoneUtil.Format (n, PhoneNumbers.PhoneNumberFormat.E164);

			return RawIdentity.Create (pr, RawIdentity.IdentityType.PhoneNumber);
		}

		/// <summary>
		/// Returns true only when the normalized identity's string form is among the owned
		/// identities. A parse failure or any other exception gives false.
		/// </summary>
		public bool IsPhoneNumberRegistered (string regionName, string phoneNumber)
		{
			try {
				var i = IdentityForPhoneNumber (regionName, phoneNumber);
				var ownedIdentities = AppSupport.Shared.OwnedIdentitiesUncached;

				if (ownedIdentities.Contains (i.ToString ()))
					return true;
			} catch (Exception) {
			}
			return false;
		}

		/// <summary>
		/// On success this returns the pending identity. On any failure, including an invalid
		/// number from IdentityForPhoneNumber, it shows an error dialog and returns null, so
		/// callers test for null rather than catch.
		/// </summary>
		public async Task<RawIdentity> SubmitPhoneNumber (Core.Html.IContextProvider ctx, string regionName, string phoneNumber, bool showDialog = true)
		{
			var normalizedPhoneNumber = phoneNumber;

			var waitForUserTask = new TaskCompletionSource<bool>();
			try {

				//
				// Submit to IDP
				//
				var client = await Pipeline.SharedInstance.Client.IdpClient;
				// A new IDP session is opened for each submission before the credential scheme is
				// built on the same client.
				client.CreateSession ();
				var p = new PhoneIdpCredentialScheme (client) {
					PhoneNumber = IdentityForPhoneNumber (regionName, phoneNumber),
				};

				// The purpose string is "linkaccountsignup" when the current source equals
				// AccountLink.SignupForAccountLink, and "signup" otherwise. The result is stored
				// so SubmitConfirmationPin can confirm it.
				_PendingIdentity = await p.SubmitForConfirmationAsync (_CurrentSignupSource == AccountLink.SignupForAccountLink ? "linkaccountsignup" : "signup");
				normalizedPhoneNumber = _PendingIdentity.Address;

				if (showDialog) {
					// Shows a toast. When PresentMessage returns false, the method waits until the
					// callback completes the task on the main thread. TrySetResult makes a
					// repeated callback harmless.
					var b = await DesigneD.DesigneDUiHelpState.Shared.PresentMessage (new DesigneD.UiHelpMessage ("PhonePIN1") { Layout = DesigneD.UiHelpMessage.LayoutOptions.Toast }, () => {
						PlatformUtils.AsyncExecOnMainThread (() => waitForUserTask.TrySetResult (true));
					});
					if (!b)
						await waitForUserTask.Task;
				}

				return _PendingIdentity;
			} catch (Exception err) {
				// The fallback message quotes the number as the user typed it, not the server's
				// normalized address.
				await ShowErrorForExceptionAsync (ctx, err, string.Format (Vernacular.Catalog.GetString ("A PIN code couldn't be sent to your phone number '{0}'. Please check the number and try again."), phoneNumber));
				return null;
			}
		}

		async Task ShowErrorForExceptionAsync (Core.Html.IContextProvider ctx, Exception err, string defaultMessage)
		{
			// The maintenance check comes first, so a maintenance exception shows that message
			// even when it also has a reason or is a network error. Any exception that is not a
			// GarteviaException gets the default message.
			var canned = err as GarteviaException;
			// The reason checks below need the same object to be an ApiException; an ApiException
			// that is not the canned type falls to the default message.
			var apiException = err as ApiException;

			if (canned != null) {
				if (canned is GarteviaMaintainenceException) {
					await PlatformTasks.AlertDialog (ctx, LocalizedOops, Vernacular.Catalog.GetString("Our servers are undergoing maintenance, please try again in a few minutes."));
				} else if (apiException != null && apiException.Reason == "CountryBlocksSMSAtThisTime") {
					await PlatformTasks.AlertDialog (ctx, LocalizedOops, Vernacular.Catalog.GetString("We are prohibited from sending SMS in your country between the hours of 9PM and 9AM. Please try again later or sign in with another account."));
				} else if (apiException != null && apiException.Reason == "TokenAuthBlocked") {
					await PlatformTasks.AlertDialog (ctx, LocalizedOops, Vernacular.Catalog.GetString("This device or account has been blocked for too many failed attempts. Please contact us."));
				} else if (canned.IsNetworkError) {
					await PlatformTasks.AlertDialog (ctx, Vernacular.Catalog.GetString ("Network Unavailable"), Vernacular.Catalog.GetString("Please check your internet connection and try again."));
				} else {
					await PlatformTasks.AlertDialog (ctx, LocalizedOops, defaultMessage);
				}
			} else {
				await PlatformTasks.AlertDialog (ctx, LocalizedOops, defaultMessage);
			}
		}

		#region Email Address Signup Handling

		/// <summary>
		/// Follows the same flow as SubmitPhoneNumber but without a toast. It opens a session,
		/// submits the email identity, then stores and returns the pending identity, or returns
		/// null after a dialog.
		/// </summary>
		public async Task<RawIdentity> SubmitEmail(Core.Html.IContextProvider ctx, string email)
		{
			var waitForUserTask = new TaskCompletionSource<bool>();
			try {

				//
				// Submit to IDP
				//
				var client = await Pipeline.SharedInstance.Client.IdpClient;
				client.CreateSession ();
				var p = new EmailIdpCredentialScheme (client) {
					EmailAddress = RawIdentity.Create (email, RawIdentity.IdentityType.Email)
				};
				_PendingIdentity = await p.SubmitForConfirmationAsync (_CurrentSignupSource == AccountLink.SignupForAccountLink ? "linkaccountsignup" : "signup");

				return _PendingIdentity;
			} 
			catch(ApiException apiEx){
				// Reason NoMxRecord gets its own dialog and skips the shared error handler.
				if (apiEx.Reason == "NoMxRecord") {
					await ctx.ShowConfirmationDialog (Vernacular.Catalog.GetString ("Invalid Email"),
						Vernacular.Catalog.GetString ("We are unable to send email to this address. Please try using a different account."),
						PlatformTasks.DialogAction.OK);
					return null;
				}

				// Other API errors are rewrapped in a plain Exception. ShowErrorForExceptionAsync
				// therefore treats them as non-canned and shows the bad-email default message.
				var apiExMsg = apiEx.Message + "\nError Code: " + apiEx.Reason.ToString ();
				await ShowErrorForExceptionAsync (ctx, new Exception (apiExMsg), LocalizedBadEmail (email));
				return null;
			}
			catch (Exception err) {
				await ShowErrorForExceptionAsync (ctx, err, LocalizedBadEmail (email));
				return null;
			}
		}

		#endregion

		#region Identity Confirmation

		/// <summary>
		/// Confirms the pending identity with the PIN. For a device without a valid account, it
		/// then claims the account and waits for a profile change. Known errors become dialogs
		/// here; a cancelled task is swallowed, and other exceptions propagate to the caller.
		/// </summary>
		public async Task SubmitConfirmationPin (Core.Html.IContextProvider ctx, string pin, bool showDialog = true)
		{
			var waitForUserTask = new TaskCompletionSource<bool>();
			try {
				// An invalid pending identity is reported without contacting the server.
				if (_PendingIdentity is InvalidIdentity)
					throw new InvalidIdentityException (_PendingIdentity);

				bool registered = false;
				// Each pass builds a fresh DeviceRegistration. A GarteviaExceptionWithReason that
				// does not map to BadCredentials is rethrown to the handlers below, so success or
				// any exception ends the loop.
				while (!registered) {
					var r = new DeviceRegistration ();
					try {
						var identity = _PendingIdentity;

						await r.ConfirmRegistrationAsync (identity, pin);

						// A success clears the counter that chooses the retry dialog.
						FailedPinAttempts = 0;

						if (showDialog) {
							var b = await DesigneD.DesigneDUiHelpState.Shared.PresentMessage (new DesigneD.UiHelpMessage("EmailMobileLink2") { Layout = DesigneD.UiHelpMessage.LayoutOptions.Toast }, () => {
								PlatformUtils.AsyncExecOnMainThread (() => waitForUserTask.TrySetResult (true));
							});
							if (!b)
								await waitForUserTask.Task;
						}


						var account = Account.SharedInstance;

						var hadAccountBefore = account.IsValid; // If we have a valid account then we already know that the user is real - but the callback will only specify this when we initially recieve our username
						// Watch for account change, so then we can confirm the message
						if (!hadAccountBefore) {
							// Waits until the account reports a full-name or profile-picture
							// change. The handler removes itself when that happens, and the
							// finally removes it again, so no handler stays attached if claiming
							// throws.
							var profileChangedTask = new TaskCompletionSource<bool>();
							ProfileChangedEventHandler accStatus = null;
							accStatus = (sender, e) => {
								if (e.changeFlags.HasFlag(Account.ChangeFlags.FullName) || e.changeFlags.HasFlag(Account.ChangeFlags.ProfilePicture)) {
									account.ProfileChanged -= accStatus;
									profileChangedTask.TrySetResult (true);
								}
							};
							account.ProfileChanged += accStatus;

							try {
								// The third argument is true only for an identity whose exact
								// runtime type is PhoneIdentity on a China build. The credentials
								// come from the registration that has just been confirmed.
								App.ClaimCurrentAccount ("default", "https://media.example/images/social_v4.jpg", identity.GetType () == typeof (PhoneIdentity) && PlatformUtils.IsChina, null, r.Credentials);
								await profileChangedTask.Task;
							} finally {
								account.ProfileChanged -= accStatus;
							}
						}


						return;
					} catch (ApiException x) {
						// Only BadCredentials counts as a wrong PIN: it increments
						// FailedPinAttempts and becomes InvalidPinException. Any other API error
						// is rethrown unchanged to the outer handlers.
						var eCode = AndroidRemoteException.FromGarteviaException (x);
						if (eCode == AndroidRemoteException.Code.BadCredentials) {
							FailedPinAttempts++;
							throw new InvalidPinException (x);
						}
						throw;
					}
				}

            } catch (InvalidPinException x) {
				// Email identities get the resend-email choice whatever the count. A false
				// response resubmits the same address through SubmitEmail.
				if (_PendingIdentity.Type == RawIdentity.IdentityType.Email) {
					var response = await ctx.ShowChoiceDialog (Vernacular.Catalog.GetString ("PIN Incorrect"), LocalizedPINIncorrect, Vernacular.Catalog.GetString ("Try Again"), "Resend email");
					if (response == false)
						await SubmitEmail (ctx, _PendingIdentity.Address);
				} else if (FailedPinAttempts >= 3) {
					var response = await ctx.ShowChoiceDialog (Vernacular.Catalog.GetString ("PIN Incorrect"), LocalizedPINIncorrectAlternativeAccount, Vernacular.Catalog.GetString ("Try Again"), Vernacular.Catalog.GetString ("Send PIN again"));
					// Resends using the region and national number stored in the pending
					// identity's additional data, with the toast shown.
					if (response == false)
						await SubmitPhoneNumber (ctx, IdentityForPhoneNumber (_PendingIdentity.AdditionalData ["region"], _PendingIdentity.AdditionalData ["national"]).AdditionalData ["region"], _PendingIdentity.AdditionalData ["national"] , true);
				} else if (!ctx.PlatformCanShowRichUI) {
					await ctx.ShowErrorMessage (LocalizedPINIncorrect, 0);
				} else {
					await ctx.ShowConfirmationDialog (Vernacular.Catalog.GetString ("PIN Incorrect"), LocalizedPINIncorrect, PlatformTasks.DialogAction.OK);
				}
			} catch (InvalidIdentityException x) {
				await ctx.ShowErrorMessage (Vernacular.Catalog.GetString ("We can't confirm your identity at this time.  Please try again later."), 0, null, ex: x);
			} catch (GarteviaException x) {
				if (ctx.PlatformCanShowRichUI)
					await ctx.ShowAlertDialog (Vernacular.Catalog.GetString ("Uh Oh."), Vernacular.Catalog.GetString ("There was a generic problem contacting Elvora to verify your identity.  Please try again later."));
				else
					await ctx.ShowErrorMessage (Vernacular.Catalog.GetString ("There was a generic problem contacting Elvora to verify your identity.  Please try again later."), 0);
			} catch (TaskCanceledException) {
				// We're ok with this.
			} catch (Exception x) {
				throw;
			} 
		}

		/// <summary>
		/// Counts BadCredentials results since the last success or ResetPinAttempts; the count
		/// persists across calls for the life of this view model.
		/// </summary>
		public int FailedPinAttempts { get; private set; }

		public void ResetPinAttempts ()
		{
			FailedPinAttempts = 0;
		}

		#endregion

		#region Localized Data

		public string LocalizedSendAgain {
			get {
				return Vernacular.Catalog.GetString ("Send again", "The user did not receieve an email and would like another to be sent.");
			}
		}

		public string LocalizedSendPinAgain {
			get {
				return Vernacular.Catalog.GetString ("Send PIN again", "The user did not receieve a numeric PIN for signup and would like another to be sent.");
			}
		}

		#region Signup Introduction

		// Translators: Context PhoneConfirmHtmlProvider_118.jpg
		public string LocalizedNext {
			get {
				return Vernacular.Catalog.GetString ("Next", "https://translations.example/2014_June_V1/PhoneConfirmHtmlProvider_118.jpg");
			}
		}

		// Translators: Context FirstSignupHtmlProvider_251.jpg
		public string LocalizedOops {
			// The title used by most alerts in ShowErrorForExceptionAsync.
			get {
				return Vernacular.Catalog.GetString ("Uh Oh", "https://translations.example/2014_June_V1/FirstSignupHtmlProvider_251.jpg");
			}
		}

		public string LocalizedEnterPhoneNumber {
			get {
				return Vernacular.Catalog.GetString ("Enter your phone number", null);
			}
		}

		// Translators: Error alert to the user with a stander message. Name of the alert
		public string LocalizedInvalidPhoneNumber {
			get {
				return Vernacular.Catalog.GetString ("Invalid phone number", "Title of a dialog when a user has entered an unusable phone number");
			}
		}

		public string LocalizedPhoneProblem (string phoneNumber)
		{
			// Same wording as SubmitPhoneNumber's error text, but with a translator note, and
			// formatted through Catalog.Format.
			var str = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("A PIN code couldn't be sent to your phone number '{0}'. Please check the number and try again.", "Error message when an invalid mobile phone number is submitted by the user"), phoneNumber);
			return str;
		}

		// Translators: Context EmailLinkHtmlProvider_73.jpg
		public string LocalizedBadEmail (string email)
		{
			// The default message for both failure paths in SubmitEmail.
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("We were unable to send an email to {0}. Please try a different one.", "https://translations.example/2014_June_V1/EmailLinkHtmlProvider_73.jpg"), email);
		}

		// Translators: Context PhoneConfirmHtmlProvider_128_2.jpg
		public string LocalizedPINIncorrect {
			get {
				return Vernacular.Catalog.GetString ("The PIN you entered was incorrect.", "https://translations.example/2014_June_V1/PhoneConfirmHtmlProvider_128_2.jpg");
			}
		}

		public string LocalizedPINIncorrectAlternativeAccount {
			get {
				// Shown by SubmitConfirmationPin once a phone user reaches three failed attempts.
				return Vernacular.Catalog.GetString ("The PIN you entered was incorrect.  Please try connecting with another account.", "Message shown to the user if they try to signup with phone number and type in an incorrect PIN number too many times.  They are then forced to sign up with a different type of account");
			}
		}

		// Translators: Context PhoneConfirmHtmlProvider_108.jpg
		public string LocalizedEnterYourPIN {
			get {
				return Vernacular.Catalog.GetString ("Enter your PIN", "https://translations.example/2014_June_V1/PhoneConfirmHtmlProvider_108.jpg");
			}
		}

		// Translators: Context EmailLinkHtmlProvider_79.jpg
		public string LocalizedEnsureInternet {
			get {
				return Vernacular.Catalog.GetString ("Are you sure you're connected to the Internet?", "https://translations.example/2014_June_V1/EmailLinkHtmlProvider_79.jpg");
			}
		}

		#endregion

		public string LocalizedAccountAlreadyConnected {
			get {
				return Vernacular.Catalog.GetString ("You've already connected this account.", null);
			}
		}

		public string LocalizedBack {
			get { return Vernacular.Catalog.GetString ("Back", null); }
		}

		public string LocalizedSignupTrouble {
			get {
				// The {0} and {1} arguments wrap "contact Elvora" in bold coloured markup, so
				// the result must be shown as HTML, not plain text.
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("If you still have trouble signing in, please {0}contact Elvora{1}", "A message shown on the sign up screens for the app that allow a user to start an email message to the Elvora team to report an issue signing up.  {0} and {1} are tags to mark the beginning and end of the phrase 'contact Elvora' so that the phrase can be turned into a hyper link"), "<b><font color=\"#fef031\">", "</font></b>");
			}
		}
		#endregion
		public string LocalizedGoogle {
			get {
				return Vernacular.Catalog.GetString ("Sign up with Google", null);
			}
		}

		public string LocalizedFacebook {
			get {
				return Vernacular.Catalog.GetString ("Sign up with Facebook", null);
			}
		}

		public string LocalizedSignUpOtherAccount {
			get {
				return Vernacular.Catalog.GetString ("Sign up with other account", null);
			}
		}

		public string LocalizedLearnMore {
			get {
				return Vernacular.Catalog.GetString ("Learn more", null);
			}
		}

		public string LocalizedSignUpWithEmail {
			get {
				return Vernacular.Catalog.GetString ("Sign up with your Email", null);
			}
		}

		public string LocalizedSignUpWithPhone {
			get {
				return Vernacular.Catalog.GetString ("Sign up with your phone number", null);
			}
		}

		public string LocalizedEnterYourEmail {
			get {
				return Vernacular.Catalog.GetString ("Enter your email", null);
			}
		}

		public string LocalizedConfirmEmail {
			get {
				return Vernacular.Catalog.GetString ("Confirm your email", null);
			}

		}

		public string LocalizedInvalidEmailTitle {
			get {
				return Vernacular.Catalog.GetString ("Invalid email address", null);
			}
		}

		public string LocalizedInvalidEmailText {
			get {
				return Vernacular.Catalog.GetString ("Please enter a valid email.", null);
			}
		}

		public string LocalizedSignUpWithFacebook {
			get {
				// Same source text as LocalizedFacebook.
				return Vernacular.Catalog.GetString ("Sign up with Facebook", null);
			}
		}

		public string LocalizedConnectWithGoogle {
			get {
				return Vernacular.Catalog.GetString ("Connect with Google", null);
			}
		}

		public string LocalizedFreeMessage {
			get {
				return Vernacular.Catalog.GetString ("Free Message", null);
			}
		}

		public string LocalizedUserAgreement {
			get {
				return Vernacular.Catalog.GetString ("User agreement", null);
			}
		}

		public string LocalizedPowerbyElvora {
			get {
				return Vernacular.Catalog.GetString ("Powered by Elvora", null);
			}
		}

		#region Helper classes

		/// <summary>
		/// Thrown inside SubmitConfirmationPin to route a BadCredentials API error to the wrong-PIN
		/// handler; the original error is kept as InnerException.
		/// </summary>
		public class InvalidPinException : Exception {
			public InvalidPinException (Exception inner) : base ("Invalid pin", inner) {
			}
		}

		/// <summary>
		/// An entry of the country picker list: upper-case ISO region code, localized name and
		/// dialing code.
		/// </summary>
		public class CountryCode : IComparable<CountryCode>
		{
			public string Name;
			public string Code;
			public int PhoneCode;

			/// <summary>
			/// Compares by localized name with the platform comparison; List.Sort in the
			/// constructor relies on it.
			/// </summary>
			public int CompareTo (CountryCode other)
			{
				return PlatformUtils.CompareLocalizedString (Name, other.Name);
			}
		}

        public class ConfirmPinState
        {
            public long StartTime { get; set; }
            public bool WaitedLongEnough { get; set; }
            public bool RetryingPin { get; set; }
            public bool ShowingHelp { get; set; }
            public int PinRedeliveries { get; set; }
        }

        #endregion

        #region Marketing Text
        /// <summary>
        /// Body text for each intro panel, matched by index with PanelTitle. Both arrays have six
        /// entries, and the last body is empty. The strings are localized once, when the class is
        /// initialized, so they do not follow a later language change.
        /// </summary>
        public static readonly string[] PanelText = new string[] {
			Vernacular.Catalog.GetString("Unlimited, free messaging with control over your data!", "https://translations.example/2014_June_V1/FirstSignupHtmlProvider_274.jpg"),
			Vernacular.Catalog.GetString("Instantly connect to the people around you!", "https://translations.example/2014_June_V1/FirstSignupHtmlProvider_286.jpg"),
			Vernacular.Catalog.GetString("All of your group's photos in one album.", "https://translations.example/2014_June_V1/FirstSignupHtmlProvider_298.jpg"),
			Vernacular.Catalog.GetString("Create your own stickers, edit photos, and more.", "https://translations.example/2014_June_V1/FirstSignupHtmlProvider_310.jpg"),
			Vernacular.Catalog.GetString("Multimedia messaging from a collection of apps.", "https://translations.example/2014_June_V1/FirstSignupHtmlProvider_322.jpg"),
			string.Empty
		};
		/// <summary>
		/// Title for each intro panel; index i here goes with index i of PanelText.
		/// </summary>
		public static readonly string[] PanelTitle = new string[] {
			Vernacular.Catalog.GetString("Fun, Free & Private", "https://translations.example/2014_June_V1/FirstSignupHtmlProvider_268.jpg"),
			Vernacular.Catalog.GetString("Make your chat nearby", "Broadcast (verb), https://translations.example/2014_June_V1/FirstSignupHtmlProvider_280.jpg"),
			Vernacular.Catalog.GetString("Collect photos easily", "https://translations.example/2014_June_V1/FirstSignupHtmlProvider_292.jpg"),
			Vernacular.Catalog.GetString("Be Creative", "https://translations.example/2014_June_V1/FirstSignupHtmlProvider_304.jpg"),
			Vernacular.Catalog.GetString("Express yourself", "Intro title screen to introduce the photo editor features.  Be Creative. Be expressive with built in Elvora editor."),
			Vernacular.Catalog.GetString("Just Between Us", "https://translations.example/2014_June_V1/FirstSignupHtmlProvider_262.jpg")
		};
		#endregion
	}
}
