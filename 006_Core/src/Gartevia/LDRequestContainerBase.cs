/*
 * Envelope fields shared by every request container (sequence number, RPC context, the two
 * challenge steps and ping) sit under symbol keys that leave letters free for derived containers.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Gartevia
{
	[DataContract]
	public class LDRequestContainerBase : LDJSONLoggable 
	{
		[DataMember(Name = "#")] public long SequenceNumber;
		[DataMember(Name = "@")] public LDRpcContext Context;
		[DataMember(Name = "*")] public LDHelloChallengeRequest HelloChallenge;
		[DataMember(Name = "+")] public LDCompleteChallengeRequest CompleteChallenge;
		[DataMember(Name = "-")] public LDPingRequest Ping;
	}
}
