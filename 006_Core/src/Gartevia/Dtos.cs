/*
 * Declares message types exchanged as data contracts, mostly requests plus one push, each a plain
 * class with public fields, an empty constructor and no logic. Only fields marked DataMember take
 * part, and each travels under its Name, a one- or two-character key. That key, not the C# field
 * name, is what sender and receiver must agree on. All of them derive from LDJSONLoggable, and
 * checking the values is left to whoever builds or reads them.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Gartevia
{
	/// <summary>
	/// Declares no DataMember of its own, so its payload holds only what its base contributes, and
	/// its meaning lies in the type itself.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDSubscriptionTerminatedPush : LDJSONLoggable
	{
		public LDSubscriptionTerminatedPush ()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDUrlToStoryRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="l")]
		public string Url;

		public LDUrlToStoryRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDImageSearchRequest : LDJSONLoggable
	{
		/// <summary>
		/// Keys are unique only within a class: "t" holds Term here, Failure in
		/// LDFailureReportRequest and Type in LDCreatePlaygroundRequest.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="t")]
		public string Term;

		public LDImageSearchRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDFailureReportRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="t")]
		public string Failure;

		public LDFailureReportRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDEventReportRequest : LDJSONLoggable
	{
		/// <summary>
		/// Null and an empty list are separate values, and nothing here replaces one with the
		/// other.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="e")]
		public List<LDClientEvent> Events;

		public LDEventReportRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDFlagUserRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")] // Account of user being reported
		public string Account;
		[System.Runtime.Serialization.DataMember(Name="r")]
		public string Reason;

		public LDFlagUserRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDCreatePlaygroundRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="t")]
		public string Type;

		public LDCreatePlaygroundRequest ()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetFeedbackAccountRequest : LDJSONLoggable
	{
		public LDGetFeedbackAccountRequest ()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetExtraVersionsRequest : LDJSONLoggable
	{
		public LDGetExtraVersionsRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetDirectFeedRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="s")]
		public LDIdentity Sender;

		/// <summary>
		/// Uses the same "s", "r" and "k" keys, with the same types, as LDSendDirectMessageRequest,
		/// so both requests carry sender, recipients and feed kind in one shape.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="r")]
		public List<LDIdentity> Recipients;

		[System.Runtime.Serialization.DataMember(Name="k")]
		public string FeedKind;

		public LDGetDirectFeedRequest ()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDSendDirectMessageRequest : LDJSONLoggable
	{
		/// <summary>
		/// The underscore keys "_f" and "_a" sit beside the "s"/"r" pair, and this class does
		/// nothing to choose between them or to require either.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="_f")]
		public LDFeed Feed; // old

		[System.Runtime.Serialization.DataMember(Name="_a")]
		public List<string> Accounts; // old

		[System.Runtime.Serialization.DataMember(Name="s")]
		public LDIdentity Sender;

		[System.Runtime.Serialization.DataMember(Name="r")]
		public List<LDIdentity> Recipients;

		[System.Runtime.Serialization.DataMember(Name="k")]
		public string FeedKind;

		[System.Runtime.Serialization.DataMember(Name="i")]
		public LDTypedId Id;

		[System.Runtime.Serialization.DataMember(Name="b")]
		public byte[] Body;

		/// <summary>
		/// Version and AnyMemberWritable are non-nullable, so a payload without "v" yields 0 and
		/// one without "w" yields false.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="v")]
		public long Version;

		[System.Runtime.Serialization.DataMember(Name="w")]
		public bool AnyMemberWritable;

		[System.Runtime.Serialization.DataMember(Name="d")]
		public string SmsId;

		public LDSendDirectMessageRequest ()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDSetSmsParticipationRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="o")] // 'in' is reserved word
		public bool OptOut;

		public LDSetSmsParticipationRequest ()
		{
		}
	}
}
