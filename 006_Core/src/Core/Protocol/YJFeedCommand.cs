/*
 * Carries a command and argument aimed at a feed on a given host, together with the requester and
 * a grant as raw bytes.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJFeedCommand
    {
        [DataMember(Name = "Command")]
        public string Command;

        [DataMember(Name = "Argument")]
        public string Argument;

        [DataMember(Name = "Grant")]
        public byte[] Grant;

        [DataMember(Name = "Feed")]
        public string Feed;

        [DataMember(Name = "FeedHost")]
        public string FeedHost;

        [DataMember(Name = "Requester")]
        public string Requester;
    }
}
