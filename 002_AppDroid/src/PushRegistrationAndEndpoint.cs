/*
 * Data contract that pairs a push device registration with its endpoint string, serialized under
 * the member names Registration and Endpoint.
 */
using System.Runtime.Serialization;

using Core;

namespace App.Droid
{
    [DataContractAttribute]
    public class PushRegistrationAndEndpoint
	{	
        [DataMemberAttribute(Name = "Registration")]
        public Core.Protocol.YJPushDeviceRegistration Registration { get; set; }

        [DataMemberAttribute(Name = "Endpoint")]
        public string Endpoint { get; set; }
    }
}
