/*
 * Response shapes for public chat calls: a chat's feed and info, its member ids and display names,
 * and a list of recent messages.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDGetPublicChatResponse : LDJSONLoggable
	{
		[DataMember(Name = "f", IsRequired = false)]
		public LDFeed Feed;

		[DataMember(Name = "i", IsRequired = false)]
		public LDPublicChatInfo PublicChatInfo;
	}

	[DataContract]
	public class LDGetPublicChatMembersResponse : LDJSONLoggable
	{
		/// <summary>
		/// Ids and DisplayNames are two lists under separate keys; nothing in this class ties their
		/// lengths or order together.
		/// </summary>
		[DataMember(Name = "id", IsRequired = false)]
		public List<string> Ids;

		[DataMember(Name = "dn", IsRequired = false)]
		public List<string> DisplayNames;
	}

	[DataContract]
	public class LDGetRecentMessagesResponse : LDJSONLoggable
	{
		[DataMember(Name = "m", IsRequired = false)]
		public List<LDMessage> Messages;
	}
}
