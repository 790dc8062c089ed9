using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    /// <summary>
    /// Changes who may do what in a feed (posted to /a/api/0/access): a batch of entries, each
    /// adding or removing one access level (Administrator, Publisher, Subscriber) for an identity,
    /// asked by the requester, with the pin of a pinned feed; AutoInvite also invites
    /// the added people not yet on the app.
    /// </summary>
    [DataContract]
    public class YJACLUpdateRequest
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "Batch")]
        public List<YJACLUpdateEntry> Batch;

        [DataMember(Name = "Pin")]
        public string Pin;

        [DataMember(Name = "AutoInvite")]
        public bool AutoInvite;
    }
}
