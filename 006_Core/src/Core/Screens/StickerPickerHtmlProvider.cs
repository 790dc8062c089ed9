/*
 * Builds the HTML for a sticker picker and answers its callbacks. PreLoad loads the image
 * collection of the chosen type, and once layout is done it renders the category bar. Selecting a
 * category renders that category's stickers, the custom stickers or the recent stickers as
 * fixed-size pages. Taps are passed to the native binding. The layout numbers worked out in the
 * constructor feed both the page size and the string properties. The category ids all depend on
 * how many categories are currently loaded. WillShow and WillHide add and remove the collection's
 * Update handler as a pair.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Core.Html;
using Core.Protocol;

namespace Core.Screens
{
    public class StickerPickerHtmlProvider: SimpleHtmlProvider<StickerPickerHtmlProvider.INativeBinding>
    {
        public interface INativeBinding: IContextProvider
        {
            void StickerTapped(YJLibraryImage image);
            void LaunchStickerStore();
            void MakeSticker();
        }
        /// <summary>
        /// Field initializers run before this body, so the base sizes are 50, 45 and 60. With a
        /// 360-wide screen: 360/60-1 = 5, which is whole, so one is dropped and there are 4
        /// columns. The side margin is (360-240)/(2*4) = 15. With a picker height of 200, the bar
        /// becomes 42 and the grid height is 158. That gives floor(158/69) = 2 rows and a vertical
        /// gap of (158-120)/3 ≈ 12.67.
        /// </summary>
        public StickerPickerHtmlProvider (StickerPickerHtmlProvider.INativeBinding binding, int pickerHeight, LibraryImagesCollection.CollectionType type) : base ("StickerPicker")
        {
            Binding = new PlatformBinding<INativeBinding> (binding);
            this._CollectionType = type;
            this._PickerHeight = pickerHeight;

            this._StickerEdge = _StickerEdge;
            this._BottomBarHeight = (int)(_BottomBarHeight * 0.85);
            this._CategoryWidth = (int)(_CategoryWidth * 1.1); 
            this._StickerLeftRightMargin = _StickerLeftRightMargin;
            this._StickerTopBottomMargin = (int)_StickerTopBottomMargin;
            // When the quotient minus one is a whole number, one more column is dropped below it.
            float stickersPerScreenWidth = PlatformUtils.ScreenRect.Size.Width / _StickerEdge - 1;
            if (stickersPerScreenWidth % 1 == 0)
                stickersPerScreenWidth--;
            this._MaxStickersInScreenWidth = (int)Math.Floor(stickersPerScreenWidth);
            this._StickerLeftRightMargin = (int)((PlatformUtils.ScreenRect.Size.Width - (this._StickerEdge * this._MaxStickersInScreenWidth)) / (2 * _MaxStickersInScreenWidth));
            float screenHeight = this._PickerHeight - this._BottomBarHeight;
            this._NumberOfRows = (int)Math.Floor(screenHeight / (float)(this._StickerEdge * 1.15)); 
            this._StickerTopBottomMargin = (screenHeight - this._NumberOfRows * this._StickerEdge) / (this._NumberOfRows + 1);
        }

        /// <summary>
        /// Columns times rows, for example 4*2 = 8. A zero product falls back to 8, so the paging
        /// loops never take a modulo by zero.
        /// </summary>
        private int _StickersPerPage
        {
            get {
                var retval = _MaxStickersInScreenWidth * this._NumberOfRows;
                if (retval == 0) {
                    Console.WriteLine ("WARNING: wanted 0 stickers per page!");
                    return 8;
                }
                return retval;
            }
        }
        public override PlatformBinding<INativeBinding> Binding { get; set; }
        LibraryImagesCollection _LibraryImageCollection;
        private readonly LibraryImagesCollection.CollectionType _CollectionType;
        List<string> _Categories;
        private int _StickerUpdatesSeen;
        private int _CurrentCategoryId = CategoryIdNone;
        private int _BottomBarHeight = 50;
        private int _CategoryWidth = 45;
        private int _StickerEdge = 60;
        private int _PickerHeight;
        private int _NumberOfColumns;
        private float _StickerTopBottomMargin;
        private int _NumberOfRows = 2;
        private int _MaxStickersInScreenWidth;
        private int _StickerLeftRightMargin = 2;
        private YJLibraryImageList _CustomImages;
        private YJLibraryImageList _RecentImages;
        /// <summary>
        /// Category ids are laid out as: regular categories 0..Count-1, custom = Count, store =
        /// Count+1, recent = Count+2. Before any categories load, these are 0, 1 and 2. A change in
        /// the category count therefore moves these ids.
        /// </summary>
        private int CategoryIdRecent => (_Categories != null) ? (_Categories.Count + 2) : 2;
        public int CategoryIdCustom => (_Categories != null) ? (_Categories.Count + 0) : 0;
        private int CategoryIdStore => (_Categories != null) ? (_Categories.Count + 1) : 1;
        private const int CategoryIdNone = -1;

        /// <summary>
        /// The work waits for LayoutTask. Once it finishes, categories are rendered straight from
        /// the cache if it holds images; otherwise a refresh with downloads runs first.
        /// </summary>
        public override void PreLoad ()
		{
			base.PreLoad ();
			_LibraryImageCollection = LibraryImagesCollection.GetCollectionOfType(_CollectionType);
            this.LayoutTask.ContinueWith (t => {
				// Register the number of updates so far, so that we can avoid
				// re-rereading our info later.
				_StickerUpdatesSeen = _LibraryImageCollection.UpdateCount;
				// If the collection is empty, we must wait for it to be fetched at least
				// once before we can show its contents.
				if (_LibraryImageCollection.HasCachedImages) {
					LoadCategories();
				} else {
					_LibraryImageCollection.RefreshCollectionAsync(downloadNew: true).ContinueWith (
                        task => {
                            LoadCategories();
					}).DieOnException();
				}
            }).IgnoreExceptions(true);
        }


        /// <summary>
        /// PreLoad must have run first, because this subscribes on the collection it set. A changed
        /// update count means a full reload. Otherwise the current category is reselected so that
        /// its content is rendered again.
        /// </summary>
        public override void WillShow ()
		{
			_LibraryImageCollection.Update += OnLibraryImagesUpdated;
			// Ifthe collection has been updated since we were last active, reload our
			// categories and the current set of stickers.
			if (_StickerUpdatesSeen != _LibraryImageCollection.UpdateCount) {
				_StickerUpdatesSeen = _LibraryImageCollection.UpdateCount;
				OnLibraryImagesUpdated ();
			} else {
				CategorySelected(_CurrentCategoryId);
			}
        }
        /// <summary>
        /// Removes the handler that WillShow added, so updates are not handled while hidden.
        /// </summary>
        public override void WillHide ()
		{
			_LibraryImageCollection.Update -= OnLibraryImagesUpdated;
        }
		private void OnLibraryImagesUpdated (object sender = null, EventArgs e = null)
		{
			LoadCategories ();
			CategorySelected(_CurrentCategoryId);
		}

        /// <summary>
        /// Sends the UI the category bar, in this order: Recent, Custom, one button per category
        /// that has at least one image, then Store. The width is the larger of button count times
        /// category width and the screen width. For example, 5 categories give 8*49 = 392, which
        /// beats 360. A category with no image gets no button but keeps its index i.
        /// </summary>
        public void LoadCategories (bool refreshLibrary = false)
		{
            if (refreshLibrary)
            {
            }
            // Unless we are asking for a specified category, choose the one we are going to show.
            var categoriesContent = new StickerCategoriesContent();
            // These are worked out with the old category count. Recent and custom ids shift when
            // the count changes, so a selection of either is carried over to the new ids.
            bool wasRecent = _Categories != null && _CurrentCategoryId == CategoryIdRecent;
            bool wasCustom = _Categories != null && _CurrentCategoryId == CategoryIdCustom;
            if (_CollectionType == LibraryImagesCollection.CollectionType.Chattable){
                _Categories = _LibraryImageCollection.Tags.Chattables.ToList();
            } else {
                // For non-chattable collections, the full tag list is used when Placeables is
                // null.
                _Categories = (_LibraryImageCollection.Tags.Placeables == null) ? _LibraryImageCollection.Tags.Tags.ToList() : _LibraryImageCollection.Tags.Placeables.ToList();
            }
          
            categoriesContent.Count = _Categories.Count;
            if (wasRecent)
                _CurrentCategoryId = CategoryIdRecent;
            else if (wasCustom)
                _CurrentCategoryId = CategoryIdCustom;
            int numberOfButtons = _Categories.Count + 3; // Store, Recent and Customs, no matter what
            categoriesContent.Width = (int) Math.Round((Math.Max(numberOfButtons * _CategoryWidth,PlatformUtils.ScreenRect.Size.Width)));

            var builder = new StringBuilder ();

            // Add Recent special button 
            var recentStickerParameters = new StickerCategoryItemParameters("kRecentSticker", CategoryIdRecent, PlatformUtils.GetAssetUrl("Shared/StickerStore/recent_sticker.png"));
            _StickerCategoryItemTemplate.Value.ApplyAndWriteTo(builder, recentStickerParameters);

            // Add Custom special button 
            var customStickerParameters = new StickerCategoryItemParameters("kCustomSticker", _Categories.Count, PlatformUtils.GetAssetUrl("Shared/StickerStore/customStickerIcon.png"));
            _StickerCategoryItemTemplate.Value.ApplyAndWriteTo(builder, customStickerParameters);

            for (var i=0;i<_Categories.Count;i++) {
				var category = _Categories[i];
				var thumbnail = _LibraryImageCollection.ImagesForTag (category).FirstOrDefault ();
				if (thumbnail != null) {
                    var stickerCategoryItemParameters = new StickerCategoryItemParameters(category, i, thumbnail.Thumbnail.Hash);
                    _StickerCategoryItemTemplate.Value.ApplyAndWriteTo (builder, stickerCategoryItemParameters);
				}
            } 

            // Add Store special button
            var storeStickerItemParameters = new StickerCategoryItemParameters("kStickerStore", CategoryIdStore, PlatformUtils.GetAssetUrl("Shared/StickerStore/storeIcon.png"));
            _StickerCategoryItemTemplate.Value.ApplyAndWriteTo (builder, storeStickerItemParameters);
            categoriesContent.Content = builder.ToString ();


            bool storeHasStickers = _LibraryImageCollection.GetRecentStickerList().Images.Count > 0;


            // With nothing selected, the default is Recent if the recent list is non-empty, then
            // Custom if custom stickers exist, else category 0. This default is sent to the UI
            // only; _CurrentCategoryId is not updated.
            categoriesContent.CurrentCategoryId = _CurrentCategoryId != CategoryIdNone
                                                                    ? _CurrentCategoryId
                                                                    : (storeHasStickers? CategoryIdRecent : (HasCustomStickers ? CategoryIdCustom : 0));
            ToUi.Invoke (this, "ReplaceCategories", categoriesContent);
        }

        private bool HasCustomStickers
        {
            get { return _LibraryImageCollection != null && _LibraryImageCollection.GetCustomStickerList().Images.Count > 0; }
        }

        /// <summary>
        /// Each image is stamped with the category tag as its Name before rendering. Pages hold
        /// _StickersPerPage items each: a div opens at every multiple and closes after every full
        /// page or the last item. For example, 10 stickers at 8 per page make pages of 8 and 2, and
        /// the width is 2 screen widths.
        /// </summary>
        public void LoadContent (int chattableIndex)
		{
			// Get the subset of stickers for this chattable.
			var filteredImages = _LibraryImageCollection.ImagesForTag (_Categories [chattableIndex]).ToArray ();
			// Build up a content string containing all of these stickers.

			var builder = new StringBuilder ();
			for (int i = 0; i < filteredImages.Length; i++) {
				if (i % _StickersPerPage == 0) {
					builder.Append ("<div class='sticker-page'>");
				}
				var image = filteredImages [i];
                image.Name = _Categories[chattableIndex];
                var stickerItemParameters = new StickerItemParameters(image);
                _StickerItemTemplate.Value.ApplyAndWriteTo(builder, stickerItemParameters);
                if ((i + 1) % _StickersPerPage == 0 || i + 1 == filteredImages.Length) {
					builder.Append ("</div>");
				}
			}
			var pageCount = (float) Math.Ceiling((float)filteredImages.Length / (float)this._StickersPerPage);
			float stickerWidth = pageCount * PlatformUtils.ScreenRect.Size.Width;
            ToUi.Invoke (this, "SetCurrentContent", new StickerScreenContent() { 
				Count = filteredImages.Length,
				Width = (int) Math.Round(stickerWidth),
				StickersPerPage = _StickersPerPage,
                Content = builder.ToString ()
			});
		}

        /// <summary>
        /// Copies the custom list and appends the "AddCustomSticker" entry at the end. It then
        /// renders a reversed copy, so the adder comes first. _CustomImages keeps the unreversed
        /// list, adder included, for later lookups by uuid.
        /// </summary>
        public void LoadCustomContent()
        {
            if (_LibraryImageCollection == null)
                return;
            _CustomImages = new YJLibraryImageList() {
                Images = new List <YJLibraryImage>(this._LibraryImageCollection.GetCustomStickerList().Images)
            };

            //Add Add Custom Sticker option

            var thumbPath = PlatformUtils.GetAssetUrl("Shared/CustomSticker/unpress_makesticker.png");
            // The hash is just the asset URL's UTF-8 bytes. StickerItemParameters gives this uuid
            // the asset URL directly instead of a blob URL.
            var hash = (System.Text.Encoding.UTF8.GetBytes(thumbPath));
            var img = new YJLibraryImage() {
                Name = "Custom Sticker Adder",
                Uuid = "AddCustomSticker",
                Thumbnail = new YJHostedBlob() {
                    Brl = thumbPath,
                    Hash = hash
                },
                FullSize = new YJHostedBlob() {
                    Brl = thumbPath,
                    Hash = hash
                },
                FullSizeWidth = 96,
                FullSizeHeight = 88
            };
            Logger.WriteLine("Count of the image : " + _CustomImages.Images.Count);
            _CustomImages.Images.Insert(_CustomImages.Images.Count, img);

            List<YJLibraryImage> images = _CustomImages.Images;
            List<YJLibraryImage> imagesPropperCopy = new List<YJLibraryImage>(images);
            imagesPropperCopy.Reverse();

            var builder = new StringBuilder ();
            for (int i = 0; i < imagesPropperCopy.Count; i++) {
                if (i % _StickersPerPage == 0) {
                    builder.Append ("<div class='sticker-page'>");
                }
                var image = imagesPropperCopy [i];
                var stickerItemParameters = new StickerItemParameters(image);
                _CustomStickerItemTemplate.Value.ApplyAndWriteTo(builder, stickerItemParameters);
                if ((i + 1) % _StickersPerPage == 0 || i + 1 == imagesPropperCopy.Count) {
                    builder.Append ("</div>");
                }
            }
            var pageCount = (float)Math.Ceiling((float)imagesPropperCopy.Count / (float)this._StickersPerPage);
            float stickerWidth = pageCount * PlatformUtils.ScreenRect.Size.Width;
            ToUi.Invoke (this, "SetCurrentContent", new StickerScreenContent() { 
                Count = imagesPropperCopy.Count,
                Width = (int) Math.Round(stickerWidth),
                StickersPerPage = _StickersPerPage,
                Content = builder.ToString ()
            });
        }

        /// <summary>
        /// The list is kept in _RecentImages so that RecentStickerSelected can look up taps in what
        /// was rendered. Null entries are logged and skipped, but they still count toward Count and
        /// the page count.
        /// </summary>
        public void LoadRecentContent ()
        {    
            _RecentImages = _LibraryImageCollection.GetRecentStickerList();
            var recentStickers = this._RecentImages.Images;

            var builder = new StringBuilder ();
			for (int i = 0; i < recentStickers.Count; i++) {
                var recentImage = recentStickers[i];
                if (recentImage == null) {
                    Logger.WriteLine("Null recent sticker!");
                    continue;
                }
                
                if (i % _StickersPerPage == 0) {
					builder.Append ("<div class='sticker-page'>");
				}
                var stickerItemParameters = new StickerItemParameters(recentImage);
                _RecentStickerItemTemplate.Value.ApplyAndWriteTo(builder, stickerItemParameters);
                if ((i + 1) % _StickersPerPage == 0 || i + 1 == recentStickers.Count) {
					builder.Append ("</div>");
				}
			}
			var pageCount = (float) Math.Ceiling((float)recentStickers.Count / (float)this._StickersPerPage);
			float stickerWidth = pageCount * PlatformUtils.ScreenRect.Size.Width;
			ToUi.Invoke (this, "SetCurrentContent", new StickerScreenContent () {
				Count = recentStickers.Count,
				Width = (int) Math.Round(stickerWidth),
				StickersPerPage = _StickersPerPage,
                Content = builder.ToString ()
			});
		}

        /// <summary>
        /// The id is read when the continuation runs, after layout, so it reflects whatever
        /// categories are loaded by then.
        /// </summary>
        public void CustomCategorySelectedToUi()
        {
            this.LayoutTask.ContinueWith(t => {
                ToUi.Invoke(this, "CategorySelected", CategoryIdCustom);
            }).IgnoreExceptions(true);
        }

        public void RecentCategorySelectedToUi()
        {
            this.LayoutTask.ContinueWith(t => {
                ToUi.Invoke(this, "CategorySelected", CategoryIdRecent);
            }).IgnoreExceptions(true);
        }

        /// <summary>
        /// Records the selection before dispatching. Selecting the store launches it and then
        /// clears the selection, so reselecting later does nothing. Any other id not matching
        /// custom or recent is treated as an index into _Categories.
        /// </summary>
        [DdxBridged]
		public void CategorySelected(int categoryId)
		{
			_CurrentCategoryId = categoryId;
			if (categoryId == CategoryIdNone) {
				return;
			}
			if (categoryId == CategoryIdStore) {
				// Launch into the sticker store
				Binding.Dispatch (x => x.LaunchStickerStore ());
				// Reset the current category
				_CurrentCategoryId = CategoryIdNone;
            } else if (categoryId == (this.CategoryIdCustom)) {
                LoadCustomContent();
            } else if (categoryId == CategoryIdRecent) {
                LoadRecentContent();
            } else {
                LoadContent(categoryId);
            }
        }


		/// <summary>
		/// Looks up the tapped sticker in the full image list. The recent list is refreshed on
		/// screen only while the recent category is showing.
		/// </summary>
		[DdxBridged]
		public void StickerSelected (string uuid)
		{
			var image = StickerFromUuid (uuid);
            this._LibraryImageCollection.AddRecentSticker(image, 16);
            if (_CurrentCategoryId == CategoryIdRecent)
				LoadRecentContent ();
			GA.TrackEvent (GA.Category.Send, GA.Action.Sticker);
			Binding.Dispatch (x => x.StickerTapped (image));
		}

		private YJLibraryImage StickerFromUuid (string uuid)
		{
            var imageList = _LibraryImageCollection.ImageList;
            // First throws if no image has this uuid. Null is returned only when the collection
            // has no image list.
            return imageList != null ? imageList.Images.First(x => x.Uuid == uuid) : null;
        }

        [DdxBridged]
        public void RecentStickerSelected(string uid)
        {
            YJLibraryImage recentImage = null;
            if (this._RecentImages != null)
            {
                recentImage = this._RecentImages.Images.First((x) => {
                    if (x == null)
                        return false;
                    return x.Uuid == uid;
                });
            }
            
            this._LibraryImageCollection.AddRecentSticker(recentImage, 16);
            LoadRecentContent();
            GA.TrackEvent(GA.Category.Send, GA.Action.Sticker);
            Binding.Dispatch(x => x.StickerTapped(recentImage));
        }

        [DdxBridged]
        public void CustomStickerSelected(string uid)
        {
            if (uid.Equals("AddCustomSticker"))
            {
            

                GA.TrackEvent(GA.Category.MakeSticker, GA.Action.MakeStickerFromStickerTray);
                Binding.Dispatch(x => x.MakeSticker());


            }
            else {
                YJLibraryImage customImage = null;
                if (this._CustomImages != null)
                {
                    customImage = this._CustomImages.Images.First((x) => {
                        if (x == null)
                            return false;
                        return x.Uuid == uid;
                    });
                }
               

                this._LibraryImageCollection.AddRecentSticker(customImage, 16);


                GA.TrackEvent(GA.Category.Send, GA.Action.Sticker);
                Binding.Dispatch(x => x.StickerTapped(customImage));
            }



           

        }

        [DdxBridged]
        public void CustomStickerLongPressed(string uid)
        {
            if (uid.Equals("AddCustomSticker"))
                return;
            YJLibraryImage customImage = null;
            if (this._CustomImages != null)
                customImage = this._CustomImages.Images.FirstOrDefault (x => x.Uuid == uid);
            if (customImage != null) { 
                var confirm = this.Binding.ConfirmationDialog(Vernacular.Catalog.GetString("Delete Sticker"),
                    Vernacular.Catalog.GetString(@"Do you want to delete this sticker?",
                                                 "https://translations.example/StickerPickerHtmlProvider_537.jpg"),
                    "CancelTitle",
                    "OKTitle");
                confirm.ContinueWith(t => {
                    if (t.Result) {
                        this._LibraryImageCollection.DeleteCustomSticker(customImage);
                        LoadCustomContent();
                    }
                });
            }
            


        }

        #region Get properties

        /// <summary>
        /// Layout values are exposed as strings. For example, the scroller height is 200-42 = 158.
        /// </summary>
        public String ScrollerHeight { get { return (_PickerHeight - _BottomBarHeight).ToString (); } }

        public String ScrollerWidth { get { return PlatformUtils.ScreenRect.Size.Width.ToString (); } }

        public String BottomBarHeight { get { return (_BottomBarHeight).ToString (); } }

        public String CategoryWidth { get { return (_CategoryWidth).ToString (); } }

		/// <summary>
		/// Fractional values are formatted with a fixed culture instead of the current one.
		/// Examples: 0.75*49 = 36.75 for width, 0.75*42 = 31.5 for height and 0.12*42 = 5.04 for
		/// the margin.
		/// </summary>
		public String CategoryImageWidth { get { return String.Format (AppSupport.EnglishCulture, "{0}", 0.75f * _CategoryWidth); } }

		public String CategoryImageHeight { get { return String.Format (AppSupport.EnglishCulture, "{0}", 0.75f * _BottomBarHeight); } }

		public String CategoryImageMargin { get { return String.Format (AppSupport.EnglishCulture, "{0}", 0.12f * _BottomBarHeight); } }

		public String StickerEdge { get { return (_StickerEdge).ToString (); } }

		public String StickerLeftRightMargin { get { return (_StickerLeftRightMargin).ToString (); } }

		/// <summary>
		/// Rounded up from half the vertical gap: ceil(12.67/2) = 7. The double form below gives
		/// ceil(25.33) = 26.
		/// </summary>
		public String StickerTopBottomMargin { get { return Math.Ceiling (_StickerTopBottomMargin / 2).ToString (); } }

		public String DoubleStickerTopBottomMargin { get { return Math.Ceiling (2 * _StickerTopBottomMargin).ToString (); } }
		#endregion

		/// <summary>
		/// Built either from a blob hash or from a ready URL. ThumbnailUrl works out the blob URL
		/// only on first read and caches it in _URL.
		/// </summary>
		class StickerCategoryItemParameters {
			public StickerCategoryItemParameters(string tag, int index, byte[] thumbnailHash) {
				_Tag = tag;
				_Index = index;
				_Hash = thumbnailHash;
			}

			public StickerCategoryItemParameters(string tag, int index, string thumbnailUrl)
			{
				this._Tag = tag;
				this._Index = index;
				this._URL = thumbnailUrl;
            }
			private string _Tag;
			private int _Index;
			private byte[] _Hash;
			private string _URL;

            public string CategoryId { get { return _Index.ToString(); } }
            public string ThumbnailUrl => _URL ?? (_URL = PlatformUtils.UrlForBlob(_Hash, null, true).AbsoluteUri);


        }

		class StickerItemParameters {
			public StickerItemParameters(YJLibraryImage image) {
				_Image = image;
			}
            
			private YJLibraryImage _Image;
            public string ThumbnailUrl { 
				get { 
                    // The adder entry uses the asset URL, because its Thumbnail hash is not a real
                    // blob hash.
                    if (_Image.Uuid.Equals("AddCustomSticker"))
                        return PlatformUtils.GetAssetUrl("Shared/CustomSticker/unpress_makesticker.png");
					return PlatformUtils.UrlForBlob(_Image.Thumbnail.Hash, null, true).AbsoluteUri; 
				} 
			}
			public string StickerId { get { return _Image.Uuid; } }
		}

        #region templates
        /// <summary>
        /// Each template is loaded from resources once, on first use, and then shared by all
        /// instances.
        /// </summary>
        private static readonly Lazy<TextTemplate> _StickerItemTemplate = new Lazy<TextTemplate> (() => TextTemplate.FromResource ("StickerPicker/StickerItem.html", false));
        private static readonly Lazy<TextTemplate> _StickerCategoryItemTemplate = new Lazy<TextTemplate> (() => TextTemplate.FromResource ("StickerPicker/StickerCategoryItem.html", false));
        private static readonly Lazy<TextTemplate> _CustomStickerItemTemplate = new Lazy<TextTemplate>(() => TextTemplate.FromResource("StickerPicker/CustomStickerItem.html", false));
        private static readonly Lazy<TextTemplate> _RecentStickerItemTemplate = new Lazy<TextTemplate>(() => TextTemplate.FromResource("StickerPicker/RecentStickerItem.html", false));

        #endregion
    }

    /// <summary>
    /// Payload for the UI's "SetCurrentContent" call. Width is the page count times the screen
    /// width.
    /// </summary>
    class StickerScreenContent
    {
        public int Count { get; set; }
        public int Width { get; set; }
        public int StickersPerPage { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// Payload for the UI's "ReplaceCategories" call. CurrentCategoryId tells the UI which button
    /// to select.
    /// </summary>
    class StickerCategoriesContent
    {
        public int Count { get; set; }
        public int Width{ get; set; }
        public string Content { get; set; }
        public int CurrentCategoryId { get; set; }
    }
}
