/*
 * Data contracts for two app list JSON shapes and a like-status reply. Each DataMember Name is the
 * JSON key, so C# members can be renamed freely, but changing a Name changes which key is read or
 * written. Key case differs between types: the entries use bundleId while HasLikedResponse uses
 * bundleID.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Core.Messaging;
using Core.Model;

namespace Core
{
	public class LegacyAppClasses
	{
		[DataContract]
		public class AppList
		{
			/// <summary>
			/// Apps is a public field rather than a property, and it is serialized because it
			/// carries DataMember. Under data-contract serialization, a list missing from the JSON
			/// leaves it null.
			/// </summary>
			[DataMember(Name = "apps")]
			public List<AppEntry> Apps;
		}

		[DataContract]
		public class AppEntry
		{
            [DataMember (Name = "app")]
            public string Name { get; set; }

            [DataMember (Name = "icon")]
            public string Icon { get; set; }

            [DataMember (Name = "bundleId")]
            public string BundleId { get; set; }

            [DataMember(Name = "packageName")]
            public string PackageName { get; set; }

            [DataMember (Name = "callback")]
            public string Callback { get; set; }

			[DataMember (Name = "itunes")]
			public string ITunes { get; set; }
		}

		[DataContract]
		public class AppList2
		{
			[DataMember(Name = "apps")]
			public List<AppEntry2> Apps;
		}

		[DataContract]
		public class AppEntry2
		{
		    [DataMember(Name = "callback")] public string Callback { get; set; }
		    [DataMember(Name = "developerIdentity")] public string DeveloperIdentity { get; set; }
		    [DataMember(Name = "developerName")] public string DeveloperName { get; set; }
		    [DataMember(Name = "appName")] public string AppName { get; set; }
		    [DataMember(Name = "appDescription")] public string AppDescription { get; set; }
		    [DataMember(Name = "bundleId")] public string BundleID { get; set; }
		    [DataMember(Name = "packageName")] public string PackageName { get; set; }
		    [DataMember(Name = "itunes")] public string Itunes { get; set; }
		    /// <summary>
		    /// Likes is an int, so the JSON value must be a whole number within int range for the
		    /// entry to parse.
		    /// </summary>
		    [DataMember(Name = "likes")] public int Likes { get; set; }
		    [DataMember(Name = "appIcon")] public string AppIcon { get; set; }
		    [DataMember(Name = "publishedStatus")] public string PublishedStatus { get; set; }
		    [DataMember(Name = "primaryCategory")] public string PrimaryCategory { get; set; }
		    [DataMember(Name = "secondaryCategories")] public string SecondaryCategories { get; set; }
		    [DataMember(Name = "localization")] public string Localization { get; set; }
		    [DataMember(Name = "platform")] public string Platform { get; set; }
		    /// <summary>
		    /// Only Spanish has dedicated localized fields here; keys for other languages have no
		    /// member and are not read.
		    /// </summary>
		    [DataMember(Name = "localized_es_appName")] public string Localized_es_appName { get; set; }
		    [DataMember(Name = "localized_es_appDescription")] public string Localized_es_appDescription { get; set; }
		}

		[DataContract]
		public class HasLikedResponse
		{
			[DataMember(Name = "bundleID")]
			public string BundleID { get; set; }
			[DataMember(Name = "hasLiked")]
			public bool HasLiked { get; set; }
		}
	}
}
