/*
 * Shows the screen that confirms a verification email was sent. OnCreate reads the address from
 * the fragment arguments, and OnCreateView fills the localized texts and hides the custom action
 * bar for the email-registration variant. Both the back button and the "Didn't get an email?" text
 * pop the back stack. Their click handlers are attached in OnCreateView and detached in
 * OnDestroyView.
 */
using System;
using System.Text;
using System.Web;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core;
using Vernacular;

namespace App.Droid
{
	[Activity(Label = "SignupConfirmEmailFragment")]
    public class SignupConfirmEmailFragment : SignupFragment
    {
		public const string ExtraEmailAddress = "email";

		string _EmailAddress;

		RelativeLayout _CancelButton;
		TextView _NavTitle;
		TextView _CheckMessage;
		TextView _SentMessage;
		TextView _NoEmail;
		RelativeLayout _MyActionbar;

		public override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			// A missing argument becomes an empty string, so the formatted message shows no
			// address instead of a null.
			_EmailAddress = Arguments.GetString (ExtraEmailAddress) ?? String.Empty;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			Activity.ActionBar.Title = Catalog.GetString ("Verification sent!");

			var view = (ViewGroup) inflater.Inflate (Resource.Layout.signup_confirm_email, null);

			_MyActionbar = view.FindViewById<RelativeLayout> (Resource.Id.my_actionbar);
			// For this variant the layout's own action bar row is removed entirely (Gone, so it
			// takes no space).
			if (Signup.Variant == SignupViewModel.SignupVariant.EmailRegistration) {
				_MyActionbar.Visibility = ViewStates.Gone;
			}
			_CancelButton = view.FindViewById<RelativeLayout> (Resource.Id.backButton);
			_SentMessage = view.FindViewById<TextView> (Resource.Id.sent_message);
			_CheckMessage = view.FindViewById<TextView> (Resource.Id.check_message);
			_NoEmail = view.FindViewById<TextView> (Resource.Id.no_email);
            var ph = Catalog.GetString("We've sent an email to {0}", "https://translations.example/translation/2014_June_V1/EmailConfirmHtmlProvider_147.jpg");
			_SentMessage.Text = Catalog.Format(ph, _EmailAddress);
			_CheckMessage.TextFormatted = Html.FromHtml (Catalog.GetString("Please <b>Check Your Email</b>"));
			_NoEmail.Text = Catalog.GetString("Didn't get an email?", "https://translations.example/translation/2014_June_V1/EmailConfirmHtmlProvider_184.jpg");
			view.FindViewById<TextView> (Resource.Id.ConfirmAction).Text = Catalog.GetString ("Verification sent!");
			_CancelButton.Click += OnCancel;
			// Tapping "Didn't get an email?" does the same as cancel and returns to the previous
			// fragment on the back stack.
			_NoEmail.Click += OnCancel;
			return view;
		}

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			// These removals pair with the subscriptions in OnCreateView, so each created view
			// holds exactly one OnCancel handler per control.
			_CancelButton.Click -= OnCancel;
			_NoEmail.Click -= OnCancel;
		}

		void OnCancel (object sender, EventArgs e)
		{
			Activity.FragmentManager.PopBackStack ();
		}
    }
}
