/*
 * Presents a filterable list of game apps and the actions a user can take on one of them. The apps
 * come from a pluggable GamesListDataSource, which fills a cached list from ElvoraAppItemFactory
 * on first use. _AllApps and _VisibleApps hold that cache and are cleared on invalidate or detach,
 * so the next read refetches. While attached, the view model listens for app updates and reloads
 * its items. Filtering keeps names containing the filter text, AppComparer orders matches by where
 * that text occurs, and the remaining members return localized strings for the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Vernacular;
using System.Reflection;


namespace Core
{
	/// <summary>
	/// This view model class represents a view model for Games List View.
	/// </summary>
	public class GamesListViewModel : FilterableViewModelList<ElvoraAppItem>
	{
		/// <summary>
		/// Decides where the list's apps come from. The list is passed by reference so an
		/// implementation can fill the caller's cache, and later calls then reuse it.
		/// </summary>
		public abstract class GamesListDataSource
		{
			public abstract IEnumerable<ElvoraAppItem> AllGamesItems (ref List<ElvoraAppItem> allApps, ElvoraAppItemFactory factory);
		}

		public class AllGamesDataSource : GamesListDataSource
		{
			public AllGamesDataSource ()
			{
			}

			/// <summary>
			/// Full type name of this class, the form GetSource hands to Assembly.CreateInstance;
			/// for a nested class it reads Outer+Inner, which CreateInstance accepts.
			/// </summary>
			public static string source
			{
				get{ return typeof(AllGamesDataSource).ToString();  }
			}

			public override IEnumerable<ElvoraAppItem> AllGamesItems (ref List<ElvoraAppItem> allGames, ElvoraAppItemFactory factory)
			{
				if (allGames == null) {
					allGames = factory.ListAllGameApps ();
				}

				return allGames;
			}
		}

		public class MyAppsDataSource : GamesListDataSource
		{
			public MyAppsDataSource()
			{
			}

			public static string source
			{
				get{ return typeof(MyAppsDataSource).ToString(); }
			}

			/// <summary>
			/// Loads the same factory list as AllGamesDataSource; the two differ only in their type
			/// name.
			/// </summary>
			public override IEnumerable<ElvoraAppItem> AllGamesItems (ref List<ElvoraAppItem> allApps, ElvoraAppItemFactory factory)
			{
				if (allApps == null) {
					allApps = factory.ListAllGameApps ();
				}

				return allApps;

			}
		}

		/// <summary>
		/// Helper comparer used for matching apps.
		/// </summary>
		private class AppComparer : Comparer<ElvoraAppItem> {
			private readonly string _Filter;

			public AppComparer(string filter) {
				_Filter = filter;
			}

			public override int Compare(ElvoraAppItem x, ElvoraAppItem y) {
				var a = x.Name;
				var b = y.Name;
				// With filter "ar", Arcade matches at 0 and Star at 2, so Arcade sorts first.
				var i = a.IndexOf (_Filter, StringComparison.OrdinalIgnoreCase);
				var j = b.IndexOf (_Filter, StringComparison.OrdinalIgnoreCase);

				// Names that contain the filter sort first, and earlier matches come before later
				// ones. When both matches are at the same position, the names are compared alphabetically.
				if (i != -1) {
					if (j == -1) {
						return -1;
					} else {
						if (i < j) {
							return -1;
						} else if (i > j) {
							return 1;
						} else {
							return String.Compare (a, b, StringComparison.OrdinalIgnoreCase);
						}
					}
				} else if (j != -1) {
					return 1;
				} else {
					return 1;
				}
			}

		}

		private ElvoraAppItemFactory _Factory;
		private List<ElvoraAppItem> _AllApps;
		private List<ElvoraAppItem> _VisibleApps;
		public GamesListViewModel.GamesListDataSource _DataSource;

		public GamesListViewModel (ElvoraAppItemFactory factory, GamesListDataSource source) : base(null)
		{
			this._Factory = factory;
			// DataSource is set first because the next line reads through it, and that call fills
			// _AllApps.
			this.DataSource = source;
			Items = source.AllGamesItems(ref _AllApps, factory).ToList ();
		}

		public ElvoraAppItemFactory Factory {
			get { return _Factory; }
		}

		public GamesListDataSource DataSource {
			set { _DataSource = value; }
			get { if (_DataSource == null) { throw new Exception("DataSource must be provided"); } return _DataSource; }
		}

		/// <summary>
		/// Subscribes before reloading, then drops the caches so AllItems refetches from the
		/// factory rather than reusing an earlier list.
		/// </summary>
		protected override void OnAttach ()
		{
			App.AppPipelineProvider.Instance.EventCoordinator.AppItemUpdated += AppsUpdated;

			base.OnAttach ();
			InvalidateData ();
			Items = AllItems.ToList ();
		}

		protected override void OnDetach ()
		{
			// Pairs with the subscription in OnAttach; the caches are dropped so a reattached list
			// reloads.
			App.AppPipelineProvider.Instance.EventCoordinator.AppItemUpdated -= AppsUpdated;

			_AllApps = null;
			_VisibleApps = null;
		}

		/// <summary>
		/// Replaces Items straight from the factory, leaving the _AllApps cache as it was.
		/// </summary>
		private void AppsUpdated (object sender, EventArgs e)
		{
			Items = _Factory.ListAllGameApps ();
		}

		/// <summary>
		/// Offers one set of actions based on ownership. An owner with a share link can share or
		/// disable it, an owner without one can enable sharing, and anyone else can only delete.
		/// The chosen index maps back into the array shown, and the action is found by comparing
		/// against the same localized strings.
		/// </summary>
		public async void ShowAppOptions(AppListViewModel.IAppListOptionsProvider ctx, ElvoraAppItem app, string shareLink)
		{

			string shareLinkString = Catalog.GetString("Share", "Send a link to allow users to acquire an Omlet app.");
			string disableShareString = Catalog.GetString("Disable Share", "Disable all share links.");
			string enableShareString = Catalog.GetString("Enable Share", "Creates a new share link if it does not exist.");
			string blockAppString = Catalog.GetString("Delete", "Remove an app I am a user for.");
		
			string[] options = null;

			string[] shareOptions = new string[] { shareLinkString, disableShareString };
			string[] getShareOptions = new string[] { enableShareString };
			string[] getUserOptions = new string[] { blockAppString };

		
			bool isMine = ItemUtils.OwnerOfApp(app);

			if (isMine) {
				if (shareLink != null) {
					options = shareOptions;
				} else {
					options = getShareOptions;
				}
			} else {
				options = getUserOptions;
			}

			try {
				var selection = await PlatformTasks.OptionsSelection (ctx, Catalog.GetString("Perform action", "Title for a list of options."), options, null, null);
				var option = options[selection];
				if (option == shareLinkString) {
					ctx.ShareLink (shareLink);
				} else if (option == disableShareString) {
					ItemUtils.DisableShare (app.ItemId);
				} else if (option == enableShareString)
				{
                    //Start Share Process From Here
                    string newlink=await ItemUtils.EnableShare(app.ItemId);
					// EnableShare may return no link, in which case nothing is shared.
					if(newlink!=null)
						ctx.ShareLink (newlink);
				}
				else if ( option == blockAppString )
				{
					Console.WriteLine("[GamesListViewModel] Would like to delete app {0}.", app.Name);
					ItemUtils.RemoveAppFromDatabase (app);
				}
			} catch (OperationCanceledException) {
			} catch (Exception e) {
				throw new Exception("[GamesListViewModel] ShowAppOptions: Programmer should fix logic errors that show up here.  Crashes caused by this function should be blockers: " + e.Message);
			}
		}


		protected override void InvalidateData ()
		{
			_AllApps = null;
			_VisibleApps = null;

			base.InvalidateData ();
		}

		/// <summary>
		/// Case-insensitive substring test, the same one AppComparer uses to rank matches.
		/// </summary>
		protected override bool FilterItem(string filter, ElvoraAppItem c) {
			return c.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		protected override Comparer<ElvoraAppItem> GetComparer(string filter) {
			return new AppComparer(filter);
		}

		public override IEnumerable<ElvoraAppItem> AllItems {
			get {
				return DataSource.AllGamesItems (ref _AllApps, Factory);
			}
		}

		/// <summary>
		/// On first read it is filled through the data source and shares the same list instance as
		/// _AllApps.
		/// </summary>
		public override IEnumerable<ElvoraAppItem> InitialVisibleItems {
			get {
				if (_VisibleApps == null) {
					if (_AllApps == null) {
						DataSource.AllGamesItems (ref _AllApps, Factory);
						_VisibleApps = _AllApps;
					} else {
						_VisibleApps = _AllApps;
					}
				}
				return _VisibleApps;
			}
		}

		/// <summary>
		/// Builds a data source from its full type name, as returned by the source properties;
		/// CreateInstance returns null when the executing assembly has no such type.
		/// </summary>
		public static GamesListDataSource GetSource(string source)
		{
			return (GamesListDataSource)Assembly.GetExecutingAssembly ().CreateInstance (source);
		}

        public string LocalizedOmletArcade{
            get {
                     return Catalog.GetString("Omlet Arcade", "https://translations.example/translation/2015_August_V1/Games/GamesListViewModel_LocalizedOmletArcade.png");
            }
        } 

		public static string LocalizedChallenge
		{
			get
			{
					return Catalog.GetString ("CHALLENGE", "the text on a button for sending challenge with the game ; https://translations.example/translation/2015_August_V1/Games/GamesListViewModel_LocalizedChallenge.png");
			}
		}

		public static string LocalizedPlay
		{
			get
			{
				return Catalog.GetString("PLAY", "the text on a button for playing a game ; https://translations.example/translation/2015_August_V1/Games/GamesListViewModel_LocalizedPlay.png");
			}
		}

		public static string LocalizedViewNow
		{
			get
			{
				return Catalog.GetString("View now!", "https://translations.example/translation/2015_August_V1/Games/GamesListViewModel_LocalizedViewNow.png");
			}
		}

		public string LocalizedShare
		{
			get
			{
				return Catalog.GetString("Share", null);
			}
		}

		public string LocalizedGetMyApp
		{
			get
			{
				return Catalog.GetString("Get My App", null);
			}
		}

		public string GetLocalizedGetMyAppWithShareLink(string shareLink)
		{
			// Catalog.Format places the link into the localized template.
			return Catalog.Format(Catalog.GetString("Get My App: {0}", "{0} is a URL to get my app"), shareLink);
		}

		public static string LocalizedOptInTitle
		{
			get
			{
				return Catalog.GetString("Challenges are disabled", "https://translations.example/translation/2015_August_V1/Games/GamesListViewModel_LocalizedOptInTitle.png");
			}
		}

		public static string LocalizedOptInDescription
		{
			get
			{
				return Catalog.GetString("Would you like to turn on game challenges?", "https://translations.example/translation/2015_August_V1/Games/GamesListViewModel_LocalizedOptInDescription.png");
			}
		}

		public string GetLocalizedChallengeRequest(int count)
		{
			// count picks the singular or plural template and fills in the number: 1 gives the
			// singular form, 3 the plural.
			return Catalog.Format(Catalog.GetPluralString("{0} new challenge request", "{0} new challenge requests", count, "https://translations.example/translation/2015_August_V1/Games/GamesListViewModel_GetLocalizedChallengeRequest.png"), count);
		}
	}
}
