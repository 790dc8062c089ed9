/*
 * Builds the category strip of a sticker tray for one collection type, either placeable or
 * chattable, and supplies the stickers of a chosen category, along with confirmation and options
 * dialogs for packs. The constructor fixes three synthetic categories with negative ids (recent,
 * custom, store) and subscribes to sticker-item updates. LoadCategories reads pinned items on a
 * background task and puts the recent and custom entries first. It drops any item whose key
 * matches those two, then writes the result into the existing StickerCategories list. An update
 * that arrives while detached only clears the loaded flag, so the next OnAttach reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Core.App;
using Core.Html;
using Core.Model;
using Gartevia;

namespace Core
{
	public class StickerTrayViewModel : ViewModel
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private StickerCategoryItemParameters _stickerOptions = null;
		private readonly StickerType _StickerCollectionType;
		private readonly StickerCategoryItemParameters RecentStickerParams;
		private readonly StickerCategoryItemParameters CustomStickerParams;
		private readonly StickerCategoryItemParameters StickerStoreParams;

		public StickerTrayViewModel(StickerType collectionType)
		{
			_StickerCollectionType = collectionType;
			// LoadCategories assigns Items on whatever instance this property holds when it
			// starts, so the property must not be null then.
			StickerCategories = new ViewModelList<StickerCategoryItemParameters> (null);

			// The reserved ids -2, -3 and -4 mark recent, custom and store. IsStickerPack treats
			// them, and also -1, as non-packs. The store entry has a null key and an asset URL as
			// its thumbnail.
			RecentStickerParams = new StickerCategoryItemParameters (-2L,
				StickerUtils.ItemKeyRecentStickers,
				PlatformUtils.GetAssetUrl("Shared/StickerStore/recent_sticker.png"));
			CustomStickerParams = new StickerCategoryItemParameters (-3L,
				StickerUtils.ItemKeyCustomStickers, 
				PlatformUtils.GetAssetUrl("Shared/StickerStore/btnCustomsticker.png"));
			StickerStoreParams = new StickerCategoryItemParameters(-4L, (byte[])null, 
				PlatformUtils.GetAssetUrl("Shared/StickerStore/storeIcon.png"));

			// Removed again in OnDestroy, so a destroyed tray no longer reloads on updates.
			AppPipelineProvider.Instance.EventCoordinator.StickerItemUpdated += OnLibraryImagesUpdated;
		}
	   
		public ViewModelList<StickerCategoryItemParameters> StickerCategories
		{
			get;
			set;
		}

		public StickerCategoryItemParameters StickerOptions { set { _stickerOptions = value; } }

		protected override void OnAttach ()
		{
			base.OnAttach ();
			// _Loaded starts false, so the first attach always loads. It also stays false after an
			// update arrives while detached.
			if (!_Loaded) {
				LoadCategories ();
			}
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			AppPipelineProvider.Instance.EventCoordinator.StickerItemUpdated -= OnLibraryImagesUpdated;
		}

		/// <summary>
		/// Only the four reserved ids count as non-packs; zero and every other value return true.
		/// For example, -2 gives false and 5 gives true.
		/// </summary>
		public bool IsStickerPack(long categoryId)
		{
			if (categoryId == -3L || categoryId == -2L || categoryId == -4L || categoryId == -1L) {
				return false;
			}
			return true;
		}

		#region Categories

		/// <summary>
		/// The default parameters let the method be called directly as well as used as an event
		/// handler.
		/// </summary>
		private void OnLibraryImagesUpdated(object sender = null, EventArgs e = null)
		{
			if (IsAttached) {
				LoadCategories ();
			} else {
				_Loaded = false;
			}
		}

		private bool _Loaded;

		public async Task LoadCategories ()
		{
			// The list is captured before the await, and the new items are assigned to that same
			// instance even if the property changes meanwhile.
			var oldCategories = StickerCategories;
			var newCategories = await Task.Run (() => {
				var c = new List<StickerCategoryItemParameters> ();
				c.Add (RecentStickerParams);
				c.Add (CustomStickerParams);
				var items = GetStickerItemsByType (_StickerCollectionType);
				// Keys are compared through ByteArrayComparer rather than by array reference.
				// Stored items carrying the recent or custom key are skipped because those two
				// entries are already added first. For example, pinned items [A, recentKey, B]
				// give [recent, custom, A, B].
				var dupBkey = new HashSet<byte[]>(new ByteArrayComparer ());
				dupBkey.Add (StickerUtils.ItemKeyCustomStickers);
				dupBkey.Add (StickerUtils.ItemKeyRecentStickers);
				foreach (StickerItem item in items) {
					if (!dupBkey.Contains(item.ItemId)) {
						c.Add (new StickerCategoryItemParameters (item.Id, item.ItemId, item.ThumbnailHash));
					}
				}
 
				// add in store button   
				StickerOptions = StickerStoreParams;
				// Set on the background thread, before the new items reach the list. If two loads
				// overlap, whichever finishes last writes the Items.
				_Loaded = true;
				return c;
			});
			oldCategories.Items = newCategories;
		}

		public enum StickerType
		{
			Placeable,
			Chattable
		}

		/// <summary>
		/// Gets a list of sticker styles by type
		/// </summary>
		/// <returns>The sticker items by type.</returns>
		/// <param name="type">Type.</param>
		public List<StickerItem> GetStickerItemsByType(StickerType type)
		{
			// Both branches keep only pinned items of the matching kind, ordered by SortOrder. Any
			// other enum value returns null.
			if (type.Equals (StickerType.Chattable)) {
				return Shared.Storage.Locked (sc => sc.DatabaseConnection.Table<StickerItem> ()
					.Where (x => x.Chattable == true && x.Pinned == true).OrderBy (x => x.SortOrder).ToList ());
			} 
			if(type.Equals (StickerType.Placeable)) {
				return Shared.Storage.Locked (sc => sc.DatabaseConnection.Table<StickerItem> ()
					.Where (x => x.Placeable == true && x.Pinned == true).OrderBy (x => x.SortOrder).ToList ());
			}
			return null;
		}


		#endregion
		#region Stickers 
		/// <summary>
		/// Each read builds a new LDSticker; the Id "AddCustomSticker" is what distinguishes this
		/// button from real stickers.
		/// </summary>
		public LDSticker CustomStickerMaker
		{
			get { 
				var result = new LDSticker ();
				result.Name = "Custom Sticker Adder";
				result.Id = "AddCustomSticker";
				result.Width = 88;
				result.Height = 96;
				result.ThumbnailBlobLinkString = PlatformUtils.GetAssetUrl ("Shared/CustomSticker/btnMakecustomsticker.png");
				result.FullsizeBlobLinkString = PlatformUtils.GetAssetUrl ("Shared/CustomSticker/btnMakecustomsticker.png");
				return result;
			}
		}

		/// <summary>
		/// Built fresh on each read and appended by the key-based StickersForCategory for custom
		/// packs.
		/// </summary>
		public LDSticker CustomPackOptions
		{
			get { 
				var result = new LDSticker ();
				result.Name = "Custom Pack Options";
				result.Id = "EditShareCustomPack";
				result.Width = 88;
				result.Height = 96;
				result.ThumbnailBlobLinkString = PlatformUtils.GetAssetUrl ("Shared/CustomSticker/btnEditCustomstickerpack.png");
				result.FullsizeBlobLinkString = PlatformUtils.GetAssetUrl ("Shared/CustomSticker/btnEditCustomstickerpack.png");
				return result;
			}
		}

		public LDSticker[] StickersForCategory(long categoryId)
		{
			// An id with no stored StickerItem yields an empty array rather than null.
			var aid_keypack = App.Shared.Storage.Locked (sc => sc.GetObjectById<StickerItem> (categoryId));

			if (aid_keypack == null) {
				return new LDSticker[0];
			}
			var sp = aid_keypack.StickerPackInfo;
			return sp.UserMutableContainer.StickerPackInfoUserMutable.Stickers.ToArray();
		}

		public LDSticker[]  StickersForCategory(byte[] categoryKey, bool hideAddToCustomPack = false)
		{
			var aid_keypack = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<StickerItem> (categoryKey));

			if (aid_keypack == null) {
				return new LDSticker[0];
			}
			var sp = aid_keypack.StickerPackInfo;
			var packList = sp.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
			// The options entry is added only for custom packs that are neither the recent nor the
			// custom collection, and only when the caller does not suppress it. It is added to the
			// Stickers list of the fetched item before that list is copied to an array.
			if (!hideAddToCustomPack && aid_keypack.Custom && !CommonUtils.ByteArraysEqual(StickerUtils.ItemKeyRecentStickers, categoryKey) && !CommonUtils.ByteArraysEqual(StickerUtils.ItemKeyCustomStickers, categoryKey))
			{
				packList.Add(CustomPackOptions);
			}
			return packList.ToArray();
		}

		#endregion

		/// <summary>
		/// Any exception, including cancellation of the dialog, returns false.
		/// ConfigureAwait(false) means the result may resume off the calling context.
		/// </summary>
		public async Task<bool> PromptDeleteSticker(IContextProvider ctx)
		{
			try {
				var result = await PlatformTasks.ConfirmationDialog (
					ctx, 
					Vernacular.Catalog.GetString ("Delete Sticker", null), 
					Vernacular.Catalog.GetString ("Are you sure you want to delete this sticker?", "https://translations.example/2014_June_V1/StickerPickerHtmlProvider_537.jpg"),
					"Cancel", "OK").ConfigureAwait (false);
				return result;
			} catch (Exception ) {
				return false;
			}
		}

		public async Task<bool> PromptDeleteStickerPack(IContextProvider ctx)
		{
			try {
				var result = await PlatformTasks.ConfirmationDialog (
					ctx, 
					Vernacular.Catalog.GetString ("Delete Sticker Pack", null), 
					Vernacular.Catalog.GetString ("Do you want to delete this sticker pack?", "https://translations.example/2014_June_V1/StickerPickerHtmlProvider_537.jpg"),
					"Cancel", "OK").ConfigureAwait (false);
				return result;
			} catch (Exception ) {
				return false;
			}
		}

		/// <summary>
		/// The send is not awaited; IgnoreExceptions handles the task, so failures do not reach the
		/// caller.
		/// </summary>
		private void SharePack(StickerItem item, long feedId)
		{
			var sendable = Sendable<ICustomPackObj>.Create (item);
			ExceptionSupport.IgnoreExceptions (sendable.SendToFeedAsync (feedId), true);
		}

		private async Task<bool> DeleteStickerPack(IContextProvider context, StickerItem item)
		{
			// The pack is removed only after the user confirms, and true is returned only in that
			// case.
			if (await PromptDeleteStickerPack(context)) {
				StickerUtils.RemoveCustomStickerPack (item.ItemId, true);
				return true;
			}
			return false;
		}

		public interface IStickerCategoryOptionsProvider : IContextProvider
		{
			void EditPack(byte[] packKey);
		}

		/// <summary>
		/// The options offered depend on ownership: Edit appears only when the pack's
		/// OriginalPublisher equals the current account. The chosen index maps back to a label, and
		/// the labels are matched by value. Share and edit run only for custom packs; otherwise an
		/// alert is shown. Cancellation is swallowed, and any other exception is rethrown wrapped
		/// with its message.
		/// </summary>
		public async void ShowStickerCategoryOptions(IStickerCategoryOptionsProvider ctx, StickerItem item, long feedId)
		{
			try {
				// options list
				string shareServer = Vernacular.Catalog.GetString ("Share to Chat", "Share to the current chat");
				string edit = Vernacular.Catalog.GetString ("Edit", "Edit this sticker pack");
				string delete = Vernacular.Catalog.GetString ("Delete Sticker Pack", null);
				string[] optionsList = null;
				string publisher = item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.OriginalPublisher;
				if (publisher != null && AppSupport.Shared.MyAccount == publisher) {
					optionsList = new string[] {
						shareServer,
						edit,
						delete
					};
				} else {
					optionsList = new string[] {
						shareServer,
						delete
					};
				}
				var selectedOption = await PlatformTasks.OptionsSelection (ctx, 
					     Vernacular.Catalog.GetString ("Perform action", "Title for a list of options."),
					optionsList).ConfigureAwait (false);
				// An index outside optionsList throws here and reaches the general catch below.
				string result = optionsList [selectedOption];
				// checking conditions
				if (result == shareServer) {
					if (item.Custom) {
						SharePack (item, feedId);
					} else {
						await PlatformTasks.AlertDialog (
							ctx, 
							Vernacular.Catalog.GetString ("Oops!", null), 
							Vernacular.Catalog.GetString ("Could not share the sticker pack.", null),
							null).ConfigureAwait (false);
					}
				} else if (result == edit) {
					if (item.Custom) {
						ctx.EditPack (item.ItemId);
					} else {
						await PlatformTasks.AlertDialog (
							ctx, 
							Vernacular.Catalog.GetString ("Oops!", null), 
							Vernacular.Catalog.GetString ("Could not edit sticker pack.", null),
							null).ConfigureAwait (false);
					}
				} else if (result == delete) {
					await DeleteStickerPack (ctx, item).ConfigureAwait (false);
				}
			} catch (OperationCanceledException) {
			}
			catch (Exception e) {
				throw new Exception("[StickerTrayViewModel] ShowStickerCategoryOptions: Programmer should fix logic errors that show up here.  Crashes caused by this function should be blockers: " + e.Message);
			}
		}
	}


	/// <summary>
	/// Describes one category tile. Its thumbnail comes either from a direct URL or from a blob
	/// hash, depending on which constructor was used.
	/// </summary>
	public class StickerCategoryItemParameters
	{
		public readonly byte[] ThumbnailHash;
		public readonly string ThumbnailDirectUrl;

		public StickerCategoryItemParameters(long categoryId, byte[] categoryKey, byte[] thumbnailHash)
		{
			CategoryId = categoryId;
			CategoryKey = categoryKey;
			ThumbnailHash = thumbnailHash;
			ThumbnailDirectUrl = null;
		}

		public StickerCategoryItemParameters(long categoryId, byte[] categoryKey, string thumbnailUrl)
		{
			CategoryId = categoryId;
			CategoryKey = categoryKey;
			ThumbnailHash = null;
			ThumbnailDirectUrl = thumbnailUrl;
		}

		public long CategoryId
		{
			get; private set;
		}

		public byte[] CategoryKey
		{
			get; private set;
		}

		public int Index
		{
			get; set;
		}

		public bool Selectable
		{
			// Only the store entry, id -4, is unselectable; the recent and custom entries can be
			// selected.
			get { return (CategoryId != -4L); }
		}

		public string ThumbnailUrl
		{
			get{
				// A direct URL takes precedence. Otherwise the URL is derived from ThumbnailHash,
				// which is null only when the URL constructor was used.
				return ThumbnailDirectUrl ?? PlatformUtils.UrlForBlob (ThumbnailHash).AbsoluteUri;
			}
		}
	}
}
