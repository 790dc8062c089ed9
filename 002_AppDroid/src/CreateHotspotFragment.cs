/*
 * Builds the form for creating a hotspot chat. An optional feed id in the arguments decides which
 * view model constructor is used. The form fields get the view model's localized labels, and on
 * Create the fields are copied into the view model and StartGroupcast is called, but only if
 * location is available. The view model calls ShareNearbySuccess back, which returns the feed URI
 * as an OK result. Picking a photo goes through PhotoSelectionUtil and OnActivityResult, and
 * LoadFeedPicture then redraws it, using a cancellation source to skip or replace loads. Event
 * handlers are attached in OnCreateView and detached in OnDestroyView.
 */
using System;

using Android.OS;
using Android.Text;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Android.Graphics.Drawables;
using Android.Graphics;

using Core;
using Core.Model;

using Java.Lang;

using System.Threading;
using System.Threading.Tasks;

using Xamarin.Media;

using Android.Content;
using Android.App;
using Android.Provider;
using Android.Content.PM;
using Android.Database;

using System.Collections.Generic;
using System.IO;

using Thread = System.Threading.Thread;
using File = Java.IO.File;


namespace App.Droid
{
	public class CreateHotspotFragment : ViewModelFragment, ICreateHotspotNativeBinding, Core.Html.IContextProvider
	{
		CreateHotspotViewModel _ViewModel;

		RelativeLayout _DialogView;
		ImageView _ChatPhotoView;
		CompoundButton _PinSwitch;
		EditText _EditFeedNameText;
		TextView _ChatRoomTextView;

		TextView _ChangePhotoTextView;

		TextView _PinTextView;
		TextView _PinDescTextView;

		TextView _DurationTextView;
		TextView _DurationDescTextView;
		Spinner _DurationSpinner;

		Button _CreateHotspotButton;
		Button _CancelButton;

		OmletBitmapTracker _Tracker;

		byte[] _ActiveThumbnailHash;
		/// <summary>
		/// Replaced on each reload; canceling it stops the previous load's bitmap from reaching the
		/// photo view.
		/// </summary>
		CancellationTokenSource _ThumbnailLoadCancellationSource;

		/// <summary>
		/// Request code passed to PhotoSelectionUtil and matched again in OnActivityResult.
		/// </summary>
		public const int RequestSetFeedPicture = 1;

		long _FeedId;
		/// <summary>
		/// Used as the GetLong default, so it marks a missing feed id argument.
		/// </summary>
		const int FeedNotExist = -1;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// With no feed id argument, the constructor without a feed is used.
			_FeedId = Arguments.GetLong ("zaldaria.intent.extra.FEED_ID", CreateHotspotFragment.FeedNotExist);
			if (_FeedId == CreateHotspotFragment.FeedNotExist) {
				_ViewModel = new CreateHotspotViewModel (this);
			} else {
				_ViewModel = new CreateHotspotViewModel (this, _FeedId);
			}
			RegisterViewModel (_ViewModel);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_Tracker = new OmletBitmapTracker ();
			// The source starts canceled, so the first LoadFeedPicture call gets past its early
			// return even when the picture hashes compare equal.
			_ThumbnailLoadCancellationSource = new CancellationTokenSource();
			_ThumbnailLoadCancellationSource.Cancel();

			var view = inflater.Inflate (App.Droid.Resource.Layout.create_hotspot_fragment, null);
			_Tracker.RegisterDispose (view);

			_DialogView = view.FindViewById<RelativeLayout> (Resource.Id.createHotspotView);
			_Tracker.RegisterDispose (_DialogView);
			_ChatPhotoView = view.FindViewById<ImageView>(Resource.Id.chatPhoto);
			_Tracker.RegisterDispose (_ChatPhotoView);

			_ChangePhotoTextView = view.FindViewById<TextView>(Resource.Id.changePhoto);
			_Tracker.RegisterDispose (_ChangePhotoTextView);

			_ChatRoomTextView = view.FindViewById <TextView>(Resource.Id.chatRoomTitle);
			_Tracker.RegisterDispose (_ChatRoomTextView);

			_PinTextView = view.FindViewById<TextView>(Resource.Id.pinTitle);
			_Tracker.RegisterDispose (_PinTextView);

			_PinSwitch = view.FindViewById<CompoundButton>(Resource.Id.pinSwitch);
			_Tracker.RegisterDispose (_PinSwitch);
			_PinSwitch.Checked = false;

			_PinDescTextView = view.FindViewById<TextView>(Resource.Id.pinDescription);
			_Tracker.RegisterDispose (_PinDescTextView);

			_EditFeedNameText = view.FindViewById<EditText> (Resource.Id.displayName);
			_Tracker.RegisterDispose (_EditFeedNameText);

			_DurationTextView = view.FindViewById <TextView>(Resource.Id.durationTitle);
			_Tracker.RegisterDispose (_DurationTextView);

			_DurationDescTextView = view.FindViewById <TextView>(Resource.Id.durationDescription);
			_Tracker.RegisterDispose (_DurationDescTextView);

			_DurationSpinner = view.FindViewById<Spinner>(Resource.Id.spinner);
			// The spinner is filled before it is registered, so its adapter is already in place.
			SetupDurationSpinner ();
			_Tracker.RegisterDispose (_DurationSpinner);

			_CreateHotspotButton = view.FindViewById <Button>(Resource.Id.button_create_hotspot);
			_Tracker.RegisterDispose (_CreateHotspotButton);
			_CancelButton = view.FindViewById <Button>(Resource.Id.button_cancel);
			_Tracker.RegisterDispose (_CancelButton);

			_EditFeedNameText.Text = _ViewModel.FeedName;
			_ChangePhotoTextView.Text = _ViewModel.LocalizedChangeGroupPhoto;
			_ChatRoomTextView.Text = _ViewModel.LoclaizedSetChatName;
			_PinTextView.Text = _ViewModel.LocalizedProtectPIN;
			_PinDescTextView.Text = _ViewModel.LocalizedProtectPinDes;
			_DurationTextView.Text = _ViewModel.LocalizedDuration;
			_DurationDescTextView.Text = _ViewModel.LocalizedDurationDesc;
			_CancelButton.Text = _ViewModel.LocalizedCancel;
			_CreateHotspotButton.Text = _ViewModel.LocalizedCreate;

			// Both landscape orientations get a 120 dip dialog height; every other orientation
			// gets 200 dip.
			if (PlatformUtils.GetScreenOrientation (Activity) == ScreenOrientation.Landscape || 
				PlatformUtils.GetScreenOrientation (Activity) == ScreenOrientation.ReverseLandscape) {
				_DialogView.LayoutParameters.Height = PlatformUtils.ConvertDipToPix (120); 
			} else {
				_DialogView.LayoutParameters.Height = PlatformUtils.ConvertDipToPix (200);
			}

			LoadFeedPicture ();

			_EditFeedNameText.KeyPress += UpdateFeedName;
			_CreateHotspotButton.Click += CreateHotspot;
			_CancelButton.Click += DismissActivity;
			_ChangePhotoTextView.Click += SetFeedPicture;
			_ChatPhotoView.Click += SetFeedPicture;

			return view;
		}
			
		public override void OnDestroyView ()
		{
			_EditFeedNameText.KeyPress -= UpdateFeedName;
			_CreateHotspotButton.Click -= CreateHotspot;
			_CancelButton.Click -= DismissActivity;
			_ChangePhotoTextView.Click -= SetFeedPicture;
			_ChatPhotoView.Click -= SetFeedPicture;

			_Tracker.OnDestroyView ();
			base.OnDestroyView ();
		}

		public override void OnStart()
		{
			base.OnStart();
			_Tracker.OnStart();
		}

		public override void OnStop()
		{
			base.OnStop();
			_Tracker.OnStop();
		}

		public void DismissActivity(object sender, EventArgs e){
			Activity.SetResult (Result.Canceled);
			Activity.Finish();
		}

		public void ShareNearbySuccess(Feed feed){
			// Returns without a result when not resumed, so a success arriving while paused does
			// not finish the activity.
			if (!IsResumed) {
				return;
			}
			var data = new Intent();
			data.SetData(OSMContentProvider.UriForFeed(feed));
			Activity.SetResult(Result.Ok, data);
			Activity.Finish();
		}

		private void SetupDurationSpinner()
		{
			var adapter = new ArrayAdapter<string>(Activity, App.Droid.Resource.Layout.create_hotspot_spinner_layout, new List<string>(_ViewModel.DurationMap.Keys));
#pragma warning disable 618
			_DurationSpinner.Adapter = adapter;
#pragma warning restore 618
			// Selects the second key of DurationMap, in that map's enumeration order, as the
			// starting choice.
			_DurationSpinner.SetSelection (1);
		}

		private void CreateHotspot(object sender, EventArgs e){
			// Without location, the user is prompted and nothing reaches the view model. The
			// activity is cast to IContextProvider for both calls.
			if (!PlatformUtils.LocationAvailable ((Core.Html.IContextProvider)Activity)) {
				PlatformTasks.PromptNoLocation ((Core.Html.IContextProvider)Activity);
				return;
			}

			// The form is copied again right before StartGroupcast, so the typed name applies even
			// if Enter was never pressed.
			_ViewModel.FeedName = _EditFeedNameText.Text;
			_ViewModel.Locked = _PinSwitch.Checked;
			_ViewModel.SelectedDuration = (string)_DurationSpinner.SelectedItem;
			_ViewModel.StartGroupcast ();
		}

		private void UpdateFeedName(object sender, View.KeyEventArgs e){
			// Handled stays false, so the EditText still processes every key; the name is copied
			// only on an Enter key-down.
			e.Handled = false;
			if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter) {
				_ViewModel.FeedName = _EditFeedNameText.Text;
			}
		}

		public void SetFeedPicture(object sender, EventArgs e){
			PhotoSelectionUtil.GetPicture (this, RequestSetFeedPicture, false, _ViewModel.LocalizedSetFeedPicture);
		}
			
		public override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			if (requestCode == RequestSetFeedPicture) {
				if (resultCode != Result.Ok) {
					return;
				}
				// Reads the chosen media file and then processes it with the value 640, returning
				// quietly if either step is canceled or faulted. The outer continuation runs on
				// the current synchronization context, and each task is wrapped in
				// IgnoreExceptions.
				ExceptionSupport.IgnoreExceptions (data.GetMediaFileExtraAsync (Activity).ContinueWith(t=>{
					if (t.IsCanceled || t.IsFaulted) {
						return;
					}
					ExceptionSupport.IgnoreExceptions (PhotoSelectionUtil.ProcessMediaFile (t.Result, 640).ContinueWith(t2=>{
						if (t2.IsCanceled || t2.IsFaulted) {
							return;
						}
						// A null view model skips the update, so the photo is neither stored nor
						// redrawn.
						if (_ViewModel != null) {
							_ViewModel.SetFeedPhoto (t2.Result);
							LoadFeedPicture ();
						}
					}));
				}, TaskScheduler.FromCurrentSynchronizationContext ()));
			} else {
				base.OnActivityResult(requestCode, resultCode, data);
			}
		}

		private void LoadFeedPicture(){
			// Skips the reload when the view model's picture hash equals the active hash and the
			// current load was not canceled.
			if (CommonUtils.ByteArraysEqual (_ViewModel.FeedPicture, _ActiveThumbnailHash) && _ThumbnailLoadCancellationSource.Token.IsCancellationRequested != true) {
				return;
			}

			// Cancels the load in flight, so its bitmap cannot replace the new picture.
			_ThumbnailLoadCancellationSource.Cancel();
			_ThumbnailLoadCancellationSource = new CancellationTokenSource();

			_Tracker.GetBitmapFromHash (_ViewModel.FeedPicture,
				maxSize:0,
				filter:BlobFilter.None,
				ct:_ThumbnailLoadCancellationSource.Token,
				loaded:(b, initial)=>{
					_ChatPhotoView.SetImageBitmap(b);
					return true;
				},
				preRecycle:()=>{
					// Clears the photo view when the tracker calls preRecycle, so it stops
					// referencing that bitmap.
					_ChatPhotoView.SetImageBitmap(null);
				}
			);
		}
	}
}
