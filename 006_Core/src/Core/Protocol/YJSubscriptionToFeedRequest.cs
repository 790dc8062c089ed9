/*
 * Request and response contracts for subscribing to a feed: the request names the feed, the
 * sending identity, a type and a context, and the response returns the sender's principal and
 * name.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Xml.Serialization;

namespace Core.Protocol
{
	[DataContract]
	public class YJSubscriptionToFeedRequest
	{
		[DataMember(Name="Feed")]
		public string Feed;

		[DataMember(Name="SenderIdentity")]
		public string SenderIdentity;

		[DataMember(Name="Type")]
		public string Type;

		[DataMember(Name="Context")]
		public string Context;
	}

	[DataContract]
	public class YJSubscriptionToFeedResponse
	{
		[DataMember(Name="SenderPrincipal")]
		public string SenderPrincipal;

		[DataMember(Name="SenderName")]
		public string SenderName;
	}
}
