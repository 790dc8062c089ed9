/*
 * Shows another gamer's profile screen: their name, a square thumbnail header, and a child
 * fragment listing best scores, plus a menu to go back or flag and block the gamer. OnCreate reads
 * the gamer id and an origin flag from Arguments and builds the view model. OnCreateView wires up
 * the views and starts the async UpdateScreen, which fills _GamerProfile; the flag action and the
 * thumbnail load both depend on that profile. The bitmap tracker follows OnStart, OnStop and
 * OnDestroyView, and OnDestroyView also cancels the shared token so pending thumbnail loads stop.
 */
using System;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Support.V4.View;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Core;
using Core.Html;
using Core.Util;
using Gartevia;
using Message = Android.OS.Message;
using String = Java.Lang.String;
using Core.Model;

namespace App.Droid
{
	public class GamerProfileFragment : ViewModelFragment
	{

		OmletBitmapTracker _Tracker;
		/// <summary>
		/// Set from the "From.UserProfile" argument; when true, the profile button goes back to the
		/// previous screen instead of opening a new activity.
		/// </summary>
		bool _GameProfile = false;
		const string FragmentTagBestScore = "FragmentTagBestScore";
		GamerBestScoresFragment _GamerBestScoresFragment;
		GamerProfileViewModel _GamerProfileViewModel;
		CancellationTokenSource _CancellationSource;
		ImageView _ThumbnailView;
		/// <summary>
		/// Holds a reference to a cached bitmap; the old reference is released before a new one
		/// replaces it.
		/// </summary>
		OmletBitmapLoader.CachedBitmap _ThumbnailImage;
		ImageView _Btn_Profile;
		TextView _Name;
		RelativeLayout _ProfileRegion;
		Typeface _TypeFace;
		string _GamerId;
		/// <summary>
		/// Stays null until UpdateScreen's fetch returns, and while it is null the flag menu action
		/// does nothing.
		/// </summary>
		LDContactProfile _GamerProfile;

		public GamerProfileFragment()
		{
			// Required empty public constructor
		}

		public override void OnCreate(Bundle savedInstanceState)
		{

			base.OnCreate(savedInstanceState);

			// Create your fragment here
			_TypeFace = Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
			// Arguments must be set by the creator of the fragment, with the keys
			// "From.UserProfile" and "gamerid".
			_GameProfile = Arguments.GetBoolean("From.UserProfile");
			_GamerId = Arguments.GetString("gamerid");
			_Tracker = new OmletBitmapTracker();
			_CancellationSource = new CancellationTokenSource();
			_GamerProfileViewModel = new GamerProfileViewModel(_GamerId);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			// Without this call, OnCreateOptionsMenu is never invoked and the flag item never
			// appears.
			SetHasOptionsMenu(true);
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.gamerprofilemenu, menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					Activity.OnBackPressed();
					return true;
				case Resource.Id.action_flag:
					// Flagging needs the loaded profile name for the dialog text and an available
					// network; if either is missing, the item is consumed with no feedback.
					if (_GamerProfile == null || !DroidUtil.CheckIfNetworkAvailable(Activity))
					{
						return true;
					}
					ExceptionSupport.IgnoreExceptions(PlatformTasks.ConfirmationDialog(this, _GamerProfileViewModel.LocalizedFlagForModeration(_GamerProfile.Name), _GamerProfileViewModel.LocalizedIfYouReportThisPerson, _GamerProfileViewModel.LocalizedCancel, _GamerProfileViewModel.LocalizedBlock).ContinueWith(task =>
					{
						// Only a completed dialog whose result is true, meaning the block button
						// was pressed, goes on to flag the user.
						if (task.IsCanceled || task.IsFaulted)
							return;
						var result = task.Result;
						if (result)
						{
							FlagUser();
							Core.GA.TrackEvent(Core.GA.Category.Games, Core.GA.Action.Back, "FlagUser");
						}
					}), true);
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		/// <summary>
		/// Blocks the gamer, waits for the user to dismiss the confirmation alert, and only then
		/// leaves the screen.
		/// </summary>
		public async void FlagUser()
		{
			await GamesUtil.BlockUser(_GamerId, "GamerProfileFragment");
			await PlatformTasks.AlertDialog(this, _GamerProfileViewModel.LocalizedReportedTitle, _GamerProfileViewModel.LocalizedReported);
			Activity.OnBackPressed();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.gamer_profile, null);
			FrameLayout _GameBestScore = view.FindViewById<FrameLayout>(Resource.Id.gamerbestscore);
			_Btn_Profile = view.FindViewById<ImageView>(Resource.Id.btn_gamer_profile);
			_Btn_Profile.Click += PersonalProfileBtnClick;
			_Name = view.FindViewById<TextView>(Resource.Id.v_name);

			_ThumbnailView = view.FindViewById<ImageView>(Resource.Id.profilethumbnail);
			_ProfileRegion = view.FindViewById<RelativeLayout>(Resource.Id.gamerprofileinfo);

			DisplayMetrics metrics = new DisplayMetrics();
			Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
			// The profile region's height is set to the screen width, so the header is square; a
			// 1080-pixel-wide display gives a 1080-pixel-tall header.
			int width = metrics.WidthPixels;

			ViewGroup.LayoutParams layoutParams = _ProfileRegion.LayoutParameters;
			layoutParams.Height = width;
			_ProfileRegion.LayoutParameters = layoutParams;

			UpdateScreen();

			var scrollview = view.FindViewById<CoordinatedHeader>(Resource.Id.scrollview_for_gamer_profile);

			// Posted so the scroll view receives the header height after the view has been
			// returned and attached.
			view.Post(() => 
			{
				scrollview.storeCoordinate(0, width);
			});

			return view;
		}

		public async void UpdateScreen()
		{
			if (IsDestroyed || IsDetached)
			{
				return;
			}

			_GamerProfile = await _GamerProfileViewModel.GetContactProfile();

			// Checked again after the await, because the fragment may have been destroyed or
			// detached while the profile was loading.
			if (_GamerProfile == null || IsDestroyed || IsDetached)
			{
				return;
			}

			// If the profile has no name, the gamer id is shown and used as the activity title.
			_Name.Text = (string.IsNullOrEmpty(_GamerProfile.Name)) ? _GamerId : _GamerProfile.Name;
			Activity.Title = _Name.Text;

			var stats = await GamesUtil.GetGameStats(_GamerId);
			// When stats is null, WinCount keeps whatever value it had before.
			if (stats != null)
			{
				_GamerProfileViewModel.WinCount = stats.Won;
			}

			LoadThumbnail(_GamerProfileViewModel.GetGamerThumbnailHash(_GamerProfile));
		}

		public override void OnStart()
		{
			base.OnStart();
			_Tracker.OnStart();
		}

		public override void OnResume()
		{
			base.OnResume();
			// Runs on every resume; ShowBestScore adds the fragment only if none exists under the
			// tag, so repeated resumes do not stack copies.
			ShowBestScore(this, null);
		}

		public override void OnStop()
		{
			_Tracker.OnStop();
			base.OnStop();
		}

		public override void OnDestroyView()
		{
			// Detaches the handler before the view goes away, so the button no longer holds a
			// reference to this fragment.
			_Btn_Profile.Click -= PersonalProfileBtnClick;
			_Tracker.OnDestroyView();
			_CancellationSource.Cancel();
			base.OnDestroyView();
		}

		async void PersonalProfileBtnClick(object sender, EventArgs e)
		{
			Core.GA.TrackEvent(Core.GA.Category.GamerProfile, Core.GA.Action.ViewUserProfile);
			var gamerIsMyContact = await _GamerProfileViewModel.IsContact();
			// Opening the profile is allowed only for contacts, or for gamers who have a completed
			// challenge with the user.
			if (!gamerIsMyContact && !GamesUtil.HasCompletedChallenge(_GamerId))
			{
				Toast.MakeText(Activity, _GamerProfileViewModel.LocalizedNoChat, ToastLength.Short).Show();
				return;
			}

			if (_GameProfile)
			{
				Activity.OnBackPressed();
			}
			else
			{
				var identity = await _GamerProfileViewModel.GetElvoraIdentity();
				if (identity.ParsedPrincipal.AllowsViewProfile(Core.App.Shared.Storage))
				{
					var userProfileIntent = new Intent(Activity, typeof(UserProfileActivity));
					userProfileIntent.PutExtra("Contact.Id", identity.Id);
					userProfileIntent.PutExtra("From.Feed", true);
					userProfileIntent.PutExtra("From.GameProfile", true);
					Activity.StartActivity(userProfileIntent);
					Activity.OverridePendingTransition(Resource.Animation.pushLeftIn, Resource.Animation.pushLeftOut);
				}
			}
		}

		void ShowBestScore(object sender, EventArgs e)
		{
			FragmentManager activity;
			// On API 17 and later, the scores fragment is nested with ChildFragmentManager; older
			// versions fall back to the activity's manager.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
			{
				activity = ChildFragmentManager;
			}
			else
			{
				activity = Activity.FragmentManager;
			}

			_GamerBestScoresFragment = activity.FindFragmentByTag(FragmentTagBestScore) as GamerBestScoresFragment;

			if (_GamerBestScoresFragment == null)
			{
				var args = new Bundle();
				args.PutString("gamerid", _GamerId);
				_GamerBestScoresFragment = new GamerBestScoresFragment();
				_GamerBestScoresFragment.Arguments = args;
				activity.BeginTransaction().Replace(Resource.Id.gamerbestscore, _GamerBestScoresFragment, FragmentTagBestScore).Commit();
			}
		}

		async void LoadThumbnail(byte[] thumbnailHash)
		{
			try
			{
				// The token is cancelled in OnDestroyView. Cancellation and any other load failure
				// end in the empty catch, which leaves the previous image in place.
				var bitmap = await OmletBitmapLoader.GetProfileBitmapAsync(Activity, thumbnailHash, 0, _CancellationSource.Token);
				if (_ThumbnailImage != null)
				{
					_ThumbnailImage.ReleaseReference();
				}
				_ThumbnailImage = bitmap;
				_ThumbnailView.SetImageBitmap(_ThumbnailImage.Bitmap);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Only records the back event for analytics; navigation itself is left to the caller.
		/// </summary>
		public override void OnBackPressed()
		{
			Core.GA.TrackEvent(Core.GA.Category.GamerProfile, Core.GA.Action.Back, Core.GA.BackLabels.GamerProfile);
		}
	}
}
