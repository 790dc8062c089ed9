/*
 * Defines the nearby-item envelope. It holds five requests for broadcasting, unbroadcasting,
 * subscribing, unsubscribing and fetching, plus two push payloads, each under its own short key.
 */
using Gartevia;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterNearbyItemRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "b")] public LDBroadcastItemRequest BroadcastItemRequest;
        [DataMember(Name = "ub")] public LDUnbroadcastItemRequest UnbroadcastItemRequest;
        [DataMember(Name = "s")] public LDSubscribeForNearbyItemsRequest SubscribeForNearbyItemsRequest;
        [DataMember(Name = "us")] public LDUnsubscribeForNearbyItemsRequest UnsubscribeForNearbyItemsRequest;
        [DataMember(Name = "f")] public LDFetchNearbyItemsRequest FetchNearbyItemsRequest;

        /// <summary>
        /// The bp and st fields carry pushes about broadcast state changes and terminated
        /// subscriptions, beside the request fields.
        /// </summary>
        [DataMember(Name = "bp")] public LDItemBroadcastStateChangedPush ItemBroadcastStateChangedPush;
        [DataMember(Name = "st")] public LDSubscriptionTerminatedPush SubscriptionTerminatedPush;
    }
}
