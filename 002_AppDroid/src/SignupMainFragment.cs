/*
 * Builds the signup screen. It inflates a form with phone, email, Facebook and Google sections,
 * shows only the sections that Signup.Variant selects, and hands each submit to the shared Signup
 * object. A second layout holds a ViewPager. Its nested adapter serves five learn-more slides and
 * then the form itself as the last page; the fragment starts on that last page and fades the pager
 * indicator and cancel button as the user swipes back toward it. Region, phone number, email and
 * page index go into the instance-state bundle and are read back in OnCreateView, except for the
 * sms feature, which always starts from view-model defaults. Event handlers added in OnCreateView
 * are removed in OnDestroyView, and OnDestroy releases the adapter and cancels the background
 * image load.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.View;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.Text.Method;
using Android.Runtime;

namespace App.Droid
{
	/// <summary>
	/// Implements View.IOnKeyListener so the pager layout can route key events to OnKey.
	/// </summary>
	[Activity(Label = "SignupMainFragment")]
	public class SignupMainFragment : SignupFragment, View.IOnKeyListener
	{
		private CirclePageIndicator _ViewPagerIndicator;
		private SignupFlowAdapter _SignupFlowAdapter;
		private ViewPager _ViewPager;
		private ViewGroup _SignupView;
		private Button _SubmitPhoneNumber;
		private Button _SubmitEmail;
		private TextView _LearnMore;
		private TextView _OtherAccount;
		private TextView _CountryCode;
		private EditText _PhoneNumber;
		private EditText _EmailAddress;
		private RelativeLayout _CancelButton;
		private TextView _PitchText;
		private ImageView _LogoImageView;
		private ImageView _BriveriaLogoImageView;

		private ViewGroup _FacebookSection;
		private ViewGroup _EmailSection;
		private ViewGroup _PhoneSection;
		private ViewGroup _PhoneInputRow;
		private ViewGroup _GoogleSection;
		private Android.Views.View _Separator;
		private LinearLayout _SignupForm;
		private RelativeLayout _Content;
		private ViewGroup _BottomBar;

		private Button _FacebookButton;
		private Button _GoogleButton;
		/// <summary>
		/// Holds the address from the last email submit. It lives on the fragment instance, not the
		/// view, so OnCreateView can refill the field after the view is rebuilt, and
		/// EmailTextChanged compares against it to offer a resend.
		/// </summary>
		private string _SentEmailTo;

		private TextView _SignupTrouble;
		private ImageView _CloseButton;

		private LinearLayout _FreeSmsEulaContainer;
		private TextView _FreeSmsEulaText;
		private TextView _FreeSmsTitle;
		private TextView _PowerByOmlet;

		/// <summary>
		/// _RegionName and _RegionCode are the ISO region name and the numeric dialling code. They
		/// are shown together in the country-code label and change only through OnCountryCode or
		/// state restore. OnSubmitNumber sends the name; GetPhoneNumber uses the code.
		/// </summary>
		private string _RegionName;
		private int _RegionCode;
		/// <summary>
		/// Stays -1 when the bundle lacks the page key. On a fresh start it becomes the index of
		/// the last pager page, which is the form.
		/// </summary>
		private int _InitialPage = -1;
		/// <summary>
		/// Each of these two flags makes its analytics event fire at most once per fragment
		/// instance.
		/// </summary>
		private bool _LearnedMore;
		private bool _LearnMoreSwipe;

		/// <summary>
		/// Bundle keys shared by OnSaveInstanceState and the restore branch of OnCreateView. Both
		/// must use the same constants or restored values fall back to defaults.
		/// </summary>
		const string StateCurrentPage = "cp";
		const string StateRegionName = "rn";
		const string StateRegionCode = "rc";
		const string StatePhoneNumber = "pn";
		const string StateEmail = "em";

		/// <summary>
		/// Set only when the account-wizard path starts Google sign-in, so OnResume finishes the
		/// activity once the user returns to it.
		/// </summary>
		private bool _GoBack;
		/// <summary>
		/// Created only inside the background image load for the "briveria-sms" feature. Otherwise
		/// it stays null and OnDestroy skips the cancel.
		/// </summary>
		private CancellationTokenSource _CancellationTokenSource;

		public SignupMainFragment()
		{
		}

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Set up signup view

			_SignupView = (ViewGroup)inflater.Inflate(Resource.Layout.signup_page2, null);
			_EmailSection = (ViewGroup)_SignupView.FindViewById(Resource.Id.email_section);
			_PhoneSection = (ViewGroup)_SignupView.FindViewById(Resource.Id.phone_section);
			_FacebookSection = (ViewGroup)_SignupView.FindViewById(Resource.Id.facebook_section);
			_GoogleSection = (ViewGroup)_SignupView.FindViewById(Resource.Id.google_section);
			_PhoneInputRow = (ViewGroup)_SignupView.FindViewById(Resource.Id.phone_input_row);

			_PhoneNumber = (EditText)_SignupView.FindViewById(Resource.Id.phone_number);
			_EmailAddress = (EditText)_SignupView.FindViewById(Resource.Id.email_address);
			_SubmitPhoneNumber = (Button)_SignupView.FindViewById(Resource.Id.submit_phone_number);
			_SubmitEmail = (Button)_SignupView.FindViewById(Resource.Id.submit_email);
			_SubmitEmail.Text = Signup.ViewModel.LocalizedNext;

			_Separator = _SignupView.FindViewById<Android.Views.View>(Resource.Id.section_separator);

			_OtherAccount = (TextView)_SignupView.FindViewById(Resource.Id.signup_sign_in_other);
			_LearnMore = (TextView)_SignupView.FindViewById(Resource.Id.signup_learn_more);
			_SubmitPhoneNumber = (Button)_SignupView.FindViewById(Resource.Id.submit_phone_number);
			_OtherAccount = (TextView)_SignupView.FindViewById(Resource.Id.signup_sign_in_other);
			_CountryCode = (TextView)_SignupView.FindViewById(Resource.Id.signup_country_code);
			_SignupForm = _SignupView.FindViewById<LinearLayout>(Resource.Id.signup_form);
			_Content = _SignupView.FindViewById<RelativeLayout>(Resource.Id.content);
			_BottomBar = (ViewGroup)_SignupView.FindViewById(Resource.Id.bottom_bar);

			_FacebookButton = (Button)_SignupView.FindViewById(Resource.Id.facebook_button);
			_FacebookButton.Text = ViewModel.LocalizedSignUpWithFacebook;

			_GoogleButton = (Button)_SignupView.FindViewById(Resource.Id.google_button);
			_GoogleButton.Text = ViewModel.LocalizedConnectWithGoogle;

			_LogoImageView = (ImageView)_SignupView.FindViewById(Resource.Id.signup_logo);

			_PhoneNumber.Hint = Signup.ViewModel.LocalizedEnterPhoneNumber;

			_PitchText = (TextView)_SignupView.FindViewById(Resource.Id.signup_pitch);
			_PitchText.Text = Vernacular.Catalog.GetString("Omlet is the most fun, collaborative and FREE way to stay connected on a chat app.", "A message displayed on the sign up screen to advertise what is awesome about Omlet.");

			_SubmitPhoneNumber.Text = Signup.ViewModel.LocalizedNext;

			_CloseButton = (ImageView)_SignupView.FindViewById(Resource.Id.cancel_button);
			// Hidden by default. Only the sms feature branch below makes it visible, and a click
			// cancels the activity through OnClose.
			_CloseButton.Visibility = ViewStates.Gone;
			_CloseButton.Click += OnClose;

			_FreeSmsEulaText = (TextView)_SignupView.FindViewById(Resource.Id.eula_briveria_sign_up);
			// Subscribed for every feature, but the container holding this text is made visible
			// only in the sms branch.
			_FreeSmsEulaText.Click += OnUserAgreement;

			// The feature string chooses the pitch text. The sms feature also swaps the branding,
			// shows the agreement link and the close button, and loads a background image.
			if (Signup.Feature == "gallery")
			{
				_PitchText.Text = Vernacular.Catalog.GetString("Sign in to Omlet to create shared albums in your BRIVERIA Gallery. This is the fastest way to send and receive photos from anyone in your address book.", "A message displayed on the sign up screen to advertise why users who discovered Omlet from the BRIVERIA gallery should sign in to Omlet.");
			}
			else if (Signup.Feature == "braribex-gallery")
			{
				_PitchText.Text = Vernacular.Catalog.GetString("Sign in to Omlet to create albums shared with friends. It's the fastest way to send and receive photos from anyone in your address book.", "A message displayed on the sign up screen to advertise why users who discovered Omlet from the BRIVERIA gallery should sign in to Omlet.");
			}
			else if (Signup.Feature == "briveria-sms")
			{
				_CloseButton.Visibility = ViewStates.Visible;
				_LogoImageView.Visibility = ViewStates.Gone;
				_BriveriaLogoImageView = (ImageView)_SignupView.FindViewById(Resource.Id.briveria_logo);
				_BriveriaLogoImageView.SetImageResource(Resource.Drawable.ic_briveria_brand);
				_BriveriaLogoImageView.Visibility = ViewStates.Gone;

				_FreeSmsTitle = (TextView)_SignupView.FindViewById(Resource.Id.briveria_signup_title);
				_FreeSmsTitle.Text = Signup.ViewModel.LocalizedFreeMessage;
				_FreeSmsTitle.Visibility = ViewStates.Visible;

				_PitchText.Text = Vernacular.Catalog.GetString("BRIVERIA free text messaging is a fun, free, and secure messaging platform.", "A message displayed on the sign up screen to advertise the BRIVERIA free text messaging.");
				_FreeSmsEulaContainer = (LinearLayout)_SignupView.FindViewById(Resource.Id.briveria_eula_views);
				SpannableString eulaText = new SpannableString(Signup.ViewModel.LocalizedUserAgreement);
				// Underlines the whole agreement text, from index 0 to its length, so it reads as
				// a link. The tap itself is handled by OnUserAgreement.
				eulaText.SetSpan(new UnderlineSpan(), 0, Signup.ViewModel.LocalizedUserAgreement.Length, (SpanTypes)0);
				_FreeSmsEulaText.TextFormatted = eulaText;
				_FreeSmsEulaText.MovementMethod = LinkMovementMethod.Instance;

				_PowerByOmlet = (TextView)_SignupView.FindViewById(Resource.Id.powerBy);
				_PowerByOmlet.Text = Signup.ViewModel.LocalizedPowerbyElvora;
				_FreeSmsEulaContainer.Visibility = ViewStates.Visible;

				_SubmitPhoneNumber.Text = Vernacular.Catalog.GetString("Continue");
				_PhoneNumber.Hint = Vernacular.Catalog.GetString("Enter number for this phone");

				// Load background image
				Android.Views.View background = _SignupView.FindViewById<Android.Views.View>(Resource.Id.bg);
				// The view and the window root are both painted black first, and they stay that
				// way until the asynchronously loaded image replaces this view's background.
				background.SetBackgroundColor(Color.Black);
				var root = background.RootView;
				root.SetBackgroundColor(Color.Black);
				// The async lambda is started and not awaited. Any failure while loading or
				// posting is only written to the console.
				Task.Factory.StartNew(async () => 
					{
						try
						{
							var imageResource = "Shared/Brand/brand_panel_bg_logo.jpg";
							// The source is created inside the task, so OnDestroy can cancel the
							// load only after this line has run.
							_CancellationTokenSource = new CancellationTokenSource();
							var bm = await OmletBitmapLoader.GetReducedBitmapFromAsset(
								Activity,
								imageResource,
								512,
								_CancellationTokenSource.Token);
							// The drawable is applied through the dispatch adapter and skipped
							// once the fragment is no longer added, because Resources cannot be
							// read from a detached fragment.
							new Core.DispatchAdapter().Invoke(() => {
								if (!IsAdded)
								{
									return;
								}
								Drawable background1 = new BitmapDrawable(Resources, bm);
								background.SetBackgroundDrawable(background1);
							});
						}
						catch (Exception ex)
						{
							System.Console.WriteLine(ex);
						}
					});
			}
			_SignupView.FindViewById<TextView>(Resource.Id.email_header).Text = Signup.ViewModel.LocalizedSignUpWithEmail;

			_SignupTrouble = (TextView)_SignupView.FindViewById(Resource.Id.signup_trouble);
			// The localized string carries HTML markup, which FromHtml turns into styled text.
			_SignupTrouble.TextFormatted = Android.Text.Html.FromHtml(Signup.ViewModel.LocalizedSignupTrouble);
			_SignupTrouble.Click += OnSignupTrouble;

			_LearnMore.Text = Signup.ViewModel.LocalizedLearnMore;
			_OtherAccount.Text = Signup.ViewModel.LocalizedSignUpOtherAccount;
			_FacebookButton.Text = Signup.ViewModel.LocalizedFacebook;

			// Handlers are attached before the phone text is set further down. Setting the
			// restored or initial number therefore runs PhoneTextChanged and styles the submit
			// button to match.
			_PhoneNumber.EditorAction += OnEnteredPhoneNumber;
			_PhoneNumber.TextChanged += PhoneTextChanged;

			_SubmitPhoneNumber.Click += OnSubmitNumber;

			_EmailAddress.EditorAction += OnEnteredEmail;
			_EmailAddress.TextChanged += EmailTextChanged;
			_EmailAddress.Hint = Vernacular.Catalog.GetString("Enter your email");
			_SubmitEmail.Click += OnSubmitEmail;
			// Refilling the field here runs EmailTextChanged, which switches the button to its
			// send-again label and shows the trouble link.
			if (!String.IsNullOrEmpty(_SentEmailTo))
			{
				_EmailAddress.Text = _SentEmailTo;
			}

			_LearnMore.Click += OnLearnMore;
			_OtherAccount.Click += OnOtherAccount;
			_CountryCode.Click += OnCountryCode;
			_FacebookButton.Click += OnFacebook;
			_GoogleButton.Click += OnGoogle;

			// Set up main view

			var main = inflater.Inflate(Resource.Layout.signup_page1, null);
			_ViewPagerIndicator = (CirclePageIndicator)main.FindViewById(Resource.Id.signup_indicator);
			_ViewPager = (ViewPager)main.FindViewById(Resource.Id.signup_viewpager);

			_SignupFlowAdapter = new SignupFlowAdapter (_SignupView);

			_ViewPager.Adapter = _SignupFlowAdapter;
			_ViewPagerIndicator.SetViewPager(_ViewPager);
			_ViewPager.PageScrolled += OnPageScrolled;
			// Makes the pager layout focusable in touch mode and gives it focus, so the key
			// listener set on it can receive key events.
			main.FocusableInTouchMode = true;
			main.RequestFocus();
			main.SetOnKeyListener(this);

			// On phones, the form and its content area are stretched to the full parent size
			// instead of the layout's own dimensions.
			if (!OmletApp.IsTablet)
			{
				var formParams = _SignupForm.LayoutParameters;
				formParams.Width = ViewGroup.LayoutParams.MatchParent;
				_SignupForm.LayoutParameters = formParams;

				var contentParams = _Content.LayoutParameters;
				contentParams.Width = ViewGroup.LayoutParams.MatchParent;
				contentParams.Height = ViewGroup.LayoutParams.MatchParent;
				_Content.LayoutParameters = contentParams;
			}

			_CancelButton = (RelativeLayout)main.FindViewById(Resource.Id.learnmore_cancel);
			_CancelButton.Click += OnCancelLearnMore;

			// Stops the EditText from restoring its own text during view-state restore. Otherwise
			// that restore could overwrite the value chosen below from the bundle or the view
			// model.
			_PhoneNumber.SaveEnabled = false;

			// The "briveria-sms" feature ignores saved state and always starts from the view
			// model's initial values.
			if (savedInstanceState != null && Signup.Feature != "briveria-sms")
			{
				// Falls back to -1 when the key is absent, matching the field's initial value.
				_InitialPage = savedInstanceState.GetInt(StateCurrentPage, -1);
				// Each ?? falls back to the view-model default when the bundle lacks that key.
				_PhoneNumber.Text = savedInstanceState.GetString(StatePhoneNumber) ?? ViewModel.InitialPhoneNumber;
				_RegionName = savedInstanceState.GetString(StateRegionName) ?? ViewModel.InitialRegionISO;
				_RegionCode = savedInstanceState.GetInt(StateRegionCode, ViewModel.InitialRegionCode);
				// A stored 0 counts as missing too: a bundle saved with region code 0 gives back
				// the view model's initial code.
				if (_RegionCode == 0)
				{
					_RegionCode = ViewModel.InitialRegionCode;
				}
				_EmailAddress.Text = savedInstanceState.GetString(StateEmail) ?? String.Empty;
			}
			else
			{
				// Either way the pager starts on index Count - 1, which is 5 with Count at 6, the
				// signup form.
				if (Core.PlatformUtils.IsBriveria && Signup.Feature != "gallery") 
				{
					_InitialPage = _SignupFlowAdapter.Count - 1;
				} 
				else
				{
					_InitialPage = _SignupFlowAdapter.Count - 1;
				}
				_RegionName = ViewModel.InitialRegionISO;
				_RegionCode = ViewModel.InitialRegionCode;
				_PhoneNumber.Text = ViewModel.InitialPhoneNumber;
			}
			// Shows the region and dialling code together, for example region "DK" with code 45
			// gives "DK +45". OnCountryCode rewrites the label in the same format.
			_CountryCode.Text = string.Format("{0} +{1}", _RegionName, _RegionCode);


			// Every section is hidden first, then the variant turns on only its own. A variant not
			// listed in the switch leaves all sections hidden.
			_Separator.Visibility = ViewStates.Gone;
			_PhoneSection.Visibility = ViewStates.Gone;
			_EmailSection.Visibility = ViewStates.Gone;
			_FacebookSection.Visibility = ViewStates.Gone;
			_GoogleSection.Visibility = ViewStates.Gone;
			switch (Signup.Variant)
			{
			case Core.SignupViewModel.SignupVariant.PhonePreferred:
				Activity.ActionBar.Title = Vernacular.Catalog.GetString("Phone Sign Up");
				Core.GA.TrackEvent(Core.GA.Category.Signup, Core.GA.Action.PhoneSignupFormShown);

				_PhoneSection.Visibility = ViewStates.Visible;
				break;
			// These phone-only variants also hide the bottom bar with the alternative sign-in
			// links.
			case Core.SignupViewModel.SignupVariant.SmallAlreadyVerified:
			case Core.SignupViewModel.SignupVariant.SpecificPhoneExclusive:
			case Core.SignupViewModel.SignupVariant.PhoneExclusive:
				Activity.ActionBar.Title = Vernacular.Catalog.GetString("Phone Sign Up");
				Core.GA.TrackEvent(Core.GA.Category.Signup, Core.GA.Action.AppendPhoneSignupFormShown);

				_PhoneSection.Visibility = ViewStates.Visible;
				_BottomBar.Visibility = ViewStates.Gone;

				// For the sms feature, a prefilled number hides the input row but keeps its space
				// (Invisible). ShowPhoneEntry makes the row visible again.
				if (Signup.Feature == "briveria-sms") 
				{
					if (!string.IsNullOrWhiteSpace (_PhoneNumber.Text)) 
					{
						_PhoneInputRow.Visibility = ViewStates.Invisible;
					} 
					else 
					{
						_PhoneInputRow.Visibility = ViewStates.Visible;
					}
				} 
				else 
				{
					// SpecificPhoneExclusive locks the number and country-code fields to the
					// prefilled values. ShowPhoneEntry is the only method here that unlocks them.
					if (Signup.Variant == Core.SignupViewModel.SignupVariant.SpecificPhoneExclusive)
					{
						_PhoneNumber.Enabled = false;
						_PhoneNumber.Focusable = false;
						_CountryCode.Enabled = false;
						_CountryCode.Focusable = false;
					}
				}
				break;
			case Core.SignupViewModel.SignupVariant.EmailOnly:
				Activity.ActionBar.Title = Vernacular.Catalog.GetString("Email Sign Up");
				_EmailSection.Visibility = ViewStates.Visible;
				break;
			// Default is the only variant that shows more than one section: the phone section, the
			// separator, and Facebook.
			case Core.SignupViewModel.SignupVariant.Default:
				Core.GA.TrackEvent(Core.GA.Category.Signup, Core.GA.Action.SignupPanelShown, null, null);

				_Separator.Visibility = ViewStates.Visible;
				_PhoneSection.Visibility = ViewStates.Visible;
				_FacebookSection.Visibility = ViewStates.Visible;
				break;
			case Core.SignupViewModel.SignupVariant.GoogleOnly:
				Core.GA.TrackEvent(Core.GA.Category.Signup, Core.GA.Action.GooglePanelShown, null, null);

				_GoogleSection.Visibility = ViewStates.Visible;
				break;
			case Core.SignupViewModel.SignupVariant.FacebookOnly:
				_FacebookSection.Visibility = ViewStates.Visible;
				break;
			}

			// The account-wizard path reads the account type from Arguments, so Arguments must be
			// set when the source is AccountWizard.
			if (Signup.Source == Core.SignupViewModel.SignupSource.AccountWizard) 
			{
				var loadingView = _SignupView.FindViewById<View> (Resource.Id.signup_chooser);
				var accountType = Arguments.GetString ("zaldaria.intent.extra.ACCOUNT_TYPE");
				// Facebook and Google start sign-in at once and hide the chooser view. Any other
				// type hides the bottom bar and the content.
				if (accountType == "facebook") 
				{
					loadingView.Visibility = ViewStates.Gone;
					Signup.SignupUsingFacebook ();	
				} 
				else if (accountType == "google") 
				{
					loadingView.Visibility = ViewStates.Gone;
					Signup.SignupUsingGoogle (null, false);
					// Marks the fragment so that OnResume closes the activity when the Google flow
					// hands control back.
					_GoBack = true;
				} 
				else 
				{
					_BottomBar.Visibility = ViewStates.Gone;
					_Content.Visibility = ViewStates.Gone;
				}
			}


			return _SignupView;
		}

		/// <summary>
		/// Undoes restrictions OnCreateView may apply. It shows the phone section and input row and
		/// re-enables fields locked for SpecificPhoneExclusive, while the other-account and
		/// learn-more links become invisible but keep their space.
		/// </summary>
		public void ShowPhoneEntry()
		{
			_PhoneSection.Visibility = ViewStates.Visible;
			_OtherAccount.Visibility = ViewStates.Invisible;
			_LearnMore.Visibility = ViewStates.Invisible;

			_PhoneNumber.Enabled = true;
			_PhoneNumber.Focusable = true;
			_CountryCode.Enabled = true;
			_CountryCode.Focusable = true;
			_PhoneInputRow.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Uses the numeric code, not the region name. For example, code 45 with text "12345678"
		/// gives "+45 12345678". The text is passed on as typed.
		/// </summary>
		public string GetPhoneNumber()
		{
			return string.Format("+{0} {1}", _RegionCode, _PhoneNumber.Text);
		}

		/// <summary>
		/// Region values are plain fields and are always written. Each view is null-checked, so
		/// nothing else is written if no view exists yet.
		/// </summary>
		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			outState.PutInt(StateRegionCode, _RegionCode);
			outState.PutString(StateRegionName, _RegionName);
			if (_ViewPager != null)
			{
				outState.PutInt(StateCurrentPage, _ViewPager.CurrentItem);
			}

			if (_PhoneNumber != null)
			{
				outState.PutString(StatePhoneNumber, _PhoneNumber.Text);
			}
			if (_EmailAddress != null)
			{
				outState.PutString(StateEmail, _EmailAddress.Text);
			}
		}

		public override void OnStart()
		{
			base.OnStart();
		}

		/// <summary>
		/// Removes each event handler added in OnCreateView. It dereferences every field without
		/// null checks, so it relies on OnCreateView having assigned all of them.
		/// </summary>
		public override void OnDestroyView()
		{
			base.OnDestroyView();
			_ViewPager.PageScrolled -= OnPageScrolled;

			_SubmitPhoneNumber.Click -= OnSubmitNumber;
			_LearnMore.Click -= OnLearnMore;
			_OtherAccount.Click -= OnOtherAccount;
			_CountryCode.Click -= OnCountryCode;
			_FacebookButton.Click -= OnFacebook;
			_GoogleButton.Click -= OnGoogle;
			_PhoneNumber.EditorAction -= OnEnteredPhoneNumber;
			_PhoneNumber.TextChanged -= PhoneTextChanged;
			_CancelButton.Click -= OnCancelLearnMore;
			_EmailAddress.EditorAction -= OnEnteredEmail;
			_EmailAddress.TextChanged -= EmailTextChanged;
			_SubmitEmail.Click -= OnSubmitEmail;

			_SignupTrouble.Click -= OnSignupTrouble;
			_CloseButton.Click -= OnClose;
			_FreeSmsEulaText.Click -= OnUserAgreement;
		}

		/// <summary>
		/// Detaching the adapter before disposing it keeps the pager from calling into a disposed
		/// adapter. Disposing it also clears the adapter's reference to the signup view.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
			if (_ViewPager != null)
			{
				_ViewPager.Adapter = null;
				_SignupFlowAdapter.Dispose ();
				_SignupFlowAdapter = null;
			}

			// The source is non-null only if the sms background load reached the point where it is
			// created.
			if (_CancellationTokenSource != null)
			{
				_CancellationTokenSource.Cancel();
			}
		}

		/// <summary>
		/// Records the active screen name on every resume, then closes the activity if the wizard
		/// path has already handed off to Google sign-in.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			Signup.ActiveScreen = "main";

			if (_GoBack)
			{
				Activity.Finish ();
			}
		}

		#region Back key

		/// <summary>
		/// Whenever a learn-more slide is showing, this consumes the event and scrolls to the form
		/// page. On the form page it returns false, so the activity handles the event normally.
		/// </summary>
		public bool OnKey(View v, Keycode keyCode, KeyEvent e)
		{
			// Had to do this listener for "back" because OnKeyUp never got called
			// Not sure if this is because our ViewPager is consuming the event ...
			if (_ViewPager.CurrentItem < _SignupFlowAdapter.Count - 1)
			{
				_ViewPager.SetCurrentItem(_SignupFlowAdapter.Count - 1, true);
				return true;
			}
			return false;
		}

		#endregion

		#region phone entry


		/// <summary>
		/// Only changes how the submit button looks. Empty-text submits are still blocked by the
		/// checks in OnSubmitNumber and OnEnteredPhoneNumber. The sms feature uses its own disabled
		/// background and text color.
		/// </summary>
		private void PhoneTextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(_PhoneNumber.Text))
			{
				if (Signup.Feature == "briveria-sms") 
				{
					_SubmitPhoneNumber.SetBackgroundResource(Resource.Drawable.briveria_disabled_submit_btn_bg);
					_SubmitPhoneNumber.SetTextColor(new Android.Graphics.Color(255, 255, 255, 128));
				}
				else
				{
					_SubmitPhoneNumber.SetBackgroundResource(Resource.Drawable.disabled_submit_btn_bg);
					_SubmitPhoneNumber.SetTextColor(new Android.Graphics.Color(145, 210, 228));
				}
			}
			else
			{
				_SubmitPhoneNumber.SetBackgroundResource(Resource.Drawable.submit_btn_bg);
				_SubmitPhoneNumber.SetTextColor(Android.Graphics.Color.White);
			}
		}

		/// <summary>
		/// Reacts only to the IME Done action with non-empty text. Other actions and an empty field
		/// leave the keyboard open.
		/// </summary>
		void OnEnteredPhoneNumber(object sender, TextView.EditorActionEventArgs e)
		{
			if (e.ActionId == ImeAction.Done && !string.IsNullOrEmpty(_PhoneNumber.Text))
			{
				Core.PlatformTasks.HideKeyboard(this);
				OnSubmitNumber(this, null);
			}
		}
		#endregion

		/// <summary>
		/// Reports Canceled to the caller before finishing, so the launching code can tell a
		/// dismissal from a completed sign-up.
		/// </summary>
		private void OnClose(object sender, EventArgs e)
		{
			Activity.SetResult(Result.Canceled);
			Activity.Finish();
		}

		/// <summary>
		/// Sends the ISO region name and the raw typed text, not the formatted string that
		/// GetPhoneNumber builds.
		/// </summary>
		private async void OnSubmitNumber(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(_PhoneNumber.Text))
			{
				Core.PlatformTasks.HideKeyboard(this);
				Signup.SignupUsingPhone(_RegionName, _PhoneNumber.Text);
			}
		}

		#region Email sign up
		/// <summary>
		/// The button label depends on _SentEmailTo. If "a@b" was submitted and the field reads
		/// "a@b" again, the label becomes the send-again text and the trouble link is shown; any
		/// other text restores the Next label.
		/// </summary>
		private void EmailTextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(_EmailAddress.Text))
			{
				_SubmitEmail.SetBackgroundResource(Resource.Drawable.disabled_submit_btn_bg);
				_SubmitEmail.SetTextColor(new Android.Graphics.Color(145, 210, 228));
			}
			else
			{
				_SubmitEmail.SetBackgroundResource(Resource.Drawable.submit_btn_bg);
				_SubmitEmail.SetTextColor(Android.Graphics.Color.White);
			}

			// The trouble link is only ever made visible here. Editing the address away again does
			// not hide it.
			if (!string.IsNullOrEmpty(_SentEmailTo) && _SentEmailTo == _EmailAddress.Text)
			{
				_SubmitEmail.Text = Signup.ViewModel.LocalizedSendAgain;
				_SignupTrouble.Visibility = ViewStates.Visible;
			}
			else
			{
				_SubmitEmail.Text = Signup.ViewModel.LocalizedNext;
			}
		}

		/// <summary>
		/// Same Done-and-non-empty rule as the phone field, then reuses the submit path.
		/// </summary>
		void OnEnteredEmail(object sender, TextView.EditorActionEventArgs e)
		{
			if (e.ActionId == ImeAction.Done && !string.IsNullOrEmpty(_EmailAddress.Text))
			{
				Core.PlatformTasks.HideKeyboard(this);
				OnSubmitEmail(this, null);
			}
		}


		/// <summary>
		/// The address is recorded before the request so that later text changes can compare
		/// against it.
		/// </summary>
		private void OnSubmitEmail(object sender, EventArgs e)
		{
			if (!String.IsNullOrEmpty(_EmailAddress.Text))
			{
				_SentEmailTo = _EmailAddress.Text;
				Core.PlatformTasks.HideKeyboard(this);
				Signup.SignupUsingEmail(_EmailAddress.Text, false);
			}
		}

		/// <summary>
		/// Asks whether the spam folder was checked. The continuation reads t.Result, and only a
		/// positive answer opens an email draft whose title contains the address currently in the
		/// field, which may differ from _SentEmailTo.
		/// </summary>
		private void OnSignupTrouble(object sender, EventArgs e)
		{
			string title = Vernacular.Catalog.GetString("Check your spam folder", "After sending a confirmation email, if people are not receiving an email we tell them to check their spam folder.");
			string message = Vernacular.Catalog.GetString("Have you checked your spam folder for the confirmation email?");
			string no = Vernacular.Catalog.GetString("Cancel");
			string yes = Vernacular.Catalog.GetString("I checked", "On the pop-up for \"Did you check your spam folder?\" when your having trouble receiving an email to confirm your email address");
			Core.PlatformTasks.ConfirmationDialog(this, title, message, no, yes, false)
				.ContinueWith(t =>
				{
					if (t.Result)
					{
						string subject = Vernacular.Catalog.GetString("Feedback");
						string email = "contact@support.example";
						string title1 = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("I didn't receive a verification email for {0}", "{0} is an email address. This is a title of an email that the user will send to Omlet when they have not received a sign up email."), _EmailAddress.Text);
						string description = string.Empty;
						Core.PlatformTasks.ComposeEmail(this, subject, email, title1, description);
					}
				});
		}

		/// <summary>
		/// The option index maps to the array order: 0 opens the privacy policy and 1 the EULA. Any
		/// other result is ignored, and the continuation runs only if the selection task completed
		/// normally.
		/// </summary>
		void OnUserAgreement(object sender, EventArgs e)
		{
			string title = Vernacular.Catalog.GetString("User agreement");
			string[] options = {Vernacular.Catalog.GetString("Privacy policy"), Vernacular.Catalog.GetString("EULA")};
			Task<int> task = Core.PlatformTasks.OptionsSelection(this, title, options);
			task.ContinueWith(t =>
			{
				switch (t.Result)
				{
				default:
					break;
				case 0:
					ElvoraUtil.ShowPrivacy(this);
					break;
				case 1:
					ElvoraUtil.ShowEula(this);
					break;
				}
			}, TaskContinuationOptions.OnlyOnRanToCompletion);
		}
		#endregion

		/// <summary>
		/// Hides the keyboard before showing the brand intro. The analytics event is sent only on
		/// the first press.
		/// </summary>
		private void OnLearnMore(object sender, EventArgs e)
		{
			if (!_LearnedMore)
			{
				Core.GA.TrackEvent(Core.GA.Category.Signup, Core.GA.Action.LearnMoreButtonPressed);
				_LearnedMore = true;
			}
			Core.PlatformTasks.HideKeyboard(this);
			Signup.ShowBrandIntro(true);
		}

		/// <summary>
		/// Jumps straight back to the form page, the same target as OnKey.
		/// </summary>
		private void OnCancelLearnMore(object sender, EventArgs e)
		{
			_ViewPager.SetCurrentItem(_SignupFlowAdapter.Count - 1, true);
		}

		/// <summary>
		/// Hides the keyboard before handing off to the alternative sign-up flow. The same pattern
		/// is used by the Facebook and Google handlers below.
		/// </summary>
		private void OnOtherAccount(object sender, EventArgs e)
		{
			Core.GA.TrackEvent(Core.GA.Category.Signup, Core.GA.Action.SignInOtherClicked);
			Core.PlatformTasks.HideKeyboard(this);
			Signup.AlternativeSignup(true);
		}

		private void OnFacebook(object sender, EventArgs e)
		{
			Core.GA.TrackEvent(Core.GA.Category.Signup, Core.GA.Action.FacebookSelected, null, null);
			Core.PlatformTasks.HideKeyboard(this);
			Signup.SignupUsingFacebook();
		}

		private void OnGoogle(object sender, EventArgs e)
		{
			Core.GA.TrackEvent(Core.GA.Category.Signup, Core.GA.Action.GoogleSelected, null, null);
			Core.PlatformTasks.HideKeyboard(this);
			Signup.SignupUsingGoogle(null, false);
		}

		/// <summary>
		/// Awaits the chooser and updates both region fields and the label together. If the chooser
		/// throws, the exception is caught and the previous region stays in place.
		/// </summary>
		private async void OnCountryCode(object sender, EventArgs e)
		{
			try
			{
				Core.SignupViewModel.CountryCode code = await ViewModel.ChooseCountryCodeAsync(this);
				_RegionName = code.Code;
				_RegionCode = code.PhoneCode;
				_CountryCode.Text = string.Format("{0} +{1}", _RegionName, _RegionCode);
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Forwards scroll progress to the indicator, then derives a shared alpha for the cancel
		/// button and indicator from how far the pager sits from the form page.
		/// </summary>
		private void OnPageScrolled(object sender, ViewPager.PageScrolledEventArgs e)
		{
			_ViewPagerIndicator.OnPageScrolled(e.Position, e.PositionOffset, e.PositionOffsetPixels);

			int n = _SignupFlowAdapter.Count;
			// Position is the leftmost visible page, so any scroll that exposes a slide reports a
			// position below n - 1 and sends the swipe event once.
			if (!_LearnMoreSwipe && e.Position != n - 1)
			{
				Core.GA.TrackEvent(Core.GA.Category.Signup, Core.GA.Action.LearnMoreSwipe);
				_LearnMoreSwipe = true;
			}

			// Fade cancel and indicator in the last Learn More slide.

			float i, cancelAlpha;
			// On the form page both controls are fully transparent. Slides before n - 2 show them
			// fully opaque. Between slide n - 2 and the form, alpha drops twice as fast as the
			// offset: an offset of 0.25 gives 0.5, and any offset from 0.5 up gives 0.
			if (e.Position == n - 1)
			{
				i = 1;
				cancelAlpha = 0;
			}
			else
			{
				if (e.Position == n - 2)
				{
					var f = e.PositionOffset * 2;
					i = Math.Min(1, f);
					cancelAlpha = Math.Max(0, 1 - f);
				}
				else
				{
					i = 0;
					cancelAlpha = 1;
				}
			}

			// The Alpha property exists from Honeycomb onward. Older versions get a zero-duration
			// AlphaAnimation whose FillAfter holds the value.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
			{
				_CancelButton.Alpha = cancelAlpha;
				_ViewPagerIndicator.Alpha = cancelAlpha;
			}
			else
			{
				var a = new AlphaAnimation(cancelAlpha, cancelAlpha);
				a.Duration = 0;
				a.FillAfter = true;
				_CancelButton.StartAnimation(a);
				_ViewPagerIndicator.StartAnimation(a);
			}
			// Below 0.1 the controls are set to Gone so they stop taking touches. For example, an
			// offset of 0.46 gives alpha 0.08, which hides them.
			_CancelButton.Visibility = (cancelAlpha < 0.1f) ? ViewStates.Gone : ViewStates.Visible;
			_ViewPagerIndicator.Visibility = (cancelAlpha < 0.1f) ? ViewStates.Gone : ViewStates.Visible;
		}

		/// <summary>
		/// Serves the learn-more slides at positions 0 to Count - 2 and the shared signup view at
		/// position Count - 1. Each slide inflates its own page and loads its image asynchronously,
		/// and that load is cancelled when the page is destroyed.
		/// </summary>
		class SignupFlowAdapter : PagerAdapter
		{
			Android.Views.View _MainView;

			public SignupFlowAdapter(Android.Views.View main)
			{
				_MainView = main;
			}

			public override int Count
			{
				get
				{
					// Fixed at 6: five slides at indexes 0 to 4, then the form at index 5. The
					// panel arrays and the image asset names must cover indexes 0 to 4.
					return 6;
				}
			}

			public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
			{
				var viewPager = (ViewPager)container;

				// After Dispose clears the main view, the pager gets an empty placeholder view
				// instead of a null page.
				if (_MainView == null)
				{
					Core.Logger.WriteLine("MainView is null!");
					return new Android.Views.View(container.Context);
				}
				if (position == Count - 1)
				{
					// The same signup view is returned every time. It is added only when it has no
					// parent, because adding a view that already has a parent throws.
					if (_MainView.Parent == null)
					{
						viewPager.AddView(_MainView);
					}
					return _MainView;
				}

				var holder = (ViewGroup)((Activity)container.Context).LayoutInflater.Inflate(Resource.Layout.learnmore_page, null);
				var image = (ImageView)holder.FindViewById(Resource.Id.image);
				var title = (TextView)holder.FindViewById(Resource.Id.title);
				var text = (TextView)holder.FindViewById(Resource.Id.text);
				// The holder goes on the page's Tag so DestroyItem can find the cancellation
				// source and image again from the view alone.
				var vholder = new ViewHolder()
				{
					CancellationSource = new CancellationTokenSource(),
					Image = image,
				};

				holder.Tag = vholder;

				title.Text = Core.SignupViewModel.PanelTitle[position];
				text.Text = Core.SignupViewModel.PanelText[position];

				// The slide image is chosen by position, so position 2 loads
				// "Shared/Signup/signup_panel2.jpg".
				var imageResource = string.Format("Shared/Signup/signup_panel{0}.jpg", position);
				viewPager.AddView(holder);
				LoadImage(image, vholder, imageResource);
				return holder;
			}

			/// <summary>
			/// Sizes the decode by the larger of the image view's current width and height, then
			/// sets the bitmap only if the page was not destroyed meanwhile.
			/// </summary>
			private async void LoadImage(ImageView image, ViewHolder holder, string resource)
			{
				var context = image.Context;
				var dim = Math.Max(image.Width, image.Height);
				var token = holder.CancellationSource.Token;
				Bitmap bm = null;
				try
				{
					bm = await OmletBitmapLoader.GetReducedBitmapFromAsset(
						context,
						resource,
						dim,
						token);
					// DestroyItem cancels this token. Checking it after the await sends a late
					// result to the catch block instead of onto a removed view.
					token.ThrowIfCancellationRequested();
					image.SetImageBitmap(bm);
				}
				catch
				{
					if (bm != null)
					{
						bm.Recycle();
						bm.Dispose();
					}
				}
			}

			/// <summary>
			/// InstantiateItem returns the page view itself as the key object, so reference
			/// equality is enough.
			/// </summary>
			public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
			{
				return view == @object;
			}

			/// <summary>
			/// Every page is removed from the pager, but only slides are torn down. The signup view
			/// at the last position is kept because it is reused the next time that page is
			/// created.
			/// </summary>
			public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
			{
				var viewPager = (ViewPager)container;
				var view = (Android.Views.View)@object;
				viewPager.RemoveView(view);
				if (position != Count - 1)
				{
					var viewGroup = view as ViewGroup;
					var holder = viewGroup.Tag as ViewHolder;
					// Cancelling first stops an in-flight LoadImage from setting a bitmap on the
					// view being disposed.
					holder.CancellationSource.Cancel();
					var bitmapDrawable = holder.Image.Drawable as BitmapDrawable;
					if (bitmapDrawable != null)
					{
						var bm = bitmapDrawable.Bitmap;
						if (bm != null)
						{
							// Hack to recycle bitmaps. Does not call GC.
							// Without this the app can be quite large in memory if user
							// scrolls to the last image and then immediately backtracks
							// because the garbage is not collected until enough memory
							// pressure accumulates.
							bm.Recycle();
							bm.Dispose();
							bitmapDrawable.Dispose();
						}
					}

					// Clears the image so the view no longer points at the recycled bitmap before
					// the view is disposed.
					holder.Image.SetImageBitmap(null);
					view.Dispose();
				}
			}

			/// <summary>
			/// On explicit disposal the reference to the signup view is dropped. After that,
			/// InstantiateItem logs and returns placeholder pages.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
				if (disposing)
				{
					Core.Logger.WriteLine("Disposing SignupFlowAdapter.");
					_MainView = null;
				}
			}

			/// <summary>
			/// Derives from Java.Lang.Object because View.Tag accepts only Java objects. It carries
			/// the slide's cancellation source and image view from InstantiateItem to DestroyItem.
			/// </summary>
			class ViewHolder : Java.Lang.Object
			{
				public ViewHolder() : base()
				{ }

				public CancellationTokenSource CancellationSource
				{ get; set; }

				public ImageView Image
				{ get; set; }
			}
		}
	}
}
