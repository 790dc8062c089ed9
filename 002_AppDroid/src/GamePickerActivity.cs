/*
 * Lets the user pick a game from a list and hands the choice back to the calling activity as a
 * result. GamerPickerActivity hosts one GamePickerFragment, which builds a GamesListViewModel over
 * the all-games source and shows it in a ListView. The view model is attached only between
 * OnResume and OnPause. Tapping a row sets Result.Ok with the game's Android package name and
 * finishes the activity. Backing out sets result code 0 and finishes.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using HashSet = System.Collections.Generic.HashSet<string>;
using Dictionary = System.Collections.Generic.Dictionary<string, object>;
using Core;

namespace App.Droid
{
	[Activity(Label="", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, 
        Theme = "@style/Theme.AppCompat.Light.Translucent.NoTitleBar")]
	public class GamerPickerActivity : BaseSherlockActivity, Core.Html.IContextProvider
	{
		private const string FragmentGamePickerDetails = "GamePicker";
		private GamePickerFragment _Fragment;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

            SetContentView(Resource.Layout.omlet_split_profile_layout);
            // The fragment is looked up by tag first, so a fragment that the FragmentManager
            // restored after recreation is reused instead of a second one being added on top.
            _Fragment = FragmentManager.FindFragmentByTag(FragmentGamePickerDetails) as GamePickerFragment;
			if (_Fragment == null) {
				_Fragment = new GamePickerFragment();
				_Fragment.Arguments = bundle;
				FragmentManager.BeginTransaction()
						.Add(Resource.Id.content, _Fragment, FragmentGamePickerDetails)
						.Commit();
			}
		}

		public override bool NavigateUpTo(Intent upIntent)
		{
			// Up navigation goes through OnBackPressed so it ends with the same result as the back
			// key. Returning true reports the navigation as handled.
			OnBackPressed();
			return true;
		}

		public override void OnBackPressed()
		{
			// 0 is Android's canceled result code, so the caller can tell backing out from a pick.
			SetResult(0);
			Finish();
		}
	}

	public class GamePickerFragment : ViewModelFragment, IElvoraAppItemLaunch
	{
        public const int RequestGame = 2;

		private ListView _GamesListView;

		private GamesListViewModel _ViewModel;

        private readonly Core.GamesListViewModel.GamesListDataSource  DataSource;

        private readonly Android.Views.Animations.IInterpolator _AccelerateDecelerateInterpolator
            = new Android.Views.Animations.AccelerateDecelerateInterpolator();

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            string source = Core.GamesListViewModel.AllGamesDataSource.source;

            _ViewModel = new GamesListViewModel(new ElvoraDroidAppItemFactory(), GamesListViewModel.GetSource(source));
            RegisterViewModel(_ViewModel);
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
										  Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.games_list, null);

            _GamesListView = view.FindViewById<ListView>(Resource.Id.games_list);

            _GamesListView.ItemClick += OnAppListItemClick;
            // The adapter reads _ViewModel, so this relies on OnCreate having run first, which the
            // fragment lifecycle ensures.
            _GamesListView.Adapter = new YourGamesListItemAdapter(_ViewModel, _ViewModel.Factory);
            
			return view;
		}

        public override void OnResume()
        {
            base.OnResume();
            // Attach here and Detach in OnPause keep the view model live only while the fragment
            // is resumed.
            _ViewModel.Attach();
        }

        public override void OnPause()
        {
            base.OnPause();
            _ViewModel.Detach();
        }

		private void OnAppListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// e.Position indexes straight into the view model's item list, so this relies on the
			// adapter listing those items in the same order.
			ElvoraAppItem item = _ViewModel.Items[e.Position];

			Intent i = new Intent();
			i.PutExtra("AppKey", "missing");
			i.PutExtra("AppBundleId", item.AndroidPackageName);
			Activity.SetResult(Result.Ok, i);

			Activity.Finish();
		}

		#region IAppItemLaunch implementation

        public Core.Model.Feed Feed { get { return null; } }

		public void DismissAppDrawer()
		{

		}

		public void ReloadAppDrawer()
		{

		}

		public Core.Html.IContextProvider Context
		{
			get
			{
				return this;
			}
		}

		#endregion
    }

}
