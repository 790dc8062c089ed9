/*
 * Wraps a stored identity as one row of a chat's member list and turns its fields into
 * display-ready values. These include a name with a fallback, a real name taken from the address
 * book when there is one, and a principal that hides phone numbers of people not in the address
 * book. It also gives asset URLs for the favorite star and the thumbnail, and a flag for whether
 * the profile may be viewed. Every value is computed again on each read.
 */
using System;
using System.Linq;
using System.Text;
using Core.Model;
using Core.Messaging;
using Core.App;

namespace Core
{
    public class FeedMemberItem : Identity
    {
        public FeedMemberItem () {}

        public long MemberId {
            get {
                return Id;
            }
        }

        /// <summary>
        /// A null Name shows as "???" rather than an empty row.
        /// </summary>
        public string MemberName {
            get {
                return Name ?? "???";
            }
        }
        public string MemberRealName {
            get {
                if (InAddressBook)
                    return AddressBookName;
                return MemberPrincipal;
            }
        }

        /// <summary>
        /// Address-book contacts show their principal as is; for anyone else a phone-number
        /// principal is replaced by the localized label "Phone Number", so the number itself is not
        /// displayed.
        /// </summary>
        public string FilteredMemberPrincipal {
            get {
                if (InAddressBook)
                   return MemberPrincipal;
                var parsed = ParsedPrincipal;
                if( parsed.Type == RawIdentity.IdentityType.PhoneNumber)
                        return Vernacular.Catalog.GetString("Phone Number");
                   return MemberPrincipal;
            }
        }

        public string MemberPrincipal {
            get { return ParsedPrincipal.FakeName; }
        }

        public string MemberOwned {
            // Returns a CSS display value: owned identities get "none" and all others "block".
            get { return Owned ? "none" : "block"; }
        }

        public string MemberFavorite {
            get
            {
                if (Favorite)
                    return PlatformUtils.GetAssetUrl("Shared/Images/star.png");
                return PlatformUtils.GetAssetUrl("Shared/Images/empty_star.png");
            }
        }

        public byte[] MemberHash {
            get { return ThumbnailHash; }
        }

        public string MemberThumbnailUrl
        {
            get
            {
                // Identities without a thumbnail hash fall back to the bundled default person
                // icon.
                if (ThumbnailHash == null)
                    return PlatformUtils.GetAssetUrl("Shared/Images/DefaultPersonIcon.png");

                // we need to have an absolute url to be able to load it from offline cache!
                return PlatformUtils.UrlForBlob(ThumbnailHash, 60, true).AbsoluteUri;
            }
        }

        public bool IsAppropriateForContactList
        {
            get
            {
                var parsed = ParsedPrincipal;
                // The decision is left to the parsed principal, which checks it against the shared
                // storage.
                return parsed.AllowsViewProfile(App.Shared.Storage);
            }
        }
    }
}
