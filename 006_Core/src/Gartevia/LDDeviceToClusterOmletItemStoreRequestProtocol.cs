/*
 * Defines the item-store request envelope. Its fields fall into groups: creating, updating and
 * getting item info; reviewing, publishing, unpublishing and deleting items; listing items;
 * managing per-item grants; and managing API keys. Each field is one payload type, written under
 * the short key in its DataMember Name. Any new field needs a key that no other Name in this class
 * already uses.
 */
using System.Runtime.Serialization;
using Gartevia;
using Newtonsoft.Json;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterOmletItemStoreRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "cr")] public LDCreateItemInfoRequest CreateItemInfoRequest;
        /// <summary>
        /// The uu and su keys separate user-side from system-side item-info updates, and each has
        /// its own request type.
        /// </summary>
        [DataMember(Name = "uu")] public LDUserUpdateItemInfoRequest UserUpdateItemInfoRequest;
        [DataMember(Name = "su")] public LDSystemUpdateItemInfoRequest SystemUpdateItemInfoRequest;
        [DataMember(Name = "ga")] public LDGetItemInfoRequest GetItemInfoRequest;

        [DataMember(Name = "re")] public LDReviewItemRequest ReviewItemRequest;
        [DataMember(Name = "pu")] public LDPublishItemRequest PublishItemRequest;
        [DataMember(Name = "un")] public LDUnpublishItemRequest UnpublishItemRequest;
        [DataMember(Name = "de")] public LDDeleteItemRequest DeleteItemRequest;

        [DataMember(Name = "lc")] public LDListItemsForAccountRequest ListItemsForAccountRequest;
        [DataMember(Name = "la")] public LDListAllItemsRequest ListAllItemsRequest;
        [DataMember(Name = "lp")] public LDListPublishedItemsRequest ListPublishedItemsRequest;

        /// <summary>
        /// Grant keys grow to three and four letters (gig, dihg, dgfi), and each must stay distinct
        /// from every other key here.
        /// </summary>
        [DataMember(Name = "gg")] public LDGenerateGrantForItemRequest GenerateGrantForItemRequest;
        [DataMember(Name = "gig")] public LDGetItemUsingGrantRequest GetItemUsingGrantRequest;
        [DataMember(Name = "dihg")] public LDDoesItemHaveGrantRequest DoesItemHaveGrantRequest;
        [DataMember(Name = "dgfi")] public LDDeleteGrantForItemRequest DeleteGrantForItemRequest;

        [DataMember(Name = "gk")] public LDGenerateApiKeyRequest GenerateApiKeyRequest;
        [DataMember(Name = "dk")] public LDDeactivateApiKeyRequest DeactivateApiKeyRequest;
        [DataMember(Name = "lk")] public LDListApiKeysRequest ListApiKeysRequest;
    }
}
