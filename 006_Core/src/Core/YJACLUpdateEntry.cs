using System.Runtime.Serialization;

namespace Core.Protocol
{
    /// <summary>
    /// One change of a YJACLUpdateRequest: Op "Add" or "Remove" of an Access level for an Identity, named as the
    /// requester knows it.
    /// </summary>
    [DataContract]
    public class YJACLUpdateEntry
    {
        [DataMember(Name = "Op")]
        public string Op;

        [DataMember(Name = "Access")]
        public string Access;

        [DataMember(Name = "Identity")]
        public string Identity;

        [DataMember(Name = "Name")]
        public string Name;
    }
}
