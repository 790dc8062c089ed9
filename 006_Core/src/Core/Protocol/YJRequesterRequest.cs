/*
 * Base data contract whose subclasses inherit the serialized Requester string.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJRequesterRequest
    {
        [DataMember(Name = "Requester")]
        public String Requester;
    }
}
