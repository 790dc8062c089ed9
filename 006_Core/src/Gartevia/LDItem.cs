/*
 * Two containers for item info, one for the user-mutable parts and one for the system-mutable
 * parts, each with an optional app slot and an optional sticker pack slot.
 */
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
    [DataContract]
    public class LDItemInfoUserMutableContainer
    {
        [DataMember(Name = "ai", IsRequired = false)]
        public LDAppInfoUserMutable AppInfoUserMutable;

        [DataMember(Name = "si", IsRequired = false)]
        public LDStickerPackInfoUserMutable StickerPackInfoUserMutable;
    }

    [DataContract]
    public class LDItemInfoSystemMutableContainer
    {
        [DataMember(Name = "ai", IsRequired = false)]
        public LDAppInfoSystemMutable AppInfoSystemMutable;

        /// <summary>
        /// The sticker pack slot uses key ii here but si in the user-mutable container, so the two
        /// containers do not share one key layout.
        /// </summary>
        [DataMember(Name = "ii", IsRequired = false)]
        public LDStickerPackInfoSystemMutable StickerPackInfoSystemMutable;
    }
}
