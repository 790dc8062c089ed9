/*
 * Registers a push key with a certificate string and a nullable Production flag, so unset differs
 * from false.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJPushDeviceRegistration
    {
        [DataMember(Name = "PushKey")]
        public String PushKey;

        [DataMember(Name = "Production")]
        public bool? Production;

        [DataMember(Name = "Certificate")]
        public String Certificate;
    }
}
