/*
 * Shows details for one app: a host activity reads an "AppKey" intent extra and passes it as
 * arguments to a single AppInformationFragment, which it adds by tag into a frame container. The
 * fragment inflates its own layout, fills the name, description and icon from its app item, styles
 * the pin button by pinned state and lets the heart icon toggle a like flag with a displayed
 * count. Leaving, by Back or the Home button, finishes the activity with a custom exit animation.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.App;

namespace App.Droid
{
	[Activity (Label = "More Apps")]			
	public class AppInformationActivity : BaseSherlockActivity, Core.Html.IContextProvider
	{
		public AppInformationActivity()
		{
		}

		/// <summary>
		/// Tag under which the fragment is added and later looked up, so a recreated activity can
		/// find the fragment restored with it.
		/// </summary>
		private const string FragmentAppInformation = "AppInfo";
		private const string APP_LAUNCHED = "AppLaunched";
		private const string APP = "App";
		private AppInformationFragment _Fragment;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			this.Title = Vernacular.Catalog.GetString ("More Apps", null);

			// The key is written into the incoming bundle when one exists, as it does when the
			// activity is restored, and into a fresh bundle otherwise; that bundle then becomes
			// the fragment's Arguments.
			string appKey = Intent.GetStringExtra("AppKey");
			
			if(bundle == null)
			{
				bundle = new Bundle();
			}
			
			bundle.PutString("AppKey",appKey);
			
			SetContentView (Resource.Layout.AppInformationActivity);
			
			// A new fragment is created and added only when none is found under the tag, so
			// recreating the activity after rotation does not stack a second copy over the first.
			_Fragment = FragmentManager.FindFragmentByTag(FragmentAppInformation) as AppInformationFragment;
			if (_Fragment == null)
			{
				_Fragment = new AppInformationFragment ();
				_Fragment.Arguments = bundle;
				FragmentManager
					.BeginTransaction()
					.Add(Resource.Id.ActivityAppInformation_FrameContainer,_Fragment,FragmentAppInformation)
					.AddToBackStack (null)
					.Commit ();
			}
		}

		/// <summary>
		/// The Home button is routed through OnBackPressed so it closes the screen with the same
		/// animation as Back.
		/// </summary>
		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			var id = item.ItemId;
			if (id == Android.Resource.Id.Home) {
				OnBackPressed ();
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}

		/// <summary>
		/// Finishes the whole activity instead of popping the fragment back stack, so the
		/// AddToBackStack entry is never popped here; the transition call after Finish sets the
		/// exit animation.
		/// </summary>
		public override void OnBackPressed ()
		{
			Finish();
			OverridePendingTransition(Resource.Animation.go_top_anim, Resource.Animation.go_bottom_anim);
		}
	}

	public partial class AppInformationFragment : Android.App.Fragment, Core.Html.IContextProvider
	{
		private const int WEBAPP_FINISHED = 0;

		private Core.ElvoraAppItem _App;
		private Core.AppInformationViewModel _ViewModel;
		private bool IsPinned;
		private bool IsLiked;
		private Button _LaunchButton;
		private Button _UnpinButton;
		private Button _ShareButton;

		private TextView _AppName;
		private TextView _AppPublisher;
		private TextView _AppRating;
		private TextView _AppDescription;
		private ImageView _AppIcon;
		private ImageView _HeartIcon;

		/// <summary>
		/// Count shown in _AppRating; it starts at 0 and only AdjustLikeState changes it.
		/// </summary>
		private int _NumLikes;
		
		public AppInformationFragment ()
		{
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var appKey = Arguments.GetString("AppKey");

			throw new System.NotImplementedException("Back in the pre-2.0 days, this would be a page with more information about the app.  You will probably need to make sure the AppKey being passed to this fragment is something that can be used (AppItem's ItemID would be ideal).");
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			var id = item.ItemId;
			if (id == Android.Resource.Id.Home) {
				Activity.OnBackPressed ();
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}

		/// <summary>
		/// Each view is looked up by id in the inflated layout and cast; a layout whose view at
		/// that id is another type makes the cast throw. The fields of _App are read right after,
		/// so _App must be set before this runs.
		/// </summary>
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{ 
			View v = inflater.Inflate(Resource.Layout.AppInformation_Fragment, container, false);
			
			_AppName = (TextView)v.FindViewById (Resource.Id.AppInformationFragment_AppName);
			_AppPublisher = (TextView)v.FindViewById (Resource.Id.AppInformationFragment_AppPublisher);
			_AppRating = (TextView)v.FindViewById (Resource.Id.AppInformationFragment_AppRating);
			_AppIcon = (ImageView)v.FindViewById(Resource.Id.AppInformationFragment_Icon);
			_HeartIcon = (ImageView)v.FindViewById (Resource.Id.AppInformationFragment_HeartIcon);
			_AppDescription = (TextView)v.FindViewById (Resource.Id.AppInformationFragment_Description);
			_LaunchButton = (Button)v.FindViewById(Resource.Id.AppInformationFragment_launchButton);
			_UnpinButton = (Button)v.FindViewById(Resource.Id.AppInformationFragment_unpinButton);
			
			string iconurl = _App.IconBlobLinkString;
			
			_AppName.Text = _App.Name;
			// Publisher is always shown empty; nothing else in this fragment writes it.
			_AppPublisher.Text = string.Empty;
			_AppDescription.Text = _App.Description;
			LoadThumbnail (_App, _AppIcon);
			
			// pin logic to see if we should pin
			IsPinned = _App.IsPinned;
			AdjustPinButtonState (IsPinned);
			
			// default to no like and set heart to empty
			IsLiked = false;
			SetHeartEmpty ();
			
			// async task to see if we've "liked" this app; but empty for now...
			System.Threading.Tasks.Task<bool> checkLikedTask = null;
			if (checkLikedTask != null) {
				checkLikedTask.ContinueWith (new Action<Task<bool>> ((Task<bool> completedTask) => {
					if (completedTask.Result) {
						System.Console.WriteLine ("would like to set heart full");
						IsLiked = true;
						SetHeartFull ();
					} else {
						System.Console.WriteLine ("would like to set heart empty");
					}
				}));
			}
			
			// unpin logic for the button
			_UnpinButton.Click += (sender, e) => {
				if (IsPinned) {
					throw new System.NotImplementedException("Take a look at the AppItemUtil's PinApp/UnpinApp's function.");
				} else {
					throw new System.NotImplementedException("Take a look at the AppItemUtil's PinApp/UnpinApp's function.");
				}
			};
			
			_LaunchButton.Click += (object o, EventArgs e) => {
				var intent = new Intent();
				throw new System.NotImplementedException("You can launch an ElvoraAppItem through it's OnClick function.");
			};
			
			_AppIcon.Click += (sender, e) => {
				var intent = new Intent();
				throw new System.NotImplementedException("You can launch an ElvoraAppItem through it's OnClick function.");
			};
			
			// Each tap flips the like state, so two taps return the heart and count to where they
			// started.
			_HeartIcon.Click += (sender, e) => {
				AdjustLikeState (!IsLiked);
			};		
			
			return v;
		}
		
		/// <summary>
		/// Chooses the singular or plural catalog string by numLikes, then fills in the number: 1
		/// gives "1 like", 2 gives "2 likes".
		/// </summary>
		private string LikeString (int numLikes)
		{
			return string.Format (Vernacular.Catalog.GetPluralString ("{0} like", "{0} likes", numLikes, "The number of people that have pressed the heart on an app to say that they like it"), numLikes);
		}
		
		/// <summary>
		/// Pinned apps get the white edit-box background, unpinned apps the green button
		/// background.
		/// </summary>
		private void AdjustPinButtonState (bool pinned)
		{
			if (pinned) {
				_UnpinButton.SetBackgroundResource (Resource.Drawable.roundedWhiteEditBoxNoBack);
			} else {
				_UnpinButton.SetBackgroundResource (Resource.Drawable.roundedGreenButton);
			}
		}
		
		/// <summary>
		/// IsLiked is set before the ID check, so it changes even when the alert is shown and the
		/// heart and count are left as they were.
		/// </summary>
		private void AdjustLikeState (bool newState)
		{
			IsLiked = newState;
			
			if (!Core.AppSupport.Shared.HasOmletId) {
				Core.ExceptionSupport.DieOnException (Core.PlatformTasks.AlertDialog (this, Vernacular.Catalog.GetString ("Must have Elvora ID for this feature!", null), Vernacular.Catalog.GetString ("Please set your Elvora ID to like apps!", null), null));
					                                      
				return;
			}
			
			// The label is built from the count before it changes, then the count is moved to
			// match: with _NumLikes at 3, liking shows "4 likes" and stores 4, and unliking then
			// shows "3 likes" and stores 3.
			if (newState) {
				SetHeartFull ();
				_AppRating.Text = LikeString (_NumLikes + 1);
				_NumLikes ++;
			} else {
				SetHeartEmpty ();
				_AppRating.Text = LikeString (_NumLikes - 1);
				_NumLikes --;
			}
		}
		
		/// <summary>
		/// Both heart setters pass the image change to Invoke on a new Core.DispatchAdapter and
		/// differ only in the drawable they set.
		/// </summary>
		private void SetHeartFull ()
		{
			new Core.DispatchAdapter ().Invoke (() => {
				_HeartIcon.SetImageResource (Resource.Drawable.iconAppInformationHeartFull);
			});
		}
		
		private void SetHeartEmpty ()
		{
			new Core.DispatchAdapter ().Invoke (() => {
				_HeartIcon.SetImageResource (Resource.Drawable.iconAppInformationHeartEmpty);
			});
		}
		
		/// <summary>
		/// These overrides only call the base class and add no state of their own.
		/// </summary>
		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
		}
		
		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
		}
	}
}
