/*
 * Shows one gamer's best score for each game in a list, with a square header sized from the screen
 * and a footer that pads the list to fill the screen. OnCreate reads the gamer id from the
 * fragment arguments and wraps a games view model, built from the shared games data source, in a
 * best-scores list; both are registered with the base fragment. OnCreateView picks one of two
 * adapters by IsMyAccount: one for the user's own scores with ranks, one for another gamer's
 * scores with a challenge button. The scores list's OnUpdate event is handled only between
 * OnResume and OnPause; it refreshes the games-played count and re-sizes the footer. Both adapters
 * reuse recycled rows through a ViewHolder kept in the row's Tag, rebind click handlers on every
 * call, and reload the game thumbnail only when the row now shows a different package.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using Android.OS;
using Android.App;
using Android.Net;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Util;
using System.Net;
using Core;
using Core.Model;
using Android.Text;

namespace App.Droid
{
    public class GamerBestScoresFragment : ViewModelFragment
    {
        /// <summary>
        /// Created anew in each OnCreateView and handed to the adapter, which registers rows,
        /// holders and their views with it; it is started and stopped with the fragment's OnStart
        /// and OnStop.
        /// </summary>
        private OmletBitmapTracker _Tracker;
        private GamerBestScoresViewModelList _BestScoresViewModelList;
		/// <summary>
		/// Attached to the list in OnCreateView and detached in OnDestroyView.
		/// </summary>
		public GameProfileScrollListener _GameProfileScrollListener;
		private ListView _GamesList;
		private TextView _GamePlayed;
		private View _GamesListFooter;
		private View _Screen;
		/// <summary>
		/// Taken from the "gamerid" argument; the challenge handlers also read it to build the
		/// challenge token.
		/// </summary>
		public string _GamerId;
		/// <summary>
		/// The pixel value of 52 dip for the user's own account, otherwise 0; it is added to the
		/// header height and subtracted again when the footer is sized.
		/// </summary>
		private int _HeightOfTabPageIndicator; 


        public GamerBestScoresFragment()
		{

		}

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
			// The fragment must be created with an arguments bundle; if Arguments is null this
			// line throws.
			_GamerId = Arguments.GetString ("gamerid");
			var games = GamesListViewModel.AllGamesDataSource.source;
			var gamesListViewModel = new GamesListViewModel (new ElvoraDroidAppItemFactory(), GamesListViewModel.GetSource (games));
			_BestScoresViewModelList = new GamerBestScoresViewModelList (_GamerId, gamesListViewModel);
			RegisterViewModel (gamesListViewModel);
			RegisterViewModel (_BestScoresViewModelList);
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _Tracker = new OmletBitmapTracker();
			_Screen = inflater.Inflate (Resource.Layout.games_list_fragment, null);
			// Despite the variable name, this view becomes the list header; its frame is sized
			// further down.
			var footer = inflater.Inflate (Resource.Layout.GamesListFragment_ListHeader, null);
			_GamesList = _Screen.FindViewById<ListView>(Resource.Id.mainGamesList);
			_GamesList.AddHeaderView (footer);
			// The own-account adapter shows rank columns and opens the game on an icon tap; the
			// other one shows a challenge button instead.
			if (_BestScoresViewModelList.IsMyAccount) {
				_GamesList.Adapter = new MyGamesListAdapter (Activity, _BestScoresViewModelList, _Tracker, this);
			} else {
				_GamesList.Adapter = new GamesListAdapter (Activity, _BestScoresViewModelList, _Tracker, this);
			}
			_GamePlayed = _Screen.FindViewById<TextView> (Resource.Id.gamePlayed);
			// The count is not known yet, so only the label is shown; OnScoresUpdated appends
			// CountOfGamePlayedItems.
			_GamePlayed.Text = _BestScoresViewModelList.LocalizedGamePlayed + ": ";
			_GameProfileScrollListener = new GameProfileScrollListener (this, _GamesList, _BestScoresViewModelList.IsMyAccount, 0);
			_GamesList.SetOnScrollListener (_GameProfileScrollListener);

			//Set the size of the header to match the width of the user's screen.
			var frameLayout = footer.FindViewById<View>(Resource.Id.frameLayout);
			var metrics = new DisplayMetrics();
			Activity.WindowManager.DefaultDisplay.GetMetrics (metrics);
			int widthScreen = metrics.WidthPixels;
			// On tablets the header side comes from two thirds of the screen height instead of the
			// width; a display 1200 pixels high gives 800.
			if (OmletApp.IsTablet) {
				widthScreen = metrics.HeightPixels * 2 / 3;
			}
			if (_BestScoresViewModelList.IsMyAccount) {
				_HeightOfTabPageIndicator = PlatformUtils.ConvertDipToPix(52);
			} else {
				_HeightOfTabPageIndicator = 0;
			}
			// Example: a screen 1080 pixels wide on the user's own account, where
			// ConvertDipToPix(52) returns 156, gives a header 1236 pixels high.
			int proposedHeight = widthScreen + _HeightOfTabPageIndicator;

			// The params are read, changed and assigned back so the frame is laid out again with
			// the new height.
			var layoutParams = frameLayout.LayoutParameters;
			layoutParams.Height = proposedHeight;
			frameLayout.LayoutParameters = layoutParams;

			//Add Footer to fill remainder of screen.
			_GamesListFooter = inflater.Inflate (Resource.Layout.GamesListFragment_ListFooter, null);
			_GamesList.AddFooterView (_GamesListFooter);
			// Sized once here and again after every scores update, since the row count changes the
			// space left over.
			UpdateListViewFooter ();

            return _Screen;
        }

		/// <summary>
		/// Estimates the list height from fixed sizes instead of measuring rows: 30 dip, plus each
		/// item at 80 dip (110 dip on the user's own account, whose rows are taller), plus count +
		/// 1 dividers. Example with 5 items, own account, 3 pixels per dip and 2-pixel dividers: 90
		/// + 5 × 330 + 6 × 2 = 1752. The listView argument only supplies DividerHeight.
		/// </summary>
		public int getTotalHeightofListView(ListView listView) {
			int totalHeight = 0;
			var count = _BestScoresViewModelList.Items.Count;
			totalHeight += PlatformUtils.ConvertDipToPix (30);
			int desiredRowHeight = PlatformUtils.ConvertDipToPix (80);
			if (_BestScoresViewModelList.IsMyAccount) {
				desiredRowHeight = PlatformUtils.ConvertDipToPix (110);
			}
			totalHeight += count * desiredRowHeight;
			totalHeight += (count + 1) * listView.DividerHeight;
			return totalHeight;
		}
			
		/// <summary>
		/// Makes the footer take up whatever height the screen has left below the estimated rows.
		/// </summary>
		private void UpdateListViewFooter()
		{
			// Posting defers the work until the view has been laid out, so _Screen.Height holds
			// the real height rather than 0.
			_GamesListFooter.Post(() =>
				{
					// Example: a 2000-pixel screen, rows estimated at 1752 and a 156-pixel tab
					// indicator leave 92 pixels for the footer.
					var requiredHeightForList = _Screen.Height - getTotalHeightofListView(_GamesList) - _HeightOfTabPageIndicator;
					// Negative means the rows already overflow the screen, so the footer keeps its
					// present height.
					if(requiredHeightForList < 0)
						return;
					var layoutParams = _GamesListFooter.LayoutParameters;
					if(layoutParams == null)
						layoutParams = new AbsListView.LayoutParams(-1, 0);
					// Skipping an unchanged height avoids assigning the params and laying the list
					// out again for nothing.
					if(layoutParams.Height == requiredHeightForList)
						return;
					layoutParams.Height = requiredHeightForList;
					_GamesListFooter.LayoutParameters = layoutParams;

				});
		}

		/// <summary>
		/// Raised by the scores list's OnUpdate while the fragment is resumed; it updates the count
		/// label and re-sizes the footer.
		/// </summary>
		void OnScoresUpdated (object sender, EventArgs e)
		{
			_GamePlayed.Text = _BestScoresViewModelList.LocalizedGamePlayed + ": " + _BestScoresViewModelList.CountOfGamePlayedItems;
			UpdateListViewFooter ();
		}

        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();
        }

        public override void OnResume()
        {
			// Paired with the removal in OnPause, so the handler is attached once per resume and
			// never touches the views while the fragment is paused.
			_BestScoresViewModelList.OnUpdate += OnScoresUpdated;
            base.OnResume();
        }
        public override void OnPause()
        {
            base.OnPause();
			_BestScoresViewModelList.OnUpdate -= OnScoresUpdated;
        }

		public override void OnDestroyView ()
		{
			// Detaches the scroll listener created in OnCreateView before the views are torn down.
			_GamesList.SetOnScrollListener (null);
			base.OnDestroyView ();
		}

        public override void OnStop()
        {
            _Tracker.OnStop();
            base.OnStop();
        }

        /// <summary>
        /// Row adapter for another gamer's scores: it shows the score and a challenge button, while
        /// the play button stays hidden.
        /// </summary>
        private class GamesListAdapter : ViewModelListAdapter<GameScoreItem>
        {
            private readonly OmletBitmapTracker _Tracker;

			private GamerBestScoresFragment _GamerBestScoresFragment;
			private GamerBestScoresViewModelList _GamerBestScoresViewModelList;
			/// <summary>
			/// Loaded from the app's bundled font asset once per adapter and applied to both
			/// buttons of every newly inflated row.
			/// </summary>
			private Typeface _TypeFace;

			public GamesListAdapter(Context context, GamerBestScoresViewModelList items, OmletBitmapTracker tracker, GamerBestScoresFragment gamerBestScoresFragment)
				: base(items)
            {
				_GamerBestScoresFragment = gamerBestScoresFragment;
				_GamerBestScoresViewModelList = items;
                _Tracker = tracker;
				_TypeFace = Typeface.CreateFromAsset(context.Assets, "Shared/Fonts/PoetsenOne.ttf");
            }

            public int Selection { get; set; }

            /// <summary>
            /// Builds or reuses the row for one score item, binds its texts and visibility, wires
            /// fresh click handlers and starts a thumbnail load when the game has changed.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var ctx = (Activity)parent.Context;
                var row = convertView;
				ViewHolder holder = null;
				var item = Items[position];
				var appItem = item.ElvoraAppItem;
				bool isReloading = false;
                // A new row: look up its views once, keep them in a holder in the row's Tag, and
                // register the views, the holder and the row with the tracker.
                if (row == null)
                {
                    row = ctx.LayoutInflater.Inflate(Resource.Layout.GamerBestScoresFragment_Item, null);
                    holder = new ViewHolder();
                    holder.Icon = row.FindViewById<ImageView>(Resource.Id.gameThumbnailImage);
					holder.GameName = row.FindViewById<TextView>(Resource.Id.gameNameHeader);
					holder.PersonalBestDesc = row.FindViewById<TextView> (Resource.Id.personalBestHeader);
					holder.PersonalBest = row.FindViewById<TextView> (Resource.Id.personal_best);
					holder.Challenge = row.FindViewById<Button> (Resource.Id.challenge_button);
					holder.Challenge.Typeface = _TypeFace;
					holder.Play = row.FindViewById<Button> (Resource.Id.play_button);
					holder.Play.Typeface = _TypeFace;
                    row.Tag = holder;
					holder.CancellationTokenSource = new CancellationTokenSource ();
					holder.RegisterDispose (_Tracker);
					_Tracker.RegisterDispose(holder);
					_Tracker.RegisterDispose(row);
                }
                else
                {
					// A recycled row: the handlers from its previous binding are removed first,
					// because new lambdas are added below and the old ones would still fire. A row
					// still showing the same package skips the thumbnail reload; any other package
					// gets its token source cancelled and replaced.
					holder = (ViewHolder)row.Tag;
					holder.Challenge.Click -= holder.OnClickChallenge;
					holder.Play.Click -= holder.OnClickPlay;
					if (holder.BundleId == appItem.AndroidPackageName) {
						isReloading = true;
					} else {
						holder.CancellationTokenSource.Cancel();
						holder.CancellationTokenSource = new CancellationTokenSource();
					}
                }
					
				holder.GameName.Text = appItem.Name;
				if (item.HasScore) {
					holder.PersonalBestDesc.Visibility = ViewStates.Visible;
					holder.PersonalBest.Visibility = ViewStates.Visible;
					// The score is appended in bold to the localized description, and the separate
					// PersonalBest text is blanked because the description already holds the
					// number.
					holder.PersonalBestDesc.TextFormatted = Html.FromHtml (_GamerBestScoresViewModelList.LocalizedPersonalBestDesc + "<b>" + item.ScoreResponse.GlobalScore + "</b>");
					holder.PersonalBest.Text = "";
				}
				else {
					holder.PersonalBestDesc.Visibility = ViewStates.Visible;
					holder.PersonalBestDesc.Text = _GamerBestScoresViewModelList.LocalizedNoScore;
					// Invisible rather than Gone, so the field still takes up its space in the
					// row.
					holder.PersonalBest.Visibility = ViewStates.Invisible;
				}

				// Stored after binding, so the next GetView on this row can tell whether the game
				// changed.
				holder.BundleId = appItem.AndroidPackageName;

				// If the gamer shown has not opted in, a toast explains and nothing starts.
				// Otherwise a token is built from the gamer id and the game's item id, and the
				// challenge starts if the game is installed, or the user is asked to install it.
				holder.OnClickChallenge = (sender, e) => {
					GA.TrackEvent(GA.Category.Social, GA.Action.Challenge_ByName);
					if (!_GamerBestScoresViewModelList.IsUserOptedIn) {
						string message = _GamerBestScoresViewModelList.LocalizedThisUserHasTurnedOffChallenges;
						Toast.MakeText(_GamerBestScoresFragment.Activity, message, ToastLength.Short).Show();
						return;
					}
					string token = GamesUtil.TokenForNewChallenge (_GamerBestScoresFragment._GamerId, appItem.AppItem.ItemId);
					if (DroidGamesUtil.CheckIfGameIsInstalled (appItem)) {
						DroidGamesUtil.StartChallenge (_GamerBestScoresFragment, appItem, token);
					} else {
						DroidGamesUtil.PromptGameInstall (_GamerBestScoresFragment, appItem);
					}
				};
				holder.Challenge.Click += holder.OnClickChallenge;

				// Starts a high-score run straight away, passing 1 and a token built from the item
				// id.
				holder.OnClickPlay = (sender, e) => {
					GA.TrackEvent(GA.Category.Games, GA.Action.PlayGame_ByName, appItem.DefaultName);
					string token = GamesUtil.TokenForHighScore(appItem.AppItem.ItemId);
					DroidGamesUtil.StartHighscore(_GamerBestScoresFragment, appItem, 1, token);
				};
				holder.Play.Text = _GamerBestScoresViewModelList.LocalizedPlayNow;
				holder.Play.Click += holder.OnClickPlay;

				// The user's own account hides the challenge button and shows play; any other
				// gamer gets the reverse.
				if (_GamerBestScoresViewModelList.IsMyAccount) {
					holder.Challenge.Visibility = ViewStates.Invisible;
					if (item.HasScore) {
						holder.Play.Visibility = ViewStates.Visible;
					} else {
						holder.Play.Visibility = ViewStates.Visible;
					}
				} else {
					holder.Challenge.Visibility = ViewStates.Visible;
					holder.Play.Visibility = ViewStates.Invisible;
				}

				// Not awaited, so GetView returns at once and the icon appears when decoding
				// finishes.
				if (!isReloading) {
					LoadAppThumbnail(appItem, holder.Icon, holder.CancellationTokenSource);
				}

                return row;
            }

			/// <summary>
			/// Waits for the game's icon source, stops if there is none, decodes its read stream
			/// into a bitmap and sets it on the row's image view.
			/// </summary>
			private async Task LoadAppThumbnail(ElvoraAppItem app, ImageView icon, CancellationTokenSource cancellationSource)
	        {
				// The game's icon as the app keeps it (its icon asset or blob, else a blank
				// placeholder).
				var source = await app.GetIconOrPlaceholder();
				if (source == null)
					return;

				var stream = new MemoryStream();

				var bitmap = await BitmapFactory.DecodeStreamAsync(source.GetReadStream());
				icon.SetImageDrawable(new BitmapDrawable(icon.Resources, bitmap));
				
		    }

            /// <summary>
            /// Derives from Java.Lang.Object because View.Tag accepts only Java objects; it holds
            /// the row's views, the current click handlers, the bound package name and a
            /// cancellation token source.
            /// </summary>
            public class ViewHolder: Java.Lang.Object
            {
                public ImageView Icon;
                public TextView GameName;
                public TextView PersonalBest;
				public TextView PersonalBestDesc;
                public Button Challenge;
				public Button Play;
				public EventHandler OnClickChallenge { get; set; }
				public EventHandler OnClickPlay { get; set; }
                public long Id;
				public String BundleId;
				public CancellationTokenSource CancellationTokenSource;

				/// <summary>
				/// Drops the view references before the base dispose, so the holder no longer keeps
				/// the views reachable from managed code.
				/// </summary>
				protected override void Dispose(bool disposing)
				{
					Icon = null;
					GameName = null;
					PersonalBest = null;
					Challenge = null;
					PersonalBestDesc = null;
					Play = null;
					base.Dispose(disposing);
				}

				/// <summary>
				/// Must be called after the view fields are assigned, or nulls would be registered
				/// instead of the views.
				/// </summary>
				public void RegisterDispose(OmletBitmapTracker tracker) {
					tracker.RegisterDispose(Icon);
					tracker.RegisterDispose(GameName);
					tracker.RegisterDispose(PersonalBest);
					tracker.RegisterDispose(Challenge);
					tracker.RegisterDispose(PersonalBestDesc);
					tracker.RegisterDispose(Play);
				}
            }
        }


		/// <summary>
		/// Row adapter for the user's own scores: it shows best score, local and world rank, a play
		/// button that checks installation, and a game icon that opens the game's page.
		/// </summary>
		private class MyGamesListAdapter : ViewModelListAdapter<GameScoreItem>
		{
			private readonly OmletBitmapTracker _Tracker;

			private GamerBestScoresFragment _GamerBestScoresFragment;
			private GamerBestScoresViewModelList _GamerBestScoresViewModelList;
			private Typeface _TypeFace;

			public MyGamesListAdapter(Context context, GamerBestScoresViewModelList items, OmletBitmapTracker tracker, GamerBestScoresFragment gamerBestScoresFragment)
				: base(items)
			{
				_GamerBestScoresFragment = gamerBestScoresFragment;
				_GamerBestScoresViewModelList = items;
				_Tracker = tracker;
				_TypeFace = Typeface.CreateFromAsset(context.Assets, "Shared/Fonts/PoetsenOne.ttf");
			}

			public int Selection { get; set; }

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				var ctx = (Activity)parent.Context;
				var row = convertView;
				ViewHolder holder = null;
				var item = Items[position];
				var appItem = item.ElvoraAppItem;

				bool isReloading = false;
				if (row == null)
				{
					// A separate layout with the extra location and rank views looked up below.
					row = ctx.LayoutInflater.Inflate(Resource.Layout.GamerBestScoresFragment_MyItem, null);
					holder = new ViewHolder();
					holder.Icon = row.FindViewById<ImageView>(Resource.Id.gameThumbnailImage);
					holder.GameName = row.FindViewById<TextView>(Resource.Id.gameNameHeader);
					holder.PersonalBestDesc = row.FindViewById<TextView> (Resource.Id.personalBestHeader);
					holder.PersonalBest = row.FindViewById<TextView> (Resource.Id.personal_best);
					holder.LocalRankLocation = row.FindViewById<TextView> (Resource.Id.locationNameHeader);
					holder.LocalRank = row.FindViewById<TextView> (Resource.Id.locationRank);
					holder.WorldRank = row.FindViewById<TextView> (Resource.Id.world_rank);
					holder.Challenge = row.FindViewById<Button> (Resource.Id.challenge_button);
					holder.Challenge.Typeface = _TypeFace;
					holder.Play = row.FindViewById<Button> (Resource.Id.play_button);
					holder.Play.Typeface = _TypeFace;
					row.Tag = holder;
					holder.CancellationTokenSource = new CancellationTokenSource ();
					holder.RegisterDispose (_Tracker);
					_Tracker.RegisterDispose(holder);
					_Tracker.RegisterDispose(row);
				}
				else
				{
					holder = (ViewHolder)row.Tag;
					holder.Challenge.Click -= holder.OnClickChallenge;
					holder.Play.Click -= holder.OnClickPlay;
					// This adapter also binds the icon click, so that handler is removed too
					// before rebinding.
					holder.Icon.Click -= holder.OnClickGameImage;
					if (holder.BundleId == appItem.AndroidPackageName) {
						isReloading = true;
					} else {
						holder.CancellationTokenSource.Cancel();
						holder.CancellationTokenSource = new CancellationTokenSource();
					}
				}
					
				holder.GameName.Text = appItem.Name;

				// With a score, the best score and world rank are shown; the local location name
				// and rank need a current location and show dashes without one.
				if (item.HasScore) {
					holder.PersonalBestDesc.Visibility = ViewStates.Visible;
					holder.PersonalBestDesc.Text = _GamerBestScoresViewModelList.LocalizedMyBestDesc;
					holder.PersonalBest.Visibility = ViewStates.Visible;
					holder.PersonalBest.Text = item.ScoreResponse.GlobalScore.ToString();
					if (GamesUtil.CurrentLocation != null) {
						holder.LocalRankLocation.Visibility = ViewStates.Visible;
						holder.LocalRankLocation.Text = item.ScoreResponse.LocalLocationName;
						holder.LocalRank.Visibility = ViewStates.Visible;
						holder.LocalRank.Text = item.ScoreResponse.LocalRank.ToString();
					}
					else {
						holder.LocalRankLocation.Visibility = ViewStates.Visible;
						holder.LocalRankLocation.Text = "-";
						holder.LocalRank.Visibility = ViewStates.Visible;
						holder.LocalRank.Text = "-";
					}
					holder.WorldRank.Visibility = ViewStates.Visible;
					holder.WorldRank.Text = item.ScoreResponse.GlobalRank.ToString();
				}
					else {
						holder.PersonalBestDesc.Visibility = ViewStates.Visible;
						holder.PersonalBestDesc.Text = _GamerBestScoresViewModelList.LocalizedMyBestDesc;
						holder.PersonalBest.Visibility = ViewStates.Visible;
						holder.PersonalBest.Text = "-";
						holder.LocalRankLocation.Visibility = ViewStates.Visible;
						holder.LocalRankLocation.Text = "-";
						holder.LocalRank.Visibility = ViewStates.Visible;
						holder.LocalRank.Text = "-";
						holder.WorldRank.Visibility = ViewStates.Visible;
						holder.WorldRank.Text = "-";
				}

				holder.BundleId = appItem.AndroidPackageName;

				// Here the challenge starts without checking whether the game is installed.
				holder.OnClickChallenge = (sender, e) => {
					GA.TrackEvent(GA.Category.Social, GA.Action.Challenge_ByName);
					if (!_GamerBestScoresViewModelList.IsUserOptedIn) {
						string message = _GamerBestScoresViewModelList.LocalizedThisUserHasTurnedOffChallenges;
						Toast.MakeText(_GamerBestScoresFragment.Activity, message, ToastLength.Short).Show();
						return;
					}
					string token = GamesUtil.TokenForNewChallenge (_GamerBestScoresFragment._GamerId, appItem.AppItem.ItemId);
					DroidGamesUtil.StartChallenge (_GamerBestScoresFragment, appItem, token);
				};
				holder.Challenge.Click += holder.OnClickChallenge;

				// Unlike the other adapter, play first checks that the game is installed and
				// otherwise prompts the install.
				holder.OnClickPlay = (sender, e) => {
					GA.TrackEvent(GA.Category.Games, GA.Action.PlayGame_ByName, appItem.DefaultName);
					if(DroidGamesUtil.CheckIfGameIsInstalled(appItem)){
						string token = GamesUtil.TokenForHighScore (appItem.AppItem.ItemId);
						DroidGamesUtil.StartHighscore (_GamerBestScoresFragment, appItem, 1, token);
					}else {
						DroidGamesUtil.PromptGameInstall (_GamerBestScoresFragment, appItem);
					}
				};
				holder.Play.Text = _GamerBestScoresViewModelList.LocalizedPlayNow;
				holder.Play.Click += holder.OnClickPlay;

				// Opens the game details screen when the game is installed, else the download
				// screen, passing ItemId and sliding in from the right.
				holder.OnClickGameImage = (sender, e) => {
					GA.TrackEvent(GA.Category.Games, GA.Action.View_Game_Profile, appItem.DefaultName);
					if(DroidGamesUtil.CheckIfGameIsInstalled(appItem)){
						Intent i = new Intent(_GamerBestScoresFragment.Activity, typeof(GameDetailsActivity));
						i.PutExtra ("ItemId", appItem.AppItem.ItemId);
						_GamerBestScoresFragment.Activity.StartActivity(i); 
						_GamerBestScoresFragment.Activity.OverridePendingTransition (Resource.Animation.push_in_right, Resource.Animation.push_out_left);
					}
					else {
						Intent i = new Intent(_GamerBestScoresFragment.Activity, typeof(GameDownloadActivity));
						i.PutExtra ("ItemId", appItem.AppItem.ItemId);
						_GamerBestScoresFragment.Activity.StartActivity(i);
						_GamerBestScoresFragment.Activity.OverridePendingTransition (Resource.Animation.push_in_right, Resource.Animation.push_out_left);
					}
				};
				holder.Icon.Click += holder.OnClickGameImage;

				if (_GamerBestScoresViewModelList.IsMyAccount) {
					holder.Challenge.Visibility = ViewStates.Invisible;
					if (item.HasScore) {
						holder.Play.Visibility = ViewStates.Visible;
					} else {
						holder.Play.Visibility = ViewStates.Visible;
					}
				} else {
					holder.Challenge.Visibility = ViewStates.Visible;
					holder.Play.Visibility = ViewStates.Invisible;
				}

				if (!isReloading) {
					LoadAppThumbnail(appItem, holder.Icon, holder.CancellationTokenSource);
				}

				return row;
			}

			/// <summary>
			/// Same flow as the other adapter: await the icon source, return on null, decode and
			/// set the bitmap.
			/// </summary>
			private async Task LoadAppThumbnail(ElvoraAppItem app, ImageView icon, CancellationTokenSource cancellationSource)
			{
				var source = await app.GetIconOrPlaceholder();
				if (source == null)
					return;

				var stream = new MemoryStream();
					
				var bitmap = await BitmapFactory.DecodeStreamAsync(source.GetReadStream());
				icon.SetImageDrawable(new BitmapDrawable(icon.Resources, bitmap));
						
			}

			/// <summary>
			/// Same role as the other holder, with three more rank views and the icon click
			/// handler.
			/// </summary>
			public class ViewHolder: Java.Lang.Object
			{
				public ImageView Icon;
				public TextView GameName;
				public TextView PersonalBest;
				public TextView PersonalBestDesc;
				public TextView LocalRankLocation;
				public TextView LocalRank;
				public TextView WorldRank;
				public Button Challenge;
				public Button Play;
				public EventHandler OnClickChallenge { get; set; }
				public EventHandler OnClickPlay { get; set; }
				public EventHandler OnClickGameImage { get; set; }
				public long Id;
				public String BundleId;
				public CancellationTokenSource CancellationTokenSource;

				/// <summary>
				/// Clears the rank views as well as the shared ones before the base dispose.
				/// </summary>
				protected override void Dispose(bool disposing)
				{
					Icon = null;
					GameName = null;
					PersonalBest = null;
					Challenge = null;
					PersonalBestDesc = null;
					Play = null;
					LocalRankLocation = null;
					LocalRank = null;
					WorldRank = null;
					base.Dispose(disposing);
				}

				/// <summary>
				/// Registers all nine views; it must run after they have been found in the row.
				/// </summary>
				public void RegisterDispose(OmletBitmapTracker tracker) {
					tracker.RegisterDispose(Icon);
					tracker.RegisterDispose(GameName);
					tracker.RegisterDispose(PersonalBest);
					tracker.RegisterDispose(Challenge);
					tracker.RegisterDispose(PersonalBestDesc);
					tracker.RegisterDispose(Play);
					tracker.RegisterDispose(LocalRankLocation);
					tracker.RegisterDispose(LocalRank);
					tracker.RegisterDispose(WorldRank);
				}
			}
		}
    }
}
