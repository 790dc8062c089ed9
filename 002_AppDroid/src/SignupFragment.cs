/*
 * Base for sign-up fragments, giving them the hosting SignupActivity's view model and its ISignup
 * interface. Both properties cast Activity, so the host must be SignupActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Android.Text.Style;
using Android.Text;
using Core.Messaging;
using Vernacular;

namespace App.Droid
{
	public abstract class SignupFragment : ViewModelFragment
	{
		protected SignupFragment ()
		{
		}

		protected SignupViewModel ViewModel
		{
			get {
				return (Activity as SignupActivity).ViewModel;
			}
		}

		protected ISignup Signup
		{
			get {
				return (SignupActivity) Activity;
			}
		}
	}
}
