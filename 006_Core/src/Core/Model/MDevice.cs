/*
 * A device row holds its key, account, cluster, feed sync bounds and owned identities. The
 * identity list is stored as a JSON string column, EncodedOwnedIdentities, and exposed as
 * OwnedIdentities, which keeps the decoded list next to the string it came from.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Core.Model
{
    [Table(TABLE)]
    public class MDevice
    {
        public const string TABLE = "MDevice";

        private List<String> _DecodedOwnedIdentities = new List<string>();
        private String _CachedEncodedOwnedIdentities;

        #region Columns

        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public Byte[] DeviceKey { get; set; }

        public string Account { get; set; }

        [IgnoreColumn]
        public string AccountPrincipal 
        { 
            get
            {
                // A null Account gives null; otherwise the account is wrapped as a Gartevia-type
                // RawIdentity and formatted with ToString.
                return Account == null ? null : RawIdentity.Create(Account, RawIdentity.IdentityType.Gartevia).ToString();
            }  
        }

        public string Cluster { get; set; }

        public long FeedSyncStart { get; set; }

        public long FeedSyncSplit { get; set; }

        public long FeedSyncEnd { get; set; }

        public string EncodedOwnedIdentities { get; set; }

        [IgnoreColumn]
        public List<String> OwnedIdentities 
        { 
            get 
            {
                // Cache the result of JSON deserialization since often we're
                // querying for OwnedIdentities multiple times
                if (_CachedEncodedOwnedIdentities != EncodedOwnedIdentities)
                {
                    _DecodedOwnedIdentities = JsonUtils.DeserializeObject<List<string>>(EncodedOwnedIdentities);
                }
                return _DecodedOwnedIdentities; 
            }

            set
            {
                // Null is stored as an empty list, so the column holds "[]" and the getter returns
                // an empty list.
                if (value == null)
                {
                    value = new List<string>();
                }
                EncodedOwnedIdentities = JsonUtils.SerializeObject(value);
                // Records the string just written so the next get returns this same list instance
                // without decoding; a caller who changes that list must assign it back for the
                // JSON column to change.
                _CachedEncodedOwnedIdentities = EncodedOwnedIdentities;
                _DecodedOwnedIdentities = value;
            }
        }
        #endregion

    }
}
