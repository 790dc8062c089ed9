/*
 * Decides whether the network-use consent dialog still has to be shown, shows it, and remembers
 * acceptance in app preferences. CTAComplete combines the device check, a skip flag kept for the
 * process lifetime and the stored preference. TryShowCTADialog builds the dialog only when that
 * combination is false.
 */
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
	public class CTAUtil {

		static string PREF_KEY_CTA = "NO_LONGER_SHOWING_CTA";
		/// <summary>
		/// Static, so it lasts for the whole process. It is set once the stored preference reads
		/// true, after which CTAComplete short-circuits without reading preferences.
		/// </summary>
		static bool _SkipCTANextTime = false;

		public CTAUtil ()
		{
		}

		public static bool DeviceNeedsCTA {
			get { 
				// As written, no device needs the dialog, so CTAComplete evaluates to true.
				return false;
			}
		}

		public static bool CTAComplete {
			get {
				return !DeviceNeedsCTA || _SkipCTANextTime
					|| NoLongerShowingCTA;
			}
		}

		public static bool NoLongerShowingCTA {
			get { 
				// Defaults to false when the key has never been saved.
				bool result = AppPreferences.Load ().Get<bool> (PREF_KEY_CTA, false);
				if (result) _SkipCTANextTime = true;
				return result;
			}
			set { 
				AppPreferences.Load ().Edit ().Set<bool> (PREF_KEY_CTA, value).Save ();
			}
		}

		/// <summary>
		/// Shows the consent check when it is still owed and returns true; the user then agrees
		/// (remembered, then onAccepted), declines (onDeclined) or opens the terms from the
		/// message's link (onLegal). Returns false, showing nothing, once the check is complete.
		/// </summary>
		public static bool TryShowCTADialog (Activity activity, Action onDeclined, Action onAccepted, Action onLegal)
		{
			if (CTAComplete)
				return false;

			var link = Vernacular.Catalog.GetString ("user agreement and privacy policy");
			var text = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Omlet uses your network connection to send and receive messages, which may incur data charges. See the {0}."), link);
			var message = new SpannableString (text);
			// Ordinal search for the link inside the formatted sentence. The translation must
			// contain the link text, otherwise start is -1 and the span range is invalid.
			var start = text.IndexOf (link, StringComparison.Ordinal);
			message.SetSpan (new MyClickableSpan { Click = v => onLegal () }, start, start + link.Length, SpanTypes.ExclusiveExclusive);

			var messageView = new TextView (activity);
			messageView.TextFormatted = message;
			// Without a link movement method, the ClickableSpan would not receive taps.
			messageView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

			// The dialog is not cancelable, so it closes only through Agree or Exit; tapping the
			// link calls onLegal and leaves the dialog open.
			new AlertDialog.Builder (activity)
				.SetTitle (Vernacular.Catalog.GetString ("Network access"))
				.SetView (messageView)
				.SetCancelable (false)
				.SetPositiveButton (Vernacular.Catalog.GetString ("Agree"), (s, e) => {
					// Stored before onAccepted runs, so the next CTAComplete check reads true.
					NoLongerShowingCTA = true;
					onAccepted ();
				})
				.SetNegativeButton (Vernacular.Catalog.GetString ("Exit"), (s, e) => onDeclined ())
				.Show ();
			return true;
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
