/*
 * Settings for a cloud storage link: provider and certificate, optional consumer and access
 * credentials, a refresh token, an expiration and a blobs folder.
 */
using System;
using Gartevia;
using System.Runtime.Serialization;

namespace Gartevia
{
    [DataContract]
    public class LDCloudConfig
    {
        [DataMember(Name = "p")]
        public string Provider;
        [DataMember(Name = "c")]
        public string Certificate;
        [DataMember(Name = "ct", IsRequired = false)]
        public string ConsumerToken;
        [DataMember(Name = "cs", IsRequired = false)]
        public string ConsumerSecret;
        [DataMember(Name = "at", IsRequired = false)]
        public string AccessToken;
        [DataMember(Name = "as", IsRequired = false)]
        public string AccessSecret;
        [DataMember(Name = "rt", IsRequired = false)]
        public string RefreshToken;
        /// <summary>
        /// Expiration is nullable, so a missing e key reads as null rather than 0 and can be told
        /// apart from a real zero.
        /// </summary>
        [DataMember(Name = "e", IsRequired = false)]
        public Int64? Expiration;
        [DataMember(Name = "f", IsRequired = false)]
        public string BlobsFolder;
    }
}
