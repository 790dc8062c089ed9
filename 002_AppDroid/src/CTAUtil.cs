using System;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Views.InputMethods;
using Android.Content;
using Core;
using Core.Nearby;
using Android.Support.V7.Widget;

namespace App.Droid
{
	/// <summary>
	/// Decides whether the consent check still has to be shown, keeping a preference for when it is
	/// no longer shown.
	/// </summary>
	public class CTAUtil {

		static string PREF_KEY_CTA = "NO_LONGER_SHOWING_CTA";
		static bool _SkipCTANextTime = false;

		public CTAUtil ()
		{
		}

		public static bool DeviceNeedsCTA {
			get { 
				return false;
			}
		}

		/// <summary>
		/// While DeviceNeedsCTA is false this is always true, and the preference is not read.
		/// </summary>
		public static bool CTAComplete {
			get {
				return !DeviceNeedsCTA || _SkipCTANextTime
					|| NoLongerShowingCTA;
			}
		}

		public static bool NoLongerShowingCTA {
			get { 
				bool result = AppPreferences.Load ().Get<bool> (PREF_KEY_CTA, false);
				// Reading a true value sets the in-memory flag, so CTAComplete holds for the rest
				// of the process even if the preference is later set back to false.
				if (result) _SkipCTANextTime = true;
				return result;
			}
			set { 
				AppPreferences.Load ().Edit ().Set<bool> (PREF_KEY_CTA, value).Save ();
			}
		}

		private class MyClickableSpan : ClickableSpan {
			public Action<View> Click;
			public override void OnClick (View widget)
			{
				if (Click != null)
					Click (widget);
			}
		}
	}
}
