/*
 * Data contracts for the JSON exchanged with an embedded web app. WebAppObj is a typed message
 * with a free-form data dictionary. AppScope describes the context handed to the app: options,
 * platform, device and feed keys, the user's identity, the feed members and a pasteboard object.
 * DataMember names set the lowercase wire keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Core.Model;

namespace Core.Screens
{
	[DataContract]
	class WebAppObj
	{
		[DataMember(Name = "type")]
		public string Type { get; set; }

		[DataMember(Name = "data")]
		public Dictionary<string, object> Data { get; set; }
	}

	/// <summary>
	/// Fields and properties are both serialized, because each carries a DataMember attribute.
	/// Under DataContract, members without that attribute are left out.
	/// </summary>
	[DataContract]
	class AppScope
	{
                [DataMember(Name = "options")]
		public Dictionary<string, object> Options { get; set; }

                [DataMember(Name = "platform")]
                public string Platform;

                [DataMember(Name = "device_key")]
		public string DeviceKey { get; set; }

                [DataMember(Name = "feed_key")]
                public string FeedKey { get; set; }

                [DataMember(Name = "identity")]
		public WebAppIdentity Identity;

		[DataMember(Name = "feed_members")]
                public List<FeedMemberIdentity> FeedMembers;

                [DataMember(Name = "pasteboard")]
                public DbObj Pasteboard;
	}

	[DataContract]
	class FeedMemberIdentity
	{
		[DataMember(Name = "displayname")]
		public string DisplayName;

		[DataMember(Name = "avatarthumb")]
		public string AvatarThumb;

		[DataMember(Name = "account")]
		public string Account;
	}

	[DataContract]
	class WebAppIdentity
	{
		[DataMember(Name = "principal")]
                public string Principal;

                [DataMember(Name = "name")]
                public string Name;

                [DataMember(Name = "account")]
                public string Account;
	}
}
