/*
 * Defines the profile request envelope. It covers reading profile details, setting the name,
 * picture and video, fetching a contact profile, adding or removing items and features, and
 * reading public state. Each payload field is serialized under its short key.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDDeviceToClusterProfileRequestProtocol : LDRequestProtocolBase
    {
        [DataMember(Name = "p")] public LDGetProfileDetailsRequest GetProfileDetailsRequest;
        [DataMember(Name = "n")] public LDSetProfileNameRequest SetNameRequest;
        [DataMember(Name = "sp")] public LDSetProfilePictureRequest SetProfilePictureRequest;
        [DataMember(Name = "sv")] public LDSetProfileVideoRequest SetProfileVideoRequest;
        /// <summary>
        /// This c field holds an LDGetOmletContactProfileRequest. The address-book envelope's c
        /// field holds a different type, which works because keys are scoped per class.
        /// </summary>
        [DataMember(Name = "c")] public LDGetOmletContactProfileRequest GetContactProfileRequest;
        [DataMember(Name = "aip")] public LDAddItemsToProfileRequest AddItemsToProfileRequest;
        [DataMember(Name = "rip")] public LDRemoveItemsFromProfileRequest RemoveItemsFromProfileRequest;
        [DataMember(Name = "afp")] public LDAddFeaturesToProfileRequest AddFeaturesToProfileRequest;
        [DataMember(Name = "rfp")] public LDRemoveFeaturesFromProfileRequest RemoveFeaturesFromProfileRequest;
        [DataMember(Name = "pps")] public LDGetProfilePublicStateRequest GetProfilePublicStateRequest;
        [DataMember(Name = "ppp")] public LDGetContactProfileAndPublicStateRequest GetProfileDetailsAndPublicStateRequest;
    }
}
