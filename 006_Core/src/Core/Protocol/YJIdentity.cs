/*
 * Wraps one identity string; YJFeedDetails uses it for owners and members.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJIdentity
    {
        [DataMember(Name = "Identity")]
        public String Identity;
    }
}
