/*
 * Defines requests for reading the presence of several accounts, setting online status, and
 * getting a streaming link; the last carries no fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartevia
{
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetPresencesRequest : LDJSONLoggable
	{
		/// <summary>
		/// Uses upper-case key "A"; a null list and an empty one are distinct values.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="A")]
		public List<string> Accounts;

		public LDGetPresencesRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDSetOnlineStatusRequest : LDJSONLoggable
	{
		/// <summary>
		/// A plain bool, so a payload without "o" yields false.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="o")]
		public bool Online;

		[System.Runtime.Serialization.DataMember(Name="n")]
		public string AppName; // Old path for Android compatibility

		[System.Runtime.Serialization.DataMember(Name="b")]
		public string AppIconBlobLink; // Old path for Android compatibility

		public LDSetOnlineStatusRequest ()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetStreamingLinkRequest : LDJSONLoggable
	{
		public LDGetStreamingLinkRequest ()
		{
		}
	}
}
