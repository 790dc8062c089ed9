/*
 * Shows the sign-up choices of Facebook, Google, email and, for some variants, phone with a
 * country-code picker. Each handler casts the host to SignupActivity and hands the entered value
 * to it. Listeners are attached in OnCreateView and detached in OnDestroyView. The region name,
 * region code and both text fields are saved in OnSaveInstanceState and restored in OnCreateView,
 * falling back to the view model's initial values. After an email is submitted, _SentEmailTo
 * remembers it, so while the field still holds that address the submit button offers to send again
 * and the trouble link is shown.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Android.Content;
using Core.Messaging;
using Android.App;
using Core.Html;
using Xamarin.Auth;
using Android.Util;
using Android.Text;
using Vernacular;

namespace App.Droid
{
	[Android.App.Activity (Label = "SignupAlternativeFragment")]
	public class SignupAlternativeFragment : SignupFragment
	{
		private ViewGroup _EmailSection;
		private ViewGroup _PhoneSection;

		private Button _Facebook;
		private Button _Google;

		private EditText _EmailAddress;
		private Button _EmailSubmit;
		private EditText _PhoneNumber;
		private TextView _CountryCode;
		private Button _PhoneSubmit;

		private RelativeLayout _CancelButton;

		/// <summary>
		/// Set only by OnEmail. EmailTextChanged compares it with the field to switch between the
		/// normal and the send-again state.
		/// </summary>
		private string _SentEmailTo;
		private TextView _SignupTrouble;

		private TextView _PhoneSectionTitle;

		/// <summary>
		/// These are the bundle keys for the values kept across recreation, written in
		/// OnSaveInstanceState and read in OnCreateView.
		/// </summary>
		private const string StateRegionName = "rn";
		private const string StateRegionCode = "rc";
		private const string StatePhoneNumber = "pn";
		private const string StateEmail = "em";

		/// <summary>
		/// _RegionName is the region code shown before the "+" and passed to SignupUsingPhone.
		/// _RegionCode is the numeric dialling code shown after it.
		/// </summary>
		private string _RegionName;
		private int _RegionCode;

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = (ViewGroup) inflater.Inflate (Resource.Layout.signup_alternative, null);
			_Facebook = view.FindViewById<Button> (Resource.Id.facebook);
			_Google = view.FindViewById<Button> (Resource.Id.google);
			_EmailAddress = view.FindViewById<EditText> (Resource.Id.EmailAddress);
			_EmailSubmit = view.FindViewById<Button> (Resource.Id.SignupSubmitEmail);
			_PhoneNumber = view.FindViewById<EditText> (Resource.Id.phone_number);
			_CountryCode = view.FindViewById<TextView> (Resource.Id.country_code);
			_PhoneSubmit = view.FindViewById<Button> (Resource.Id.SignupSubmitPhone);
			_CancelButton = view.FindViewById<RelativeLayout> (Resource.Id.cancel);
			_EmailSection = view.FindViewById<ViewGroup> (Resource.Id.SignupEmailSection);
			_PhoneSection = view.FindViewById<ViewGroup> (Resource.Id.SignupPhoneSection);
			_SignupTrouble = view.FindViewById<TextView> (Resource.Id.signup_trouble);

			// Strings.
			_Facebook.Text = Signup.ViewModel.LocalizedSignUpWithFacebook;
			_Facebook.Text = Signup.ViewModel.LocalizedConnectWithGoogle;
			_EmailSubmit.Text = Signup.ViewModel.LocalizedNext;
			_EmailAddress.Hint = Signup.ViewModel.LocalizedEnterYourEmail;
			_EmailAddress.InputType = InputTypes.TextVariationEmailAddress | InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;
			_SignupTrouble.TextFormatted = Android.Text.Html.FromHtml(Signup.ViewModel.LocalizedSignupTrouble);

			// Button Strings

			_Facebook.Text = Signup.ViewModel.LocalizedFacebook;
			_Google.Text = Signup.ViewModel.LocalizedGoogle;
			view.FindViewById<TextView>(Resource.Id.SubTitle).Text = Signup.ViewModel.LocalizedSignUpWithEmail;
			view.FindViewById<TextView>(Resource.Id.title).Text = Catalog.GetString ("Sign Up"); 
				// Listeners.
			_Facebook.Click += OnFacebook;
			_Google.Click += OnGoogle;
			_EmailSubmit.Click += OnEmail;
			_PhoneSubmit.Click += OnPhone;
			_PhoneSubmit.Text = Catalog.GetString ("Next");
			_EmailAddress.EditorAction += OnEmailDone;
			_PhoneNumber.EditorAction += OnPhoneDone;
			_PhoneNumber.Hint = Catalog.GetString ("Enter your phone number");
			_CancelButton.Click += OnCancel;
			_SignupTrouble.Click += OnSignupTrouble;
			_EmailAddress.TextChanged += EmailTextChanged;
			_PhoneNumber.TextChanged += PhoneTextChanged;
			_CountryCode.Click += OnCountryCode;

			// Invisible rather than Gone, so the hidden rows still take up their layout space.
			if (PlatformUtils.IsChina)
			{
				var facebook = view.FindViewById<RelativeLayout> (Resource.Id.FacebookButton);
				var google = view.FindViewById<RelativeLayout> (Resource.Id.GoogleButton);
				var twitter = view.FindViewById<RelativeLayout> (Resource.Id.TDeditText);
				var or = view.FindViewById<RelativeLayout> (Resource.Id.OrLayout);
				facebook.Visibility = ViewStates.Invisible;
				google.Visibility = ViewStates.Invisible;
				twitter.Visibility = ViewStates.Invisible;
				or.Visibility = ViewStates.Invisible;

			}


			// The phone section and its title are shown only for these two variants.
			// _PhoneSectionTitle is assigned only here and stays null otherwise.
			if (Signup.Variant == SignupViewModel.SignupVariant.Variation003 ||
			    Signup.Variant == SignupViewModel.SignupVariant.Variation006) {
				_PhoneSection.Visibility = ViewStates.Visible;
				_PhoneSectionTitle = view.FindViewById<TextView>(Resource.Id.PhoneNumberSubTitle);
				_PhoneSectionTitle.Text = Signup.ViewModel.LocalizedSignUpWithPhone;
				_PhoneSectionTitle.Visibility = ViewStates.Visible;
			} else {
				_PhoneSection.Visibility = ViewStates.Gone;
			}
		
			if (savedInstanceState != null) {
				// A missing saved value falls back to the view model's initial value, and an email
				// falls back to an empty field.
				_PhoneNumber.Text = savedInstanceState.GetString (StatePhoneNumber) ?? ViewModel.InitialPhoneNumber;
				_EmailAddress.Text = savedInstanceState.GetString (StateEmail) ?? "";
				_RegionName = savedInstanceState.GetString (StateRegionName) ?? ViewModel.InitialRegionISO;
				_RegionCode = savedInstanceState.GetInt (StateRegionCode, ViewModel.InitialRegionCode);
			} else {
				_RegionName = ViewModel.InitialRegionISO;
				_RegionCode = ViewModel.InitialRegionCode;
				_PhoneNumber.Text = ViewModel.InitialPhoneNumber;
			}
			// For example, _RegionName "US" with _RegionCode 1 displays as "US +1".
			_CountryCode.Text = string.Format ("{0} +{1}", _RegionName, _RegionCode);

			return view;
		}

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();

			// Stop listening.
			_Facebook.Click -= OnFacebook;
			_Google.Click -= OnGoogle;
			_EmailSubmit.Click -= OnEmail;
			_PhoneSubmit.Click -= OnPhone;
			_CancelButton.Click -= OnCancel;
			_EmailAddress.EditorAction -= OnEmailDone;
			_PhoneNumber.EditorAction -= OnPhoneDone;
			_EmailAddress.TextChanged -= EmailTextChanged;
			_PhoneNumber.TextChanged -= PhoneTextChanged;
			_CountryCode.Click -= OnCountryCode;
			_SignupTrouble.Click -= OnSignupTrouble;

			// Hides any keyboard still open from the email or phone field as the view goes away.
			PlatformTasks.HideKeyboard (this);
		}

		public override void OnResume()
		{
			base.OnResume ();

			// Re-runs the email check on every resume so the submit button's style, its label and
			// the trouble link match the current text and _SentEmailTo. This matters after
			// returning from an email sign-up. The handler ignores its arguments, so passing null
			// is fine.
			EmailTextChanged (this, null);
		}

		/// <summary>
		/// Any exception from the picker is swallowed and the previous region and label stay in
		/// place. Otherwise the exception would escape this async void handler.
		/// </summary>
		private async void OnCountryCode(object sender, EventArgs e)
		{
			try
			{
				var code = await ViewModel.ChooseCountryCodeAsync(this);
				_RegionName = code.Code;
				_RegionCode = code.PhoneCode;
				_CountryCode.Text = string.Format ("{0} +{1}", _RegionName, _RegionCode);
			}
			catch (Exception)
			{
			}
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState (outState);

			// The region is always written. The text views are null until OnCreateView has run, so
			// their text is saved only when they exist.
			outState.PutInt (StateRegionCode, _RegionCode);
			outState.PutString (StateRegionName, _RegionName);

			if (_PhoneNumber != null) {
				outState.PutString (StatePhoneNumber, _PhoneNumber.Text);
			}
			if (_EmailAddress != null) {
				outState.PutString (StateEmail, _EmailAddress.Text);
			}
		}

		/// <summary>
		/// An empty field only makes the button look disabled. It stays clickable, and OnEmail
		/// itself ignores empty input.
		/// </summary>
		private void EmailTextChanged (object sender, Android.Text.TextChangedEventArgs e)
		{
			if (String.IsNullOrEmpty(_EmailAddress.Text)) {
				_EmailSubmit.SetBackgroundResource (Resource.Drawable.button_disabled);
				_EmailSubmit.SetTextColor (new Android.Graphics.Color (145, 210, 228));
			} else {
				_EmailSubmit.SetBackgroundResource (Resource.Drawable.Button);
				_EmailSubmit.SetTextColor (Android.Graphics.Color.White);
			}


			// The trouble link is made visible only here, and this handler never hides it again.
			if (!String.IsNullOrEmpty(_SentEmailTo) && _SentEmailTo == _EmailAddress.Text) {
				_EmailSubmit.Text = Signup.ViewModel.LocalizedSendAgain;
				_SignupTrouble.Visibility = ViewStates.Visible;
			} else {
				_EmailSubmit.Text = Signup.ViewModel.LocalizedNext;
			}



		}

		private void PhoneTextChanged (object sender, Android.Text.TextChangedEventArgs e)
		{
			if (String.IsNullOrEmpty(_PhoneNumber.Text)) {
				_PhoneSubmit.SetBackgroundResource (Resource.Drawable.button_disabled);
				_PhoneSubmit.SetTextColor (new Android.Graphics.Color (145, 210, 228));
			} else {
				_PhoneSubmit.SetBackgroundResource (Resource.Drawable.Button);
				_PhoneSubmit.SetTextColor (Android.Graphics.Color.White);
			}
		}

		/// <summary>
		/// Records the analytics event first, then delegates. The host must be a SignupActivity or
		/// the cast throws.
		/// </summary>
		private void OnFacebook (object sender, EventArgs e)
		{
			GA.TrackEvent (GA.Category.Login, GA.Action.ClickedSignUpWithFacebook);
			((SignupActivity) Activity).SignupUsingFacebook();
		}

		private void OnGoogle (object sender, EventArgs e)
		{
			GA.TrackEvent (GA.Category.Login, GA.Action.StartedSignUpFlow_Google);
			((SignupActivity) Activity).SignupUsingGoogle();
		}

		/// <summary>
		/// _SentEmailTo is recorded before delegating, so the field at once reads as already sent,
		/// and the next text change shows the send-again label.
		/// </summary>
		private void OnEmail (object sender, EventArgs e)
		{
			var email = _EmailAddress.Text;
			if (!String.IsNullOrEmpty(email)) {
				GA.TrackEvent (GA.Category.Login, GA.Action.StartedSignUpFlow_Email);
				_SentEmailTo = email;
				((SignupActivity) Activity).SignupUsingEmail (email);
			}
		}

		/// <summary>
		/// Sends the region code, not the numeric dialling code, together with the raw number text.
		/// </summary>
		private void OnPhone (object sender, EventArgs e)
		{
			if (!String.IsNullOrEmpty(_PhoneNumber.Text)) {
				((SignupActivity) Activity).SignupUsingPhone (_RegionName, _PhoneNumber.Text);
			}
		}

		/// <summary>
		/// Cancel leaves this fragment by popping the activity's fragment back stack.
		/// </summary>
		private void OnCancel (object sender, EventArgs e)
		{
			Activity.FragmentManager.PopBackStack ();
		}

		/// <summary>
		/// Confirming the dialog opens a feedback email whose title includes the address currently
		/// in the email field. Cancelling does nothing.
		/// </summary>
		private void OnSignupTrouble(object sender, EventArgs e)
		{
			var title = Catalog.GetString("Check your spam folder", "After sending a confirmation email, if people are not receiving an email we tell them to check their spam folder.");
			var message = Catalog.GetString("Have you checked your spam folder for the confirmation email?");
			var cancel = Catalog.GetString("Cancel");
			var yes  = Catalog.GetString("I checked","On the pop-up for \"Did you check your spam folder?\" when your having trouble receiving an email to confirm your email address");
			PlatformTasks.ConfirmationDialog(this, title, message, cancel, yes).ContinueWith(t => {
				if (t.Result) {
					var subject = Catalog.GetString("Feedback");
					var to = "contact@feedback.example";
					var mailTitle = Catalog.Format(Catalog.GetString("I didn't receive a verification email for {0}", "{0} is an email address. This is a title of an email that the user will send to Elvora when they have not received a sign up email."), _EmailAddress.Text);
					var body = string.Empty;
					PlatformTasks.ComposeEmail (this, subject, to, mailTitle, body);

				}
			});
		}

		/// <summary>
		/// Any editor action on the field submits through OnEmail, with the same empty check.
		/// </summary>
		private void OnEmailDone(object sender, TextView.EditorActionEventArgs e)
		{
			OnEmail(this, null);
		}

		/// <summary>
		/// Any editor action on the phone field submits through OnPhone, which also ignores empty
		/// input.
		/// </summary>
		private void OnPhoneDone(object sender, TextView.EditorActionEventArgs e)
		{
			OnPhone(this, null);
		}
	}
}
