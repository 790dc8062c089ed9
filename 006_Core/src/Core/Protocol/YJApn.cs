/*
 * Data contract for an access point's multimedia settings; its serialized keys are lower-case,
 * unlike most types here, and the port may be null.
 */
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJApn
    {
        [DataMember(Name = "mmsc")]
        public string Mmsc;

        [DataMember(Name = "mmsproxy")]
        public string Mmsproxy;

        [DataMember(Name = "mmsport")]
        public int? Mmsport;

        [DataMember(Name = "name")]
        public string Name;
    }
}
