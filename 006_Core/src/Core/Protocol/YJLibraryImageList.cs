/*
 * Wraps a list of YJLibraryImage entries under the key Images.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJLibraryImageList
    {
        [DataMember(Name = "Images")]
        public List<YJLibraryImage> Images;
    }
}
