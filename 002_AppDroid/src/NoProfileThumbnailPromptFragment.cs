/*
 * Prompts the user to set a profile picture and reflects whether one is already set. OnCreate
 * registers a prompt view model and a personal-profile view model, and OnCreateView inflates the
 * layout and fills in localized texts. OnResume wires the buttons and the profile Update event,
 * and OnPause unwires them. A picture from camera, gallery or web search comes back through
 * OnActivityResult, which uploads it behind a progress dialog. OnUpdate and LoadThumbnail then use
 * the static pending state to decide when the upload is done, cancel the dialog and show the new
 * thumbnail.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Core;
using Core.App;
using System.Threading.Tasks;
using System.Threading;
using Xamarin.Media;

namespace App.Droid
{
	public class NoProfileThumbnailPromptFragment : ViewModelFragment
	{
		private NoProfileThumbnailPromptViewModel _ViewModel;
		private PersonalProfileViewModel _PersonalProfileViewModel;

		private Button _CloseButton;
		
		private TextView _TitleText;
		private TextView _MessageText;
		private TextView _PictureSelectionText;
		
		private Button _CameraButton;
		private Button _GalleryButton;
		private Button _SearchButton;
		
		private TextView _CameraText;
		private TextView _GalleryText;
		private TextView _SearchText;
		
	  private RoundedImageView _ThumbnailView;
	  /// <summary>
	  /// Holds a counted reference to the loaded bitmap, which LoadThumbnail releases before it
	  /// takes a new one.
	  /// </summary>
	  private OmletBitmapLoader.CachedBitmap _ThumbnailImage;
		
		private CancellationTokenSource _CancellationSource;

		/// <summary>
		/// One request code is shared by all three picker actions, so OnActivityResult handles
		/// their results the same way.
		/// </summary>
		private const int RequestSetProfilePhoto = 19;
		/// <summary>
		/// These are static, so a pending upload and the last seen thumbnail hash outlive this
		/// fragment and are shared by every instance.
		/// </summary>
		private static bool _IsUpdatingThumbnail;
		private static byte[] _ToUpdateThumbnailHash;
		private static byte[] _PreviousThumbnailHash;
		private TaskCompletionSource<bool> _UpdatingThumbnailDialogTcs;
		
		public override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			
			_ViewModel = new NoProfileThumbnailPromptViewModel ();

			RegisterViewModel (_ViewModel);

			_PersonalProfileViewModel = new PersonalProfileViewModel ();

			RegisterViewModel(_PersonalProfileViewModel);
		}

		public override Android.Views.View OnCreateView (Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			// A fresh token source is made for each view, and OnDestroyView cancels it so a bitmap
			// load still in flight stops with the view.
			_CancellationSource = new CancellationTokenSource ();
			
			var v = inflater.Inflate(Resource.Layout.NoProfileThumbnailPromptLayout, null);

			_TitleText = v.FindViewById<TextView> (Resource.Id.title_text);
			_TitleText.Text = _ViewModel.LocalizedUhOh;
			
			_MessageText = v.FindViewById<TextView> (Resource.Id.message_text);
			_MessageText.Text = _ViewModel.LocalizedGamersWillNotAbleToChallengeYou;
			
			_PictureSelectionText = v.FindViewById<TextView> (Resource.Id.picture_selection_text);
			_PictureSelectionText.Text = _ViewModel.LocalizedSetProfilePicture;
			
			_CloseButton = v.FindViewById<Button> (Resource.Id.prompt_profile_thumbnail_button_close);

			_CameraButton = v.FindViewById<Button> (Resource.Id.camera_button);
			_CameraText = v.FindViewById<TextView>(Resource.Id.button_camera_text);
			_CameraText.Text = _ViewModel.LocalizedCamera;
			
			_GalleryButton = v.FindViewById<Button> (Resource.Id.gallery_button);
			_GalleryText = v.FindViewById<TextView>(Resource.Id.button_gallery_text);
			_GalleryText.Text = _ViewModel.LocalizedGallery;
			
			_SearchButton = v.FindViewById<Button> (Resource.Id.search_button);
			_SearchText = v.FindViewById<TextView>(Resource.Id.button_search_text);
			_SearchText.Text = _ViewModel.LocalizedSearch;

			_ThumbnailView = v.FindViewById<RoundedImageView>(Resource.Id.profile_thumbnail_image);

			return v;
		}
		
		public override void OnResume ()
		{
			base.OnResume ();
			
			// Handlers are added here and removed in OnPause, so each resume/pause pair leaves
			// exactly one subscription of each.
			_CloseButton.Click += OnCloseClicked;
			_CameraButton.Click += OnCameraClicked;
			_GalleryButton.Click += OnGalleryClicked;
			_SearchButton.Click += OnSearchClicked;

			_PersonalProfileViewModel.Update += OnUpdate;
			
			// Refreshes the texts and thumbnail on every resume, since the profile may have
			// changed while paused.
			LoadThumbnail();
		}
		
		public override void OnPause ()
		{
			_CloseButton.Click -= OnCloseClicked;
			_CameraButton.Click -= OnCameraClicked;
			_GalleryButton.Click -= OnGalleryClicked;
			_SearchButton.Click -= OnSearchClicked;

			_PersonalProfileViewModel.Update -= OnUpdate;
			
			base.OnPause ();
		}
		
		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			_CancellationSource.Cancel ();
		}

		void OnCloseClicked (object sender, EventArgs e)
		{
			Activity.Finish();
		}

		void OnCameraClicked (object sender, EventArgs e)
		{
			Console.WriteLine ("OnCameraClicked");

			new DispatchAdapter ().Invoke (() => {
				PhotoSelectionUtil.CapturePicture (this, RequestSetProfilePhoto);
			});
		}

		void OnGalleryClicked (object sender, EventArgs e)
		{
			Console.WriteLine ("OnGalleryClicked");

			new DispatchAdapter ().Invoke (() => {
				PhotoSelectionUtil.ChoosePicture (this, RequestSetProfilePhoto);
			});
		}

		void OnSearchClicked (object sender, EventArgs e)
		{
			Console.WriteLine ("OnSearchClicked");

			new DispatchAdapter ().Invoke (() => {
				PhotoSelectionUtil.ImageWebSearch (this, RequestSetProfilePhoto, false);
			});
		}

		public override async void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			// Results with another request code, or that were cancelled, are ignored.
			if (requestCode == RequestSetProfilePhoto && resultCode == Result.Ok) {
				try {
					var picture = await data.GetMediaFileExtraAsync (Activity);

					var bytes = await PhotoSelectionUtil.ProcessMediaFile (picture, 640, true);
					
					string name;
					
					// The identity name is read under the Shared.Storage lock.
					lock (Shared.Storage) {
						name = Shared.Storage.App.DefaultIdentity.Name;
					}

					// The dialog's task source is kept so OnUpdate or LoadThumbnail can cancel it
					// once the new thumbnail is seen.
					_UpdatingThumbnailDialogTcs = PlatformTasks.ProgressDialog(this, string.Empty, Vernacular.Catalog.GetString("Uploading profile picture..."), true, null);
					_IsUpdatingThumbnail = true;
					// Stores the processed image bytes as the pending value, which OnUpdate and
					// LoadThumbnail compare with the identity's ThumbnailHash.
					_ToUpdateThumbnailHash = bytes;
					ActionUtility.ChangeProfile (name, bytes);
				} catch {
				}
			}
		}
		
		/// <summary>
		/// Only the first identity in the event is checked. A match with the pending bytes clears
		/// the pending state and cancels the dialog, and the thumbnail is reloaded either way.
		/// </summary>
		void OnUpdate (object sender, EventCoordinator.IdentityChangedEventArgs e)
		{
			if(e.Identities != null && e.Identities.Count > 0 && e.Identities[0].ThumbnailHash != null)
			{
				if(CommonUtils.ByteArraysEqual(_ToUpdateThumbnailHash, e.Identities[0].ThumbnailHash))
				{
					_ToUpdateThumbnailHash = null;
					_IsUpdatingThumbnail = false;
					
					if(_UpdatingThumbnailDialogTcs != null)
					{
						_UpdatingThumbnailDialogTcs.TrySetCanceled();
					}
				}
			}
			
			LoadThumbnail();
		}
		
		async void LoadThumbnail() {
			try {
				// While an upload is pending and a picture is already shown, the reload is skipped
				// so the old picture stays. OnUpdate clears the flag first on a match, so that
				// reload goes through.
				if(_IsUpdatingThumbnail && null != _ThumbnailView.ImageBitmap) {
					return;
				}					
				
				Console.WriteLine ("LoadThumbnail");
				
				// With no thumbnail set, the prompt texts are restored and the image is hidden.
				if(_PersonalProfileViewModel.Identity.ThumbnailHash == null)
				{
					_TitleText.Text = _ViewModel.LocalizedUhOh;
					_MessageText.Text = _ViewModel.LocalizedGamersWillNotAbleToChallengeYou;
					_PictureSelectionText.Text = _ViewModel.LocalizedSetProfilePicture;					
					
					_ThumbnailView.Visibility = ViewStates.Gone;
				}
				else
				{
					_TitleText.Text = _ViewModel.LocalizedCongratulations;
					_MessageText.Text = _ViewModel.LocalizedSettingCompleted;
					_PictureSelectionText.Text = _ViewModel.LocalizedChangeProfilePicture;
					
					_ThumbnailView.Visibility = ViewStates.Visible;
					
					// A pending upload also counts as finished when the current hash differs from
					// the one last seen. Example: last seen A, pending P; an identity with hash B
					// arrives, B is not A, so the flag and dialog are cleared even though B is not
					// P.
					if(_IsUpdatingThumbnail 
		 				&& (CommonUtils.ByteArraysEqual(_PersonalProfileViewModel.Identity.ThumbnailHash, _ToUpdateThumbnailHash)
		 					|| (!CommonUtils.ByteArraysEqual(_PersonalProfileViewModel.Identity.ThumbnailHash, _PreviousThumbnailHash))))
		 			{
			 			_IsUpdatingThumbnail = false;
						_ToUpdateThumbnailHash = null;
						
						if(_UpdatingThumbnailDialogTcs != null)
						{
							_UpdatingThumbnailDialogTcs.TrySetCanceled();
						}
		 			}
		 			
		 			if(_PersonalProfileViewModel.Identity.ThumbnailHash != null) {
		 				// A copy is kept, so the comparison above uses the hash as it was at this
		 				// load.
		 				_PreviousThumbnailHash = (byte[])_PersonalProfileViewModel.Identity.ThumbnailHash.Clone();
		 			}
		 			
		 			// The token is cancelled in OnDestroyView. A resulting cancellation, like any
		 			// other exception here, ends in the catch below.
		 			var newProfileBitmap = await OmletBitmapLoader.GetProfileBitmapAsync(Activity, _PersonalProfileViewModel.Identity.ThumbnailHash, 0, _CancellationSource.Token);
					
					// The old cached bitmap's reference is released before it is replaced, pairing
					// each load with one release.
					if(_ThumbnailImage != null) {
						_ThumbnailImage.ReleaseReference();
					}

					_ThumbnailImage = newProfileBitmap;
					_ThumbnailView.ImageBitmap = _ThumbnailImage.Bitmap;
				}
			}
			catch (Exception) {
			}
		}
	}
}
