using System.Runtime.Serialization;

namespace Core.Protocol
{
    /// <summary>
    /// Only DataMember fields serialize; Requester is inherited from the base contract.
    /// </summary>
    [DataContract]
    public class YJBlobDownloadRequest : YJRequesterRequest
    {
        // Allow customizing the exact blob we retrieve
        [DataMember(Name = "HostedBlob")]
        public YJHostedBlob HostedBlob;
    }
}
