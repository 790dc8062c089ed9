/*
 * Pairs a type string with id bytes, serialized under the keys "t" and "i", and caches their UTF-8
 * JSON encoding until Type or Id changes.
 */
using System.Runtime.Serialization;
using System.Text;
using Core;

namespace Gartevia
{
    [DataContract]
    public class LDTypedId : LDJSONLoggable
    {
        private string _CachedType;
        private byte[] _CachedId;
        private byte[] _Encoded;

        [DataMember(Name = "t")]
        public string Type;

        [DataMember(Name = "i")]
        public byte[] Id;

        [IgnoreDataMember]
        public byte[] Encoded
        {
            get
            {
                // Id is compared by reference, so the encoding is rebuilt only when a different
                // array is assigned.
                if (Type == _CachedType && _CachedId == Id)
                {
                    return _Encoded;
                }
                _CachedId = Id;
                _CachedType = Type;
                _Encoded = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(this));
                return _Encoded;
            }
        }

        public static LDTypedId Decode(byte[] encoded)
        {
            var ret = JsonUtils.DeserializeObject<LDTypedId>(encoded);
            // Keeps the given bytes as the cached encoding, so Encoded returns them unchanged.
            ret._Encoded = encoded;
            ret._CachedId = ret.Id;
            ret._CachedType = ret.Type;
            return ret;
        }
    }
}
