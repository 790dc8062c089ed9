/*
 * Supports adding a friend: LookupProfile awaits IdentityUtils to fetch a contact profile for a
 * raw identity, QRFriendInfo is a data contract holding a name and a principal, and two properties
 * return the UI strings for adding a contact and for inviting, translated through Catalog.
 */
using System;
using System.Text;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Net.Http;
using System.Web;
using Vernacular;
using Core;
using Core.Html;
using Core.Protocol;
using Gartevia;

namespace Core
{
    public class AddFriendViewModel : ViewModel
    {
        public AddFriendViewModel()
        {
        }

        public class ProfileDetails : YJIdentityDetails
        {
        }

        public async Task<Gartevia.LDContactProfile> LookupProfile(IContextProvider ctx, RawIdentity ia)
        {
            return await IdentityUtils.LookupProfileTask(ctx, ia);
        }

        [DataContract]
        public class QRFriendInfo
        {
            public QRFriendInfo()
            {
            }

            /// <summary>
            /// The wire names are the single letters "n" and "p", so whatever reads or writes this
            /// contract must use those exact keys.
            /// </summary>
            [DataMember(Name = "n")]
            public string Name { get; set; }

            [DataMember(Name = "p")]
            public string Principal { get; set; }
        }

        public string LocalizedAddContact {
            get {
                return Catalog.GetString("Add friend to your contacts list");
            }
        }

        public string LocalizedInvite {
            get {
                return Catalog.GetString("Invite");
            }
        }
    }
}
