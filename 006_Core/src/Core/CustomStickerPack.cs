using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Core.Model;
using Gartevia;

namespace Core {
	/// <summary>
	/// Name and the other members read through Item's nested pack info, so Item must not be null
	/// for them.
	/// </summary>
	[DataContract]
	public class CustomStickerPack : IEquatable<CustomStickerPack>
	{
		public CustomStickerPack(StickerItem item) {
			Item = item;
		}

		/// <summary>
		/// Gets or sets the item.
		/// </summary>
		/// <value>The item.</value>
		public StickerItem Item { get; set; }

		/// <summary>
		/// Gets the name of the pack.
		/// </summary>
		/// <value>The name of the pack.</value>
		[DataMember]
		public string Name { get { return Item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Name; } }

		/// <summary>
		/// We use the item id as the key.
		/// </summary>
		/// <value>The pack key.</value>
		[DataMember]
		public byte[] PackKey { get { return Item.ItemId; } }

		/// <summary>
		/// The item id bytes are parsed as a JSON LDItemId to get the given store id.
		/// </summary>
		[DataMember]
		public string StoreItemId { get { return JsonUtils.DeserializeObject<LDItemId> (Item.ItemId).GivenId; } }

		/// <summary>
		/// Gets the creation timestamp.
		/// </summary>
		/// <value>The creation timestamp.</value>
		private long? CreationTimestamp { get { return Item == null ? null : Item.StickerPackInfo.SystemMutableContainer.StickerPackInfoSystemMutable.CreationTimestamp; } }

		/// <summary>
		/// Gets the name of the creator.
		/// </summary>
		/// <value>The name of the creator.</value>
		public string CreatorName { get { return Item == null ? null : Item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Description; } }

		/// <summary>
		/// Creation text, in the form of "Created by {0}" or "Created {0}"
		/// </summary>
		/// <value>The creation.</value>
		public string Creation {
			// A creator name takes precedence over the timestamp. With neither, the text is null.
			get {
				if (CreatorName == null) {
					if (CreationTimestamp != null)
						return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Created {0}"), CommonUtils.FormatTimestamp (CreationTimestamp.Value));
				} else
					return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Created by {0}"), CreatorName);
				return null;
			}
		}

		/// <summary>
		/// Gets the stickers of the pack.
		/// </summary>
		/// <value>The stickers.</value>
		public List<LDSticker> Stickers { get { return Item == null ? null : Item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers; } }

		/// <summary>
		/// Two packs are equal when their key bytes match, whatever their other contents. Passing
		/// null throws.
		/// </summary>
		public bool Equals (CustomStickerPack other)
		{
			return this.PackKey.SequenceEqual(other.PackKey);
		}
	}
}
