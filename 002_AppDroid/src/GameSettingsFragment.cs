/*
 * Shows a settings screen with an arcade header and one switch for accepting challenges, whose
 * state mirrors the view model's opt-in flag. Each toggle passes the new state to the view model
 * and records an opt-in or opt-out analytics event.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;


namespace App.Droid
{
	public class GameSettingsFragment : Fragment
	{
		private GameSettingsViewModel _ViewModel;
		private Switch _AcceptChallengeSwitch;

		public GameSettingsFragment () : base ()
		{
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_ViewModel = new GameSettingsViewModel ();
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{			

			var v = inflater.Inflate (Resource.Layout.ArcadeSettingsFragment, null);
			// Light grey background, RGB 241, 241, 241.
			v.SetBackgroundColor (Android.Graphics.Color.Rgb (241, 241, 241));
			var gameSettingsLayout = v.FindViewById<LinearLayout> (Resource.Id.gameSettingsLayout);
			gameSettingsLayout.AddView (CreateSettingsHeaderView (inflater, _ViewModel.LocalizedOmletArcade));

			// Accept challenges settings ***
			var avaiableForArcadeGamesSwitchLayout = CreateSettingsSwitchItemView (inflater, _ViewModel.LocalizedAcceptChallenge);
			gameSettingsLayout.AddView (avaiableForArcadeGamesSwitchLayout);
			_AcceptChallengeSwitch = avaiableForArcadeGamesSwitchLayout.FindViewById<Switch> (Resource.Id.switch_view);
			_AcceptChallengeSwitch.Checked = _ViewModel.IsOptedIn ? true : false;
			// Attached after the initial Checked value is set, so building the view does not
			// trigger an opt-in call.
			_AcceptChallengeSwitch.CheckedChange += AcceptChallengeUpdate;

			return v;
		}

		public override void OnResume ()
		{
			base.OnResume ();
			// Re-reads the flag when the fragment resumes. The handler is already attached, so a
			// changed value here fires AcceptChallengeUpdate, which sends that value to the view
			// model and logs an event.
			_AcceptChallengeSwitch.Checked = _ViewModel.IsOptedIn ? true : false;
		}

		public override void OnDestroyView ()
		{
			// Detached so the switch no longer calls into this fragment once its view is
			// destroyed.
			_AcceptChallengeSwitch.CheckedChange -= AcceptChallengeUpdate;
			base.OnDestroyView ();
		}

		private void AcceptChallengeUpdate (object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			_ViewModel.OptInToGaming (e.IsChecked);
			if (e.IsChecked) {
				GA.TrackEvent (GA.Category.Arcade, GA.Action.OptInGaming, null, null);
			} else {
				GA.TrackEvent (GA.Category.Arcade, GA.Action.OptOutGaming, null, null);
			}
		}

		private ViewGroup CreateSettingsHeaderView (LayoutInflater inflater, string title)
		{
			ViewGroup titleView = (ViewGroup)inflater.Inflate (Resource.Layout.ArcadeSettingsTitleRow, null);
			var titleTextView = titleView.FindViewById<TextView> (Resource.Id.settingsItemTitle);
			titleTextView.Text = title;
			return titleView;
		}

		private ViewGroup CreateSettingsSwitchItemView (LayoutInflater inflater, string title)
		{
			// Inflated without a parent; the caller adds the row to the settings list.
			ViewGroup titleView = (ViewGroup)inflater.Inflate (Resource.Layout.ArcadeSettingsSwitchRow, null);
			var titleTextView = titleView.FindViewById<TextView> (Resource.Id.settings_title_text);
			titleTextView.Text = title;
			return titleView;
		}
	}
}
