/*
 * Data contracts for a callback: the request carries a token and string argument, the response a
 * token, success flag and object argument.
 */
using System.Runtime.Serialization;

namespace Core.Html
{
	[DataContract]
	public class DdxCallbackRequest {
		[DataMember]
		public string Token;
		[DataMember]
		public string Arg;
	}
	
	[DataContract]
	public class DdxCallbackResponse {
		[DataMember]
		public string Token;
		[DataMember]
		public bool Success;
		[DataMember]
		public object Arg;
	}
}
