/*
 * Builds the flat favorites list as section header rows followed by their entries, and rebuilds it
 * whenever favorites or identities change while the list is attached. OnAttach subscribes to both
 * events and starts a runner around ReloadFavorites; every event handler simply asks that runner
 * to execute. ReloadFavorites snapshots favorite feeds and people from storage under a lock. It
 * then emits the contacts section before the chats section and swaps the finished list into Items
 * in one assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Vernacular;
using Core.Util;
using Core.Model;
using Core.App;

namespace Core
{
	/// <summary>
	/// One row of the favorites list. Header rows have IsSection true, Id 0, and a Name holding the
	/// section count. Only feed rows set Identifier.
	/// </summary>
	public class FavoriteGroup
	{
		public enum FavoriteType
		{
			Feed = 0,
			Identity = 1
		}

		public FavoriteType Type;
		public bool IsSection;
		public long Id;
		public string Name;
		public byte[] ThumbnailHash;
		public string Identifier;
	}

	public class FavoritesViewModelList : ViewModelList<FavoriteGroup>
	{
		/// <summary>
		/// Created in OnAttach and disposed in OnDetach. Between those calls both event handlers go
		/// through it rather than calling ReloadFavorites directly.
		/// </summary>
		LimitedActionRunner _FavoritesReloader;

		public FavoritesViewModelList() : base(null) {}

		#region Attach/Detach

		protected override void OnAttach ()
		{
			AppPipelineProvider.Instance.EventCoordinator.FavoritesChanged +=
				FavoritesChanged;
			AppPipelineProvider.Instance.EventCoordinator.IdentityChanged +=
				IdentityChanged;

			// A new runner is built on every attach, so a detach followed by an attach does not
			// reuse the disposed one. The immediate Execute fills the list without waiting for an
			// event.
			_FavoritesReloader = new LimitedActionRunner(80, ReloadFavorites);
			_FavoritesReloader.Execute();
		}

		protected override void OnDetach ()
		{
			AppPipelineProvider.Instance.EventCoordinator.FavoritesChanged -=
				FavoritesChanged;
			AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -=
				IdentityChanged;

			// The handlers are unsubscribed first, so events raised afterwards no longer reach the
			// runner being disposed.
			_FavoritesReloader.Dispose();
		}

		void FavoritesChanged (object s, EventArgs e)
		{
			_FavoritesReloader.Execute();
		}

		void IdentityChanged (object s, EventArgs e)
		{
			_FavoritesReloader.Execute();
		}
		#endregion

		#region Favorites

		void ReloadFavorites()
		{
			List<Feed> favoriteFeeds;
			List<ContactsViewModel.ContactItem> favoriteIdentities;
			
			// Both queries are materialized with ToList inside the lock, so everything after the
			// lock works on a snapshot.
			lock(App.Shared.Storage)
			{
				favoriteFeeds = App.Shared.Storage.App.ListFavoriteFeeds<Feed>().ToList();
				favoriteIdentities = App.Shared.Storage.App.ListFavoritePeople<ContactsViewModel.ContactItem>().ToList();
			}
			
			// Flat items
			var resultItems = new List<FavoriteGroup>();

			var identityItems = new List<FavoriteGroup>();

			if(favoriteIdentities.Count > 0)
			{
				foreach (var ci in favoriteIdentities)
				{
					// Hidden contacts are skipped, and the header count covers only shown ones.
					// For example, with 3 favorites and 1 hidden, the section is "Favorite
					// contacts (2)" plus 2 rows. If all are hidden, no header is added.
					if (ci.IsShownInContactList)
					{
						FavoriteGroup fav = new FavoriteGroup
						{
							Type = FavoriteGroup.FavoriteType.Identity,
							Id = ci.Id,
							Name = ci.Name,
							ThumbnailHash = ci.ThumbnailHash,
							IsSection = false
						};

						identityItems.Add(fav);
					}
				}

				if (identityItems.Count > 0)
				{
					FavoriteGroup header = new FavoriteGroup
					{
						Type = FavoriteGroup.FavoriteType.Identity,
						Id = 0,
						Name = string.Format(
							Catalog.GetString("Favorite contacts ({0})"), identityItems.Count),
						IsSection = true
					};

					resultItems.Add(header);
					resultItems.AddRange(identityItems);
				}
			}

			// Feeds are not filtered, so the chats header count always equals favoriteFeeds.Count.
			if(favoriteFeeds.Count > 0)
			{
				FavoriteGroup header = new FavoriteGroup
				{
					Type = FavoriteGroup.FavoriteType.Feed,
					Id = 0,
					Name = string.Format(
						Catalog.GetString("Favorite chats ({0})"), favoriteFeeds.Count),
					IsSection = true
				};

				resultItems.Add(header);

				foreach(var feed in favoriteFeeds)
				{
					FavoriteGroup fav = new FavoriteGroup
					{
						Type = FavoriteGroup.FavoriteType.Feed,
						Id = feed.Id,
						Identifier = feed.Identifier,
						Name = feed.Name,
						ThumbnailHash = feed.ThumbnailHash,
						IsSection = false
					};

					resultItems.Add(fav);
				}
			}

			// With no shown contacts and no feeds this assigns an empty list.
			Items = resultItems;
		}

		#endregion
	}

}
