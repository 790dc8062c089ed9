/*
 * Keeps a filterable list of app items loaded from an interchangeable data source, and reloads it
 * whenever the app pipeline reports updated app items while the view is attached. Each data source
 * stores its list in the shared _AllApps field through a ref parameter and also returns it. The
 * constructor, AllItems and InitialVisibleItems all read from that field. Filtering keeps apps
 * whose names contain the filter text, ignoring case, and AppComparer orders matches by where the
 * match occurs, then by name. ShowAppOptions builds an owner or non-owner action menu and
 * dispatches the chosen action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vernacular;
using Gartevia;
using Core.App;
using System.Reflection;
using Core.Html;

namespace Core
{
	public class AppListViewModel : FilterableViewModelList<ElvoraAppItem>
	{
		public interface IAppListOptionsProvider : IContextProvider
		{
			void ShareLink(string shareLink);
		}

		private ElvoraAppItemFactory _Factory;

		/// <summary>
		/// Replaced by whatever list the data source assigns on each AllAppItems call.
		/// </summary>
		private List<ElvoraAppItem> _AllApps;
		/// <summary>
		/// Set from _AllApps on the first InitialVisibleItems read and kept afterwards, so later
		/// reloads that replace _AllApps do not change it.
		/// </summary>
		private List<ElvoraAppItem> _VisibleApps;

		public AppListDataSource _DataSource;

		public AppListViewModel(ElvoraAppItemFactory factory, AppListDataSource source):
			base(null)
		{
			this._Factory = factory;
			DataSource = source;
			// Passing _AllApps by ref lets the source fill the field, so InitialVisibleItems can
			// reuse that list later, while ToList gives Items its own copy.
			Items = source.AllAppItems(ref _AllApps, factory).ToList();
		}

		public ElvoraAppItemFactory Factory
		{
			get
			{
				return this._Factory;
			}
		}

		public AppListDataSource DataSource
		{
			get
			{
				// A null source is accepted by the setter but fails here, so AllItems throws until
				// a source is set.
				if (_DataSource == null) {
					throw new Exception ("DataSource must be provided");
				}
				return _DataSource;
			}

			set
			{
				_DataSource = value;
			}
		}

		protected override void OnAttach ()
		{
			// Subscribed on attach and removed in OnDetach, so only attached views reload on
			// updates.
			AppPipelineProvider.Instance.EventCoordinator.AppItemUpdated += AppsUpdated;

			#pragma warning disable 4014
			ExceptionSupport.IgnoreExceptions(OmletItemUtils.GetItemUpdates (LDItemId.ITEM_TYPE_APP), true);
			#pragma warning restore 4014

			base.OnAttach ();

			// Runs after base.OnAttach so the list is rebuilt from a fresh data source read.
			InvalidateData();
			Items = AllItems.ToList();
		}

		/// <summary>
		/// Cleanup.  Remove AppsUpdated event listener for non-zombie views.
		/// </summary>
		protected override void OnDetach ()
		{
			AppPipelineProvider.Instance.EventCoordinator.AppItemUpdated -= AppsUpdated;
			base.OnDetach ();
		}

		/// <summary>
		/// When appItems in database are updated dump list updating Items
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void AppsUpdated(object sender, EventArgs e) {
			// Goes through the data source again, which also replaces _AllApps.
			Items = AllItems.ToList();
		}

		/// <summary>
		/// Show and handle the context menu for apps.
		/// </summary>
		/// <param name="ctx">Context.</param>
		/// <param name="app">App.</param>
		/// <param name="shareLink">Share link.</param>
		public async void ShowAppOptions(AppListViewModel.IAppListOptionsProvider ctx, ElvoraAppItem app, string shareLink) {
			var share = Catalog.GetString ("Share", "Send a link to allow users to acquire an Omlet app.");
			var disableShare = Catalog.GetString ("Disable Share", "Disable all share links.");
			var enableShare = Catalog.GetString ("Enable Share", "Creates a new share link if it does not exist.");
			var delete = Catalog.GetString ("Delete", "Remove an app I am a user for.");

			string[] options = null;
			// Owners with a link get Share and Disable Share, owners without one get Enable Share,
			// and everyone else gets only Delete.
			if (ItemUtils.OwnerOfApp (app)) {
				// I am the owner of the item (I have permissions)
				if (shareLink != null) {
					options = new string[]{share, disableShare};
				} else {
					options = new string[]{enableShare};
				}
			} else {
				options = new string[]{delete};
			}

			try {
				var selectionInt = await PlatformTasks.OptionsSelection (ctx, Catalog.GetString ("Perform action", "Title for a list of options."), options);
				// The returned index selects from the same array that was shown, so the chosen
				// string can be matched against the option labels.
				string selectedOption = options [selectionInt];

				if (selectedOption == share) {
					ctx.ShareLink(shareLink);
				} else if (selectedOption == disableShare) {
					ItemUtils.DisableShare (app.ItemId);
				} else if (selectedOption == enableShare) {
					// A null result means no link was created, so nothing is shared.
					var shareLink2 = await ItemUtils.EnableShare (app.ItemId);
					if (shareLink2 != null) {
						ctx.ShareLink(shareLink2);
					}
				} else if (selectedOption == delete) {
					Console.WriteLine ("[AppListViewModel] Would like to delete app {0}.", app.Name);
					ItemUtils.RemoveAppFromDatabase (app);
				}
			}
			catch (OperationCanceledException) {}
			catch (Exception e) {
				throw new Exception("[AppListViewModel] ShowAppOptions: Programmer should fix logic errors that show up here.  Crashes caused by this function should be blockers: " + e.Message);
			}
		}

		/// <summary>
		/// Checks whether the specified item matches the filter.
		/// </summary>
		/// <param name="filter">Filter.</param>
		/// <param name="c">App item.</param>
		protected override bool FilterItem(string filter, ElvoraAppItem c)
		{
			// For example, the filter "mo" matches "Omlet Moments" because IndexOf finds it at
			// position 6.
			return c.Name.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0;
		}

		/// <summary>
		/// Gets the comparer based on filter.
		/// </summary>
		/// <returns>The comparer.</returns>
		/// <param name="filter">Filter.</param>
		protected override Comparer<ElvoraAppItem> GetComparer(string filter)
		{
			return new AppComparer(filter);
		}

		private class AppComparer : Comparer<ElvoraAppItem>
		{
			private readonly string _Filter;

			public AppComparer(string filter)
			{
				_Filter = filter;
			}

			/// <summary>
			/// Example with filter "om": "Omlet" matches at 0 and "Zoom" at 2, so "Omlet" sorts
			/// first. A name that matches always sorts before one that does not.
			/// </summary>
			public override int Compare(ElvoraAppItem x, ElvoraAppItem y)
			{
				var name = x.Name;
				var oname = y.Name;

				var nameIndex = name.IndexOf(_Filter, StringComparison.CurrentCultureIgnoreCase);
				var onameIndex = oname.IndexOf(_Filter, StringComparison.CurrentCultureIgnoreCase);

				if (nameIndex != -1)
				{
					if (onameIndex == -1)
						return -1;

					// An earlier match in x returns -1 and a later match returns 1. Only equal
					// positions fall through to the name comparison.
					if (nameIndex < onameIndex)
						return -1;

					if (nameIndex > onameIndex)
						return 1;

					return string.Compare(name, oname, StringComparison.CurrentCultureIgnoreCase);
				}
				else
				{
					if (onameIndex != -1)
						return 1;
				}

				// Reached only when neither name contains the filter, and it returns 1 regardless
				// of argument order.
				return 1;
			}
		}


		public override IEnumerable<ElvoraAppItem> AllItems
		{
			get
			{
				// Each read reloads from the data source and overwrites _AllApps.
				return DataSource.AllAppItems(ref _AllApps, Factory);
			}
		}

		public override IEnumerable<ElvoraAppItem> InitialVisibleItems
		{
			get
			{
				// If _AllApps is still null here, _VisibleApps stays null and the copy is retried
				// on the next read.
				if (_VisibleApps == null) {
					_VisibleApps = _AllApps;
				}
				return this._VisibleApps;
			}
		}

		public static AppListDataSource GetSource (string source) {
			// Expects a full type name such as those returned by the static source properties.
			// Assembly.CreateInstance returns null when no type matches.
			return (AppListDataSource)Assembly.GetExecutingAssembly ().CreateInstance (source);
		}

		public class AllAppsDataSource : AppListDataSource {
			public AllAppsDataSource () {}

			public override IEnumerable<ElvoraAppItem> AllAppItems(ref List<ElvoraAppItem> allApps, ElvoraAppItemFactory factory)
			{
				allApps = factory.ListAllDrawerApps ();
				return allApps;
			}

			public static string source {
				get { return typeof (AllAppsDataSource).ToString (); }
			}
		}

		public class MyAppsDataSource : AppListDataSource {
			public MyAppsDataSource () {}

			public override IEnumerable<ElvoraAppItem> AllAppItems(ref List<ElvoraAppItem> allApps, ElvoraAppItemFactory factory)
			{
				allApps = factory.ListPinnedApps ();
				// Pinned apps whose Android package name contains "omlet.moreapps" are dropped,
				// and apps with no package name are kept.
				allApps.RemoveAll (i => i.AndroidPackageName != null && i.AndroidPackageName.Contains ("omlet.moreapps"));
				return allApps;
			}

			public static string source {
				get { return typeof (MyAppsDataSource).ToString (); }
			}
		}

		public abstract class AppListDataSource {
			/// <summary>
			/// Implementations must assign allApps as well as return it, because the view model
			/// reads that field.
			/// </summary>
			public abstract IEnumerable<ElvoraAppItem> AllAppItems (ref List<ElvoraAppItem> allApps, ElvoraAppItemFactory factory);
		}
	}
}
