/*
 * Presents a stored AppItem to the UI. Getters read fields through the item's parsed AppInfo
 * containers. Setters instead deserialize the item's Json into LDAppInfo, change one field and
 * write the re-serialized text back to Json. Name and description pick a translation from JSON
 * dictionaries keyed by a locale code that GetISOLocaleString derives, falling back to the default
 * text. Icons and screenshots resolve to local blob files or packaged assets; members are virtual
 * for subclasses, and ElvoraAppItemFactory subclasses supply the lists of wrapped items.
 */
using System.Collections.Generic;
using Core.Model;
using Gartevia;
using System;

namespace Core
{
	public class ElvoraAppItem
	{
	    private AppItem _Item;

        public ElvoraAppItem(AppItem item)
	    {
	        _Item = item;
        }

        public AppItem AppItem { get { return _Item; } }

        public LDItemId ItemId
	    {
            get
            {
                // When the item has no immutable container, the stored ItemId string is parsed as
                // JSON to get the id.
                if (_Item.AppInfo.ImmutableContainer == null)
                {
                    return JsonUtils.DeserializeObject<LDItemId>(_Item.ItemId);
                }
                return _Item.AppInfo.ImmutableContainer.AppInfoImmutable.ItemId;
            }
        }

        public virtual string AndroidPackageName
        {
            get
            {
                return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.AndroidPackageName;
            }
            set
            {
                // Setters edit a copy parsed from Json, not AppInfo, and store only the
                // re-serialized text. IconBlobLinkString and Name follow the same pattern.
                var tmpInfo = JsonUtils.DeserializeObject<LDAppInfo>(_Item.Json);
                tmpInfo.UserMutableContainer.AppInfoUserMutable.AndroidPackageName = value;
                _Item.Json = JsonUtils.SerializeObject(tmpInfo);
            }
        }

		public virtual string AndroidStoreUrl { get { return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.AndroidStoreUrl; } }

		public virtual string Description { get { return LocalizedDescription(); } }

		public virtual string DefaultDescription { get { return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.Description; } }

        public string LocalizedDescription()
        {
            return LocalizedDescription(PlatformUtils.OmletUILocale);
        } 

        public string LocalizedDescription(OmletLocale locale)
        {
            string deflang = DefaultDescription;
            string localizedString;

            // Unlike LocalizedName, this tests the default text rather than the translations, so a
            // null DescriptionTranslations still reaches the deserializer. Any exception there is
            // caught below and the default is returned.
            if (DefaultDescription == null)
            {
                return deflang;
            }

            Dictionary<string, string> tmpDict = null;
            try
            {
                // DescriptionTranslations is a JSON object mapping locale codes to text. Example:
                // with key es mapped to Hola and a locale whose two-letter name is es, the lookup
                // returns Hola; any other code returns the default description.
                tmpDict = JsonUtils.DeserializeObject<Dictionary<string, string>>(DescriptionTranslations);
            }
            catch
            {
                Logger.WriteLine("App {0} does not have a localized description for: {1}", DefaultDescription, locale.Language);
                return deflang;
            }

            if (tmpDict == null)
            {
                return deflang;
            }
            else if (tmpDict.TryGetValue(GetISOLocaleString(locale), out localizedString))
            {
                return localizedString;
            }

            return deflang;
        }

		public virtual string DescriptionTranslations { get { return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.DescriptionTranslations; } }

        public virtual byte[] ThumbnailHash { get { return _Item.ThumbnailHash; } }
		public virtual string IconBlobLinkString { 
            get { 
                return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.IconBlobLinkString; 
            }
            set
            {
                var tmpInfo = JsonUtils.DeserializeObject<LDAppInfo>(_Item.Json);
                tmpInfo.UserMutableContainer.AppInfoUserMutable.IconBlobLinkString = value;
                _Item.Json = JsonUtils.SerializeObject(tmpInfo);
            }
        }
        public virtual List<LDAppScreenshot> ScreenshotsList
	    {
	        get
	        {
                // A missing list yields a new empty list that is not stored on the item, so adding
                // to it changes nothing. AppStoreList behaves the same way.
                if (_Item.AppInfo.UserMutableContainer.AppInfoUserMutable.ScreenShotsList == null)
                    return new List<LDAppScreenshot>();
                return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.ScreenShotsList;
	        }
	    }

        public virtual List<LDAppStore> AppStoreList
        {
            get
            {
                if (_Item.AppInfo.UserMutableContainer.AppInfoUserMutable.AppStoresList == null)
                    return new List<LDAppStore>();
                return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.AppStoresList;
            }
        }

        public virtual string Name { 
            get 
            { 
                return LocalizedName();             
            }
            set
            {
                var tmpInfo = JsonUtils.DeserializeObject<LDAppInfo>(_Item.Json);
                tmpInfo.UserMutableContainer.AppInfoUserMutable.Name = value;
                _Item.Json = JsonUtils.SerializeObject(tmpInfo);
            }
        }

        public virtual string DefaultName { get { return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.Name; } }

        public string LocalizedName()
        {
            return LocalizedName(PlatformUtils.OmletUILocale);
        } 

        public string LocalizedName(OmletLocale locale)
        {
            string deflang = DefaultName;
            string localizedString;

            // Here the early exit tests the translations themselves. An item without translations
            // skips parsing and returns DefaultName, which may itself be null.
            if (NameTranslations == null)
            {
                return deflang;
            }

            Dictionary<string, string> tmpDict = null;
            try
            {
                tmpDict = JsonUtils.DeserializeObject<Dictionary<string, string>>(NameTranslations);
            }
            catch
            {
                Logger.WriteLine("App {0} does not have a Localized Name for: {1}", DefaultName, locale.Language);
                return deflang;
            }

            if (tmpDict == null)
            {
                return deflang;
            }
            else if (tmpDict.TryGetValue(GetISOLocaleString(locale), out localizedString))
            {
                return localizedString;
            }

            return deflang;
        }
        public bool IsLocalized()
        {
            return IsLocalizedFor(PlatformUtils.OmletUILocale);
        }

        public bool IsLocalizedFor(OmletLocale locale)
        {
            // A failed parse is logged but not fatal: tmpDict stays null and the method returns
            // false, just as it does when the code key is absent.
            Dictionary<string, string> tmpDict = null;
            try
            {
                tmpDict = JsonUtils.DeserializeObject<Dictionary<string, string>>(this.NameTranslations);
            }
            catch
            {
                Logger.WriteLine("App {0} is not localized for: {1}", DefaultName, locale.Language);
            }

            string ISOString = GetISOLocaleString(locale);
            if (tmpDict != null && tmpDict.ContainsKey(ISOString))
            {
                return true;
            }
            return false;
        }

        private static string GetISOLocaleString(OmletLocale locale)
        {
            // Languages whose two-letter name starts with zh are keyed by the locale's full
            // Language value, so their translations must be stored under that form. Every other
            // language uses its two-letter name, for example es. A null locale gives an empty key.
            string localizedString = string.Empty;
            if (locale == null)
                return localizedString;

            if (locale.TwoLetterISOLanguageName.StartsWith("zh"))
                localizedString = locale.Language;
            else
                localizedString = locale.TwoLetterISOLanguageName;
            return localizedString;
        }

        public virtual string NameTranslations { get { return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.NameTranslations; } }
        public virtual string WebUrl { get { return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.WebUrl; } }
        public virtual string WebDrawer { get { return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.WebDrawer; } }
        public virtual string WebGame { get { return _Item.AppInfo.UserMutableContainer.AppInfoUserMutable.WebGame; } }
        /// <summary>
        /// Always false in this class. A subclass returning true makes GetIconOrPlaceholder read
        /// the icon from a packaged asset.
        /// </summary>
        public virtual bool IsBundled { get { return false; } }
        public virtual bool IsPinned { get { return _Item.Pinned; } }
        public bool IsIntegrated { get { return _Item.IsIntegrated; } }

        public virtual string ShareLinkGrant
        {
            get { return _Item.ShareLinkGrant; }
        }

        /// <summary>
        /// Ignores the binding; any launch behavior has to come from an override.
        /// </summary>
        public virtual void OnClick(IElvoraAppItemLaunch binding)
        {
            return;
        }

        /// <summary>
        /// The app's icon: a bundled app's from the assets its link names (after the
        /// "file:///android_asset/" prefix), another's from its icon blob; an app with neither
        /// gets a blank placeholder.
        /// </summary>
        public async System.Threading.Tasks.Task<ImageReference> GetIconOrPlaceholder()
        {
            if (IsBundled)
            {
                // Substring(22) drops the asset URL prefix, which is exactly 22 characters long.
                // The asset's bytes are copied into memory before being turned into an image.
                using (var asset = PlatformUtils.GetAssetStream(IconBlobLinkString.Substring(22)))
                {
                    var bytes = new System.IO.MemoryStream();
                    asset.CopyTo(bytes);
                    return PlatformUtils.GetImageReference(bytes.ToArray());
                }
            }
            // The stored ThumbnailHash wins, and a hash is derived from the icon link only when it
            // is null. A null or empty link leaves hash null, so the 1 by 1 placeholder bitmap is
            // returned.
            var hash = ThumbnailHash ?? (string.IsNullOrEmpty(IconBlobLinkString) ? null : GarteviaBlobProcessor.HashForGarteviaUrl(IconBlobLinkString));
            if (hash != null)
            {
                var path = await GarteviaBlobProcessor.LocalPathForBlobAsync(hash, BlobFilter.None);
                return PlatformUtils.GetImageReference(System.IO.File.ReadAllBytes(path));
            }
            return PlatformUtils.GetDirectImageReference(Android.Graphics.Bitmap.CreateBitmap(1, 1, Android.Graphics.Bitmap.Config.Argb8888));
        }

        /// <summary>
        /// The local path of the full-size screenshot at position in ScreenshotsList, once its
        /// blob is downloaded; a bundled app's asset link gives the asset, kept as a blob.
        /// </summary>
        public System.Threading.Tasks.Task<string> DownloadScreenshot(int position)
        {
            // An index outside the list throws from the indexer. When the app has no screenshot
            // list, ScreenshotsList is empty and every position throws.
            var link = ScreenshotsList[position].FullsizeBlobLinkString;
            // The ordinal prefix test selects the asset branch, which finishes synchronously. The
            // asset is saved as a blob via SaveAndHashBlob, its stream is disposed, and an already
            // completed task carries the path.
            if (link.StartsWith("file:///android_asset/", StringComparison.Ordinal))
                using (var asset = PlatformUtils.GetAssetStream(link.Substring(22)))
                    return System.Threading.Tasks.Task.FromResult(GarteviaBlobProcessor.LocalPathForBlob(AppSupport.Shared.SaveAndHashBlob(asset)));
            var hash = GarteviaBlobProcessor.HashForGarteviaUrl(link);
            return GarteviaBlobProcessor.LocalPathForBlobAsync(hash, BlobFilter.None);
        }
    }

    /// <summary>
    /// Abstract source of wrapped items; each subclass decides how the pinned, full, drawer, editor
    /// and game lists are built.
    /// </summary>
    public abstract class ElvoraAppItemFactory
    {
        public abstract List<ElvoraAppItem> ListPinnedApps();
        public abstract List<ElvoraAppItem> ListAllAppItems();
        public abstract List<ElvoraAppItem> ListAllDrawerApps();
        public abstract List<ElvoraAppItem> ListAllEditorApps();
        public abstract List<ElvoraAppItem> ListAllGameApps();
    }
}
