using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	/// <summary>
	/// List of chats; may be null.
	/// </summary>
	[DataContract]
	public class LDListChatsResponse : LDJSONLoggable
	{
		[DataMember(Name = "c", IsRequired = false)]
		public List<LDPublicChatInfo> Chats;
	}
}
