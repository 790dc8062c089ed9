/*
 * A dialog-styled screen opened from add-friend web links. It resolves the link through the view
 * model, shows the person's name and picture, and performs a mutual contact add when the button is
 * tapped. What happens next depends on how it was started: a caller awaiting a result gets the
 * added identity back, otherwise the new contact's profile opens. An unresolvable link or Back
 * ends it as Canceled.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Util;
using System.Net.Http;
using Android.Locations;
using Android.Gms.Maps;
using Android.Graphics;
using System.Threading;
using Android.Views;
using Core;
using Core.Model;
using Android.Net;

namespace App.Droid
{
    [Activity(
		Label="@string/add_friend",
		Theme = "@style/Theme.AppCompat.Dialog.Light.FixedSize"
	)]
	[IntentFilter(new[] { Intent.ActionView },
		Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
		DataScheme = "https",
		DataHost = "*.friendlink.example",
		DataPathPrefix="/addMe"
	)]
	public class PromptAddFriendActivity : BaseActivity
	{
		PromptAddFriendViewModel _ViewModel;
		// Extra key under which the added contact's principal is returned to a calling activity.
		public const string ExtraIdentity = "Identity";

		RoundedImageView _ProfileImage;
		TextView _ProfileName;
		Button _AddContactButton;

		// Replaced on each profile image load, so a new load cancels the previous one.
		CancellationTokenSource _ProfileCancellationSource = new CancellationTokenSource();
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate(bundle);
			Title = Vernacular.Catalog.GetString("Add friend");
			// When signup is needed, setup stops here, so this instance gets no view model, no
			// views and no link lookup.
			if (UserSignupRequired()) {
				return;
			}
			_ViewModel = new PromptAddFriendViewModel();
			SetContentView(Resource.Layout.add_friend);

			_ProfileImage = FindViewById<RoundedImageView>(Resource.Id.profileImageView); 
			_ProfileName = FindViewById<TextView>(Resource.Id.text1);
			_AddContactButton = FindViewById<Button>(Resource.Id.add_contact);
			_AddContactButton.Text = _ViewModel.LocalizedAddContact;

			GetInfo(Intent.Data);
		}

		public async void GetInfo (Android.Net.Uri uri)
		{
			// A null result means the link could not be resolved, and the screen closes as
			// canceled.
			var correctLink = await _ViewModel.GetInfoTask(this, uri.ToString());
			if (correctLink != null)
			{
				var addUri = new System.Uri(correctLink.Link);
				_ProfileName.Text = correctLink.Name;
                _ProfileCancellationSource.Cancel();
                _ProfileCancellationSource = new CancellationTokenSource();
                var profileBitmap = await OmletBitmapLoader.GetProfileBitmapAsync(this, _ViewModel.CurrentProfileHash, 0, _ProfileCancellationSource.Token);
                _ProfileImage.ImageBitmap = profileBitmap.Bitmap;
				// The click handler is attached only after the profile image has loaded, so taps
				// before then do nothing.
				_AddContactButton.Click += (sender, e) => {
					AddContact(addUri);
				};
			}
			else
			{
				ExitWithoutAdd ();
			}
				
		}

		public async void AddContact (System.Uri uri)
		{
			ExceptionSupport.IgnoreExceptions(ActionUtility.DoMutualAddContactAsync(uri).ContinueWith(t => {
				// A cancelled or failed add leaves the screen open with no result set.
				if (!t.IsCanceled && !t.IsFaulted)
				{
					// CallingActivity is non-null only when this activity was started for a
					// result.
					if (CallingActivity != null)
					{
						var intent = new Intent();
						intent.PutExtra (ExtraIdentity, t.Result.Principal);
						SetResult (Result.Ok, intent);
					}
					else
					{
						var intent = new Intent (this, typeof(UserProfileActivity)); 
						intent.PutExtra("Contact.Id", t.Result.Id);
						StartActivity(intent);
					}
					Finish();
				}
			}), true);
		}

		public void ExitWithoutAdd()
		{
			SetResult (Result.Canceled);
			Finish();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			// Back also records Canceled through ExitWithoutAdd.
			ExitWithoutAdd();
		}
    }
}
