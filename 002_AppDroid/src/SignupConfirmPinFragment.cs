/*
 * Runs the SMS PIN confirmation step of signup. A PIN can be typed, prefilled from
 * SmsVerificationService, or delivered later through its PinReceived event. A ConfirmPinState
 * object drives a 60-second countdown from StartTime, shown on the submit button while the PIN is
 * empty. After that the help link to other account types appears, and the button can request up to
 * two redeliveries. UpdateCountdown, PinTextChanged, OnSubmitPin and RetryPinDelivery all read and
 * change that shared state. It is saved as JSON so the countdown survives recreation. Repeated
 * invalid PINs or a blocked PIN abort PIN entry through Signup.
 */
using System;
using System.Threading.Tasks;
using System.Text;

using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using Android.Views.InputMethods;

using Core;
using Core.Html;
using Vernacular;

namespace App.Droid
{
    [Activity(Label = "SignupConfirmPinFragment")]
    public class SignupConfirmPinFragment : SignupFragment
    {
		public const string ExtraPhoneNumber = "phoneNumber";
		public const string ExtraRegionName = "region";
		public const string ExtraDisablePinEntry = "disablePinEntry";

		/// <summary>
		/// Bundle key under which the whole ConfirmPinState is stored as JSON.
		/// </summary>
		const string ExtraState       = "state";
		const string StateStartTime   = "st";
		const string StateWaited      = "wl";
		const string StateShowingHelp = "sh";

		string _PhoneNumber;
		string _RegionName;
		bool _DisablePinEntry;

		/// <summary>
		/// Holds the last countdown text, such as "0:45".
		/// </summary>
		string _SubmitTimer = String.Empty;

		EditText _Pin;
		TextView _Help;
		Button _Submit;
		Button _Back;

		/// <summary>
		/// Shared countdown and retry state. It is serialized in OnSaveInstanceState and restored
		/// in OnCreateView.
		/// </summary>
		SignupViewModel.ConfirmPinState _State;

		public override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			_PhoneNumber = Arguments.GetString (ExtraPhoneNumber);
			_RegionName = Arguments.GetString (ExtraRegionName);
			// Defaults to false, so PIN entry stays enabled unless the caller asks otherwise.
			_DisablePinEntry = Arguments.GetBoolean (ExtraDisablePinEntry, false);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			Activity.ActionBar.Title = Catalog.GetString ("Confirm Phone");

			var view = (ViewGroup) inflater.Inflate (Resource.Layout.signup_confirm_pin, null);
			_Submit = view.FindViewById<Button> (Resource.Id.SubmitButton);
			_Back = view.FindViewById<Button> (Resource.Id.SignupNavBack);
			_Pin = view.FindViewById<EditText> (Resource.Id.PinText);
			_Help = view.FindViewById<TextView> (Resource.Id.help);
			view.FindViewById<TextView> (Resource.Id.PinPrompt).Text = ViewModel.LocalizedEnterYourPIN;

			view.FindViewById<TextView> (Resource.Id.PinHeader).Text = Catalog.GetString ("Check your SMS!");

            var ph = Catalog.Format(Catalog.GetString("We just sent an SMS with a PIN to you at {0}.", "{0} is the phone number that the user typed in to sign up for omlet; https://translations.example/translation/2014_June_V1/PhoneConfirmHtmlProvider_87.jpg"), _PhoneNumber);
			view.FindViewById<TextView> (Resource.Id.description).TextFormatted = Html.FromHtml (ph);
			view.FindViewById<TextView> (Resource.Id.PinPrompt).Text = ViewModel.LocalizedEnterYourPIN;

			view.FindViewById<TextView> (Resource.Id.PinText).Hint = ViewModel.LocalizedEnterYourPIN;
			view.FindViewById<TextView> (Resource.Id.SubmitButton).Text = Signup.ViewModel.LocalizedNext;
			view.FindViewById<TextView> (Resource.Id.SignupNavBack).Text = Signup.ViewModel.LocalizedBack;
			// Starts from the service's current PinValue. PINs that arrive later come through
			// OnPinReceived.
			_Pin.Text = SmsVerificationService.PinValue;

			// Restored state keeps the original StartTime, so the countdown continues instead of
			// restarting.
			if (savedInstanceState != null) {
				var stateJson = savedInstanceState.GetString (ExtraState);
				_State = JsonUtils.DeserializeObject<SignupViewModel.ConfirmPinState> (stateJson);
			} else {
				// A non-null _State means this instance already ran, for example when its view is
				// rebuilt from the back stack. Only a first run stamps a fresh StartTime.
				if (_State == null) {
					_State = new SignupViewModel.ConfirmPinState ();
					_State.StartTime = CommonUtils.CurrentTimeMillis ();
				}
			}

            // The method is async void and runs until its first await, so the button text is set
            // before the view is returned.
            UpdateCountdown();
            return view;
		}

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
			_Submit.Click += OnSubmitPin;
			_Back.Click += OnBackPressed;

			// Disabling also stops focus, so the keyboard cannot be brought up for the field.
			if (_DisablePinEntry) {
				_Pin.Enabled = false;
				_Pin.Focusable = false;
			}

			_Pin.TextChanged += PinTextChanged;
			_Help.Click += OnHelp;
			_Pin.EditorAction += OnEnteredPin;
			// Detached in OnDestroyView so the service stops writing into a destroyed view.
			SmsVerificationService.PinReceived += OnPinReceived;
		}

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			_Submit.Click -= OnSubmitPin;
			_Back.Click -= OnBackPressed;
			_Pin.TextChanged -= PinTextChanged;
			_Help.Click -= OnHelp;
			_Pin.EditorAction -= OnEnteredPin;
			SmsVerificationService.PinReceived -= OnPinReceived;
		}

		async void UpdateCountdown ()
		{
			// Polls every 100 ms while the fragment is added. Elapsed time uses integer division:
			// 15,900 ms gives 15 seconds, so the button shows "0:45".
			while (IsAdded) {
				var elapsedSeconds = (CommonUtils.CurrentTimeMillis () - _State.StartTime) / 1000L;
				if (elapsedSeconds >= 60L)
					break;
				// ShowingHelp only gates the one-time fade-in of the submit button per countdown.
				// RetryPinDelivery clears it so the animation replays.
				if (!_State.ShowingHelp) {
					var fadeInAnimation = new Android.Views.Animations.AlphaAnimation(0, 1);
					fadeInAnimation.Duration = 1500;
					_Submit.StartAnimation(fadeInAnimation);
					_State.ShowingHelp = true;
				}
				_SubmitTimer = String.Format("0:{0:00}", (60L - elapsedSeconds));
				// Once the user has typed a PIN, the button keeps PinTextChanged's text instead of
				// the timer.
				if (String.IsNullOrEmpty (_Pin.Text)) {
					_Submit.Text = _SubmitTimer;
				}
				await Task.Delay (100);
			}
			// The loop also ends when the fragment is removed. The wait is only marked complete if
			// it is still added.
			if (IsAdded) {
				_State.WaitedLongEnough = true;
				ShowAccountAlternatives ();
			}
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			outState.PutString (ExtraState, JsonUtils.SerializeObject (_State));
		}

		/// <summary>
		/// Changes the number and region that RetryPinDelivery resends to.
		/// </summary>
		public void UpdatePhoneNumber(string phoneNumber, string regionName) {
			_PhoneNumber = phoneNumber;
			_RegionName = regionName;
		}

		void ShowAccountAlternatives() {
			// Once the wait is over, the help text wraps the link phrase in bold coloured font
			// tags via the two placeholders. Otherwise it is cleared. The button is then refreshed
			// to match.
			_Help.TextFormatted = Html.FromHtml (_State.WaitedLongEnough ?
				Catalog.Format(Catalog.GetString("If you're still have trouble receiving a PIN, you can try to {0}connect using another account{1}", "A message display on the signup screen where users wait for a PIN code to be sent to them over SMS.  Sometimes SMS can not be delivered, so this gives the users a suggestion to try another type of account if they can't receive the SMS quickly.  {0} and {1} mark the beginning and end of the phrase 'connect using another account' so that this phrase can be turned into a hyperlink"), "<b><font color=\"#fef031\">", "</font></b>")
				: String.Empty);
			PinTextChanged (this, null);
		}

		void OnHelp (object sender, EventArgs e)
		{
			// Taps on the help text do nothing until the 60-second wait has passed.
			if (_State.WaitedLongEnough) {
				Signup.AbortPinEntry();
			}
		}

		void PinTextChanged (object sender, TextChangedEventArgs e)
		{
			// Returns early while the fragment is not resumed, leaving the button untouched.
			if (!IsResumed)
				return;
			_Submit.Text = Signup.ViewModel.LocalizedNext;
			if (String.IsNullOrEmpty(_Pin.Text)) {
				// Send-again is offered only after the wait and while PinRedeliveries is 0 or 1.
				// At 2 the empty-PIN button stays in its disabled look.
				if (_State.WaitedLongEnough && _State.PinRedeliveries < 2) {
					_Submit.Text = Signup.ViewModel.LocalizedSendPinAgain;
					_Submit.SetBackgroundResource(Resource.Drawable.BrightBlueButtonDrawable);
					_Submit.SetTextColor(Color.White);
				} else {
					_Submit.SetBackgroundResource(Resource.Drawable.DisabledBrightBlueButtonDrawable);
					_Submit.SetTextColor(new Color(145, 210, 228));
				}
			} else {
				_Submit.SetBackgroundResource(Resource.Drawable.BrightBlueButtonDrawable);
				_Submit.SetTextColor(Color.White);
			}
		}

		void OnEnteredPin (object sender, TextView.EditorActionEventArgs e)
		{
			// The keyboard's Done action submits only when a PIN is present.
			if (e.ActionId == ImeAction.Done && !String.IsNullOrEmpty(_Pin.Text)) {
				PlatformTasks.HideKeyboard (this);
				OnSubmitPin (this, null);
			}
		}

		void OnPinReceived (object sender, SmsVerificationService.PinReceivedEventArgs e)
		{
			// Guards against a PIN event arriving after the fragment is destroyed.
			if (IsDestroyed)
				return;
			_Pin.Text = e.Pin;
		}

		async void OnSubmitPin (object sender, EventArgs e)
		{
			// The button has two roles: with a PIN it submits, and with an empty field it retries
			// delivery only if its displayed text is the send-again label.
			if (!String.IsNullOrEmpty (_Pin.Text)) {
				try {
					await ViewModel.SubmitConfirmationPin (this, _Pin.Text, true);
                    Signup.CheckForAuthenticatedUser();
				} catch (SignupViewModel.InvalidPinException) {
					_Pin.Text = String.Empty;
					// The view model counts failures. The third failure, or any blocked response
					// below, ends PIN entry.
					if (ViewModel.FailedPinAttempts >= 3) {
						Signup.AbortPinEntry();
					}
				} catch (SignupViewModel.PinAuthBlockedException) {
					_Pin.Text = String.Empty;
					Signup.AbortPinEntry();
				} catch {
					// Other, random exceptions e.g. web exceptions.
				}
			} else if (_Submit.Text == Signup.ViewModel.LocalizedSendPinAgain) {
				RetryPinDelivery ();
			}
		}

		async void RetryPinDelivery ()
		{
			// Prevents overlapping redelivery requests from repeated taps.
			if (_State.RetryingPin)
				return;
			// Cleared so the button does not offer send-again while the request is in flight.
			_State.WaitedLongEnough = false;
			_State.RetryingPin = true;
			Exception ex = null;
			try {
				_Help.Text = String.Format ("Requesting PIN...");
				var seqRes = await ViewModel.SubmitPhoneNumber (this, _RegionName, _PhoneNumber, true);
				GA.TrackEvent (GA.Category.SignupPinRetry, GA.Action.RetriedSendingPin);
				// Restarting StartTime makes the next countdown begin again at 0:60.
				_State.StartTime = CommonUtils.CurrentTimeMillis ();
				_State.PinRedeliveries++;
			} catch (Exception e) {
				ex = e;
			}
			_State.RetryingPin = false;
			// On success the help text and fade-in flag are reset and the countdown loop restarts.
			// On failure the screen returns to the waited state with alternatives shown.
			if (ex == null) {
				_Help.Text = null;
				_State.ShowingHelp = false;
				PinTextChanged (this, null);
				UpdateCountdown ();
			} else {
				_State.WaitedLongEnough = true;
				ShowAccountAlternatives ();
			}
		}

		void OnBackPressed (object sender, EventArgs e)
		{
			Activity.FragmentManager.PopBackStack ();
		}
    }
}
