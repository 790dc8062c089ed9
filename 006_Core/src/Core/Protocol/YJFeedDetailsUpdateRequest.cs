/*
 * Carries a requester's new values for a feed's name, thumbnail bytes and open state. Open is
 * nullable, so null can be told apart from false.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJFeedDetailsUpdateRequest
    {
       [DataMember(Name = "Requester")]
        public string Requester;
        
        [DataMember(Name = "Feed")]
        public string Feed;
        
        [DataMember(Name = "Name")]
        public String Name;
        
        [DataMember(Name = "ThumbnailData")]
        public byte[] ThumbnailData;
        
        [DataMember(Name = "Open")]
        public Boolean? Open;
    }
}
