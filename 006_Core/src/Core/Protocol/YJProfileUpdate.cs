/*
 * Carries a requester's new name and thumbnail bytes; the Thumbnail field serializes under
 * ThumbnailData.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJProfileUpdate
    {
        [DataMember(Name = "Requester")]
        public string Requester;

        [DataMember(Name = "Name")]
        public string Name;

        [DataMember(Name = "ThumbnailData")]
        public byte[] Thumbnail;
    }
}
