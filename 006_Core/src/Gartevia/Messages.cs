/*
 * Defines three response shapes for reading messages: a single message, or a list under "m" paired
 * with either a bool "p" or an opaque continuation byte array "c".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartevia
{
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetMessageResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="m")]
		public LDMessage Message;

		public LDGetMessageResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetMessagesResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="m")]
		public List<LDMessage> Messages;

		[System.Runtime.Serialization.DataMember(Name="p")]
		public bool Partial; // True if only get the first N messages in feed

		public LDGetMessagesResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetMessagesWithContinuationResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="m")]
		public List<LDMessage> Messages;

		/// <summary>
		/// Raw bytes that this class never inspects; null and an empty array are distinct values.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="c")]
		public byte[] ContinuationKey;

		public LDGetMessagesWithContinuationResponse()
		{
		}
	}
}
