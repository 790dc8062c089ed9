/*
 * Maps catalog items to SQLite rows. StoreItem holds the shared columns, including the item's
 * JSON, and StickerItem and AppItem add their own flags under separate tables. Both subclasses
 * decode their info object from Json on each access. StickerItem also derives its Chattable and
 * Placeable columns when its info is assigned.
 */
using System;
using SQLite;
using Newtonsoft.Json;
using Gartevia;

namespace Core.Model
{
    public abstract class StoreItem
    {
        [AutoIncrement, PrimaryKey]
        public long Id { get; set; }

        [Indexed]
        public long SortOrder { get; set; }

        [SecondaryKey]
        public byte[] ItemId { get; set; }

        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }

        public long LastModified { get; set; }

        public byte[] ThumbnailHash { get; set; }
        public string Json { get; set; }
        public bool Pinned { get; set; }
        public string ShareLinkGrant { get; set; }
    }

    [Table("StickerItem")]
    public class StickerItem : StoreItem
    {
        public const string TABLE = "StickerItem";

        public StickerItem() { }

        public bool Chattable { get; set; }
        public bool Placeable { get; set; }

        [IgnoreColumn]
        public bool Custom
        {
            // Deserializes Json on every read. An item counts as custom unless the system
            // PublishedState is exactly "Published", compared case-sensitively.
            get
            {
                return !StickerPackInfo.SystemMutableContainer.StickerPackInfoSystemMutable.PublishedState
                                       .Equals("Published");
            }
        }

        [IgnoreColumn]
        public LDStickerPackInfo StickerPackInfo
        {
            get
            {
                return JsonUtils.DeserializeObject<LDStickerPackInfo>(Json);
            }
            set
            {
                // Json is written before the flags are derived, so the stored JSON always matches
                // the assigned info.
                Json = JsonUtils.SerializeObject(value);
                var mutableContainer = value.UserMutableContainer;
                var mutable = mutableContainer.StickerPackInfoUserMutable;
                // With no tag list, the pack is treated as both chattable and placeable.
                if (mutable.Tags == null)
                {
                    Chattable = true;
                    Placeable = true;
                    return;
                }
                // Tags only turn flags on: unknown tags are ignored, and a flag already true from
                // an earlier assignment stays true. For example, tags ["placeable"] on a new item
                // give Placeable true and Chattable false. Tag matching is case-sensitive.
                foreach (var tag in mutable.Tags)
                {
                    switch (tag)
                    {
                        case "chattable":
                            Chattable = true;
                            continue;
                        case "placeable":
                            Placeable = true;
                            continue;
                    }
                }
            }
        }
    }

    [Table("AppItem")]
    public class AppItem : StoreItem
    {
        public const string TABLE = "AppItem";

        public AppItem() { }

        public bool AndroidDrawer { get; set; }
        public bool AndroidEditor { get; set; }
        public bool AndroidGame { get; set; }
        public bool IOSDrawer { get; set; }
        public bool IOSEditor { get; set; }
        public bool IOSGame { get; set; }
        public bool WebDrawer { get; set; }
        public bool WebEditor { get; set; }
        public bool WebGame { get; set; }
        public bool IsIntegrated { get; set; }

        /// <summary>
        /// A read-only view decoded from Json on each access; with no setter here, Json and the
        /// platform flags are set separately.
        /// </summary>
        [IgnoreColumn]
        public LDAppInfo AppInfo { get { return JsonUtils.DeserializeObject<LDAppInfo>(Json); } }
    }
}
