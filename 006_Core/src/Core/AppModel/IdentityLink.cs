/*
 * Maps the "IdentityLink" table, where each row ties a linking token to a master identity and
 * keeps a list of linked identity strings. That list is stored as one JSON text column.
 */
using System.Collections.Generic;

using SQLite;

namespace Core.AppModel
{
	/// <summary>
	/// Identity link.
	/// </summary>
	[Table(TABLE)]
	public class IdentityLink
	{
		public const string TABLE = "IdentityLink";

		[PrimaryKey]
    	[AutoIncrement]
    	public long Id { get; set; }

		// The identity token
		[Indexed]
		[SecondaryKey]
		public string LinkingToken { get; set; }

		// Quick comparison on the code itself
		[SecondaryKeyQuickIndex]
		public long ShortHash { get; set; }

		// Point back to the original identity
		[Indexed]
		public long MasterIdentity { get; set; }

		[Column("LinkedIdentities")]
		public string EncodedLinkedIdentities { get; set; }

		[Ignore]
		public List<string> LinkedIdentities {
			// A missing column reads as a new empty list rather than null. The setter stores null
			// for both a null and an empty list, so both come back as an empty list. Edits to a
			// returned list persist only if it is assigned back.
			get {
				if (EncodedLinkedIdentities != null) {
					return JsonUtils.DeserializeObject<List<string>> (EncodedLinkedIdentities);
				} else {
				    return new List<string>();
				}
			}

			set {
				if (value != null && value.Count > 0) {
					EncodedLinkedIdentities = JsonUtils.SerializeObject(value);
				} else {
					EncodedLinkedIdentities = null;
				}
			}
		}
	}
}
