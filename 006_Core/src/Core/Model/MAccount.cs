/*
 * Maps a row of the MAccount table. Each row holds an account string with its short hash, a master
 * identity id and a JSON-encoded list of linked identities.
 */
using System.Collections.Generic;
using SQLite;
using Newtonsoft.Json;

namespace Core.Model
{
	[Table(TABLE)]
	public class MAccount
	{
		public const string TABLE = "MAccount";
		public const string API_VIEW = "API_"+TABLE;
	
		public MAccount()
		{
		}

		[AutoIncrement, PrimaryKey]
		public long Id { get; set; }


		[SecondaryKey]
		public string Account { get; set; }

		[SecondaryKeyQuickIndex]
		public long ShortHash { get; set; }

		public bool Real { get; set; }


		[Indexed]
		public long MasterIdentity {get;set;}

		[Column("LinkedIdentities")]
		public string EncodedLinkedIdentities{get;set;}
		/// <summary>
		/// Each read parses the JSON column again and returns an empty list when it is null. The
		/// setter stores null for a null or empty list, so both read back as empty. Edits to a
		/// returned list persist only when the list is assigned back.
		/// </summary>
		[IgnoreColumn]
		public List<string> LinkedIdentities
		{
			get
			{
				return EncodedLinkedIdentities == null ? new List<string>() : JsonUtils.DeserializeObject<List<string>>(EncodedLinkedIdentities);
			}
			set
			{
				EncodedLinkedIdentities = value == null || value.Count == 0 ? null : JsonUtils.SerializeObject(value);
			}
		}


		[Indexed]
		public bool UptoDate { get; set; }
	}
}
