/*
 * Serves the profile screen for one gamer id. It fetches and caches the gamer's contact profile
 * and derives the thumbnail hash, registering the picture link as a permanent blob source. It
 * looks the gamer up as a stored Gartevia identity, and on request creates a hidden contact for
 * them. The rest supplies localized strings for the report, block and messaging prompts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;
using C5;

using Core.Model;

using Xamarin.Auth;
using Gartevia;
using Core.App;
using System.Text;
using Vernacular;
using System.Runtime.CompilerServices;
using System.Net.Http;
using Core.Nearby;

namespace Core
{
    public class GamerProfileViewModel
    {
        public GamerProfileViewModel(string gamerId)
        {
            _GamerId = gamerId;
            // WinCount starts at zero; outside code can set it but only this class can read it.
            WinCount = 0;
        }

        public long WinCount { private get; set; }

        /// <summary>
        /// The first successful fetch is cached in _GamerProfile, and later calls return it without
        /// a request. A null result is not cached, so the next call fetches again. Calls made
        /// before the first fetch finishes each issue their own request.
        /// </summary>
        public async Task<LDContactProfile> GetContactProfile()
        {
            if (_GamerProfile == null)
            {
                _GamerProfile = await GamesUtil.GetAccountProfile(_GamerId);
            }

            return _GamerProfile;
        }

        public byte[] GetGamerThumbnailHash (LDContactProfile gamerProfile)
        {
            // Prefers the profile's decrypted hash and otherwise hashes the picture link.
            var hash = gamerProfile.ProfileDecryptedHash ?? GarteviaBlobProcessor.HashForGarteviaUrl (gamerProfile.ProfilePictureLink);
            // When a picture link exists, it is registered inside the storage lock as a permanent
            // image/jpeg blob source. The call passes ProfileDecryptedHash rather than the
            // fallback hash computed above.
            if (gamerProfile.ProfilePictureLink != null) {
                Shared.Storage.Locked (sc => {
                    sc.Blob.EnsurePermanentBlobSource (gamerProfile.ProfilePictureLink, gamerProfile
                        .ProfileDecryptedHash, "image/jpeg");
                });
            }

            return hash;
        }

        /// <summary>
        /// Builds the Gartevia raw identity for the gamer id and looks up a stored Identity keyed
        /// by its string form. A hit means contact; a miss or any exception means not a contact.
        /// Nothing is awaited, so the result is ready when the task is returned.
        /// </summary>
        public async Task<bool> IsContact()
        {
            bool isContact;
            try {
                var rawIdentity = RawIdentity.Create (_GamerId, RawIdentity.IdentityType.Gartevia);
                var result = Shared.Storage.Locked((sc) => {
                    return sc.GetObjectByKey<Identity>(rawIdentity.ToString());
                });
                if (result != null){
                    isContact = true;
                } else {
                    isContact = false;
                }
            } catch (Exception ex) {
                isContact = false;
            }
            return isContact;
        }

        /// <summary>
        /// Uses the same key lookup as IsContact. When no identity is stored, it adds the gamer as
        /// a contact and sets that contact's display setting to ExplicitHide. Any exception along
        /// the way returns null, so callers must handle a null identity.
        /// </summary>
        public async Task<Identity> GetElvoraIdentity()
        {
            try {
                var rawIdentity = RawIdentity.Create (_GamerId, RawIdentity.IdentityType.Gartevia);
                var identity = Shared.Storage.Locked((sc) => {
                    return sc.GetObjectByKey<Identity>(rawIdentity.ToString());
                });
                if (identity == null)
                {
                    identity = await ActionUtility.AddContactAsync (rawIdentity.Value, rawIdentity);
                    await ContactManager.Instance.SetContactDisplaySetting(identity.Id, DisplayIdentityType.ExplicitHide);
                }

                return identity;
            }catch(Exception ex) {
                return null;
            }
           
        }

        public string LocalizedNoChat {
            get {
                return Catalog.GetString ("You can't message this person unless the challenge was completed.", comment: "https://translations.example/translation/2015_August_V1/Games/GamerProfileViewModel_LocalizedNoChat.png");
            }
        }

        public string LocalizedReportedTitle {
            get {
                return Catalog.GetString ("Thank you", comment: "https://translations.example/translation/2015_August_V1/Games/GamerProfileViewModel_LocalizedReportedTitle.png");
            }
        }

        public string LocalizedReported {
            get {
                return Catalog.GetString ("This user has been reported.", comment: "https://translations.example/translation/2015_August_V1/Games/GamerProfileViewModel_LocalizedReported.png");
            }
        }

        public string LocalizedCancel {
            get {
                return Catalog.GetString ("Cancel", comment: "https://translations.example/translation/2015_August_V1/Games/GamerProfileViewModel_LocalizedCancel.png");
            }
        }

        public string LocalizedBlock {
            get {
                return Catalog.GetString ("Block", comment: "https://translations.example/translation/2015_August_V1/Games/GamerProfileViewModel_LocalizedBlock.png");
            }
        }

        public string LocalizedFlagForModeration (string userName)
        {
            // The translated template keeps its {0} placeholder, and Catalog.Format fills it, so
            // userName "player1" gives "Flag player1 for moderation?".
            return Catalog.Format (Catalog.GetString ("Flag {0} for moderation?", comment: "{0} is a person. The title of a pop-up asking for confirmation that you want to report {0}'s profile ; https://translations.example/translation/2015_August_V1/Games/GamerProfileViewModel_LocalizedFlagForModeration.png"), userName);
        }

        public string LocalizedIfYouReportThisPerson {
            get {
                return Catalog.GetString ("If you report this person, we will also try to prevent their profile from showing up for you.", comment: "https://translations.example/translation/2015_August_V1/Games/GamerProfileViewModel_LocalizedIfYouReportThisPerson.png");
            }
        }

        /// <summary>
        /// Cache for GetContactProfile; it stays null until a fetch returns a profile.
        /// </summary>
        LDContactProfile _GamerProfile;
        string _GamerId;
    }
}
