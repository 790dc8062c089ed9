/*
 * Pairs a requester string with one YJLogEvent under the keys Requester and Event.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJRealLogEntry
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Event")]
        public YJLogEvent Event;
    }
}
