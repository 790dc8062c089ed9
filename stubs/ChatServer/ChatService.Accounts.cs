// Sign-in on the identity provider (a PIN printed on the console stands in for the SMS that would
// carry it, and for an e-mail address the confirmation link the e-mail would carry, on the
// identity provider's port), accounts and their devices, profiles, and each account's contacts,
// written as "!contact" records in its contacts feed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Core;
using Core.Protocol;
using Gartevia;

namespace ChatServer
{
    public partial class ChatService
    {
        // PINs given and not yet confirmed, by identity.
        readonly Dictionary<string, string> _Pins = new Dictionary<string, string>();
        // Confirmation links sent and not yet opened, by their token: the e-mail address, and the
        // key of the device that asked.
        readonly Dictionary<string, Tuple<LDIdentity, byte[]>> _EmailLinks = new Dictionary<string, Tuple<LDIdentity, byte[]>>();

        void RegisterAccountHandlers()
        {
            On<LDRegisterWithTokenRequest>((session, request) =>
            {
                var identity = request.Identity;
                if (identity == null || String.IsNullOrEmpty(identity.Principal) || (identity.Type != "phone" && identity.Type != "email"))
                    throw new Refusal("NotSupported", "sign-in by phone number or e-mail address only");
                if (identity.Type == "email")
                {
                    if (session.DeviceKey == null)
                        throw new Refusal("Unauthorized", "no device key (handshake) on this session");
                    var token = CommonUtils.ToWebSafeBase64(RandomNumberGenerator.GetBytes(12));
                    _EmailLinks[token] = Tuple.Create(new LDIdentity { Type = identity.Type, Principal = identity.Principal }, session.DeviceKey);
                    Print(String.Format("Confirmation link for {0}: http://127.0.0.1:{1}/confirm/{2}", identity.Principal, _IdpPort, token));
                    return null;
                }
                var pin = RandomNumberGenerator.GetInt32(10000).ToString("D4");
                _Pins[identity.Type + ":" + identity.Principal] = pin;
                Print("PIN for " + identity.Principal + ": " + pin);
                return null;
            });
            On<LDConfirmTokenRequest>((session, request) =>
            {
                var identity = request.Identity;
                string pin;
                if (identity == null || !_Pins.TryGetValue(identity.Type + ":" + identity.Principal, out pin) || pin != request.Token)
                    throw new Refusal("TokenInvalid", "not the PIN given for this identity");
                if (session.DeviceKey == null)
                    throw new Refusal("Unauthorized", "no device key (handshake) on this session");
                _Pins.Remove(identity.Type + ":" + identity.Principal);
                return new LDAccountDetailsResponse { AccountDetails = Details(Confirm(session.DeviceKey, identity)) };
            });
            On<LDCheckIdentityLinkedRequest>((session, request) =>
            {
                var account = AccountOf(session);
                return new LDAccountDetailsResponse { AccountDetails = account == null ? null : Details(State.Accounts[account]) };
            });
            On<LDUnlinkIdentityRequest>((session, request) =>
            {
                var account = AccountOf(session);
                if (account == null || request.Identity == null)
                    throw new Refusal("Unauthorized");
                State.Accounts[account].Identities.RemoveAll(i => i.Type == request.Identity.Type && i.Principal == request.Identity.Principal);
                Changed();
                return null;
            });
            // An ID the user chose, linked to the device's account unless another account has it.
            On<LDLinkOmletIdentityRequest>((session, request) =>
            {
                var account = AccountOf(session);
                var identity = request.Identity;
                if (account == null || identity == null || String.IsNullOrEmpty(identity.Principal))
                    throw new Refusal("Unauthorized");
                var holder = _Store.AccountByIdentity(identity.Type, identity.Principal);
                if (holder != null && holder.Id != account)
                    throw new Refusal("IdentityAlreadyExists", "another account has this ID");
                if (holder == null)
                {
                    State.Accounts[account].Identities.Add(new LDIdentity { Type = identity.Type, Principal = identity.Principal });
                    IdentityAdded(State.Accounts[account]);
                    // The ID is shown with the account's profile: its contacts' records carry it.
                    ProfileChanged(State.Accounts[account]);
                }
                return new LDAccountDetailsResponse { AccountDetails = Details(State.Accounts[account]) };
            });
            // Another device of the account, by its public key.
            On<LDAddDeviceRequest>((session, request) =>
            {
                State.Devices[Convert.ToBase64String(request.PublicKey)] = Me(session).Id;
                Changed();
                return null;
            });

            On<LDGetProfileDetailsRequest>((session, request) =>
            {
                var me = Me(session);
                return new LDGetProfileDetailsResponse
                {
                    ProfileDetails = new LDProfileDetails { Name = me.Name, ProfilePictureLink = me.PictureLink, ProfileDecryptedHash = me.PictureHash, Version = me.Version, HasAppTime = me.Created },
                };
            });
            On<LDGetOmletContactProfileRequest>((session, request) =>
            {
                Account account;
                var me = Me(session);
                if (request.RequestedAccount == null || !State.Accounts.TryGetValue(request.RequestedAccount, out account))
                    throw new Refusal("AccountNotFound", "no account " + request.RequestedAccount);
                return new LDGetOmletContactProfileResponse { ContactProfile = Profile(account, Known(me, account)) };
            });
            On<LDGetContactProfileRequest>((session, request) =>
            {
                var me = Me(session);
                var key = Store.HashKey(request.IdentityHash);
                var account = _Store.AccountByHash(key);
                if (account == null)
                    return new LDGetContactProfileResponse();
                var known = Known(me, account);
                var identity = IdentityFor(account, key);
                if (identity != null && !known.Any(i => i.Type == identity.Type && i.Principal == identity.Principal))
                    known.Add(identity);
                return new LDGetContactProfileResponse { Account = account.Id, ContactProfile = Profile(account, known) };
            });

            On<LDOverwriteContactRequest>((session, request) =>
            {
                if (request.ContactAccount != null && State.Accounts.ContainsKey(request.ContactAccount))
                    AddContact(Me(session), request.ContactAccount, null);
                return null;
            });
            // Each entry is a contact once it names an account, now or when one takes it.
            On<LDUploadAddressBookEntriesRequest>((session, request) =>
            {
                var me = Me(session);
                foreach (var hash in request.IdentityHashes ?? new List<LDIdentityHash>())
                {
                    if (hash == null || hash.Hash == null)
                        continue;
                    var key = Store.HashKey(hash);
                    var account = _Store.AccountByHash(key);
                    if (account != null)
                        AddContact(me, account.Id, IdentityFor(account, key));
                    else if (!me.AddressBook.Contains(key))
                        me.AddressBook.Add(key);
                }
                Changed();
                return null;
            });
            On<LDBlockContactRequest>((session, request) => SetBlocked(Me(session), request.ContactDetails == null ? null : request.ContactDetails.Account, true));
            On<LDUnblockContactRequest>((session, request) => SetBlocked(Me(session), request.ContactAccount, false));
            On<LDGetAddMeLinkRequest>((session, request) =>
            {
                var me = Me(session);
                if (me.AddMeToken == null)
                {
                    me.AddMeToken = CommonUtils.ToWebSafeBase64(RandomNumberGenerator.GetBytes(12));
                    Changed();
                }
                return Value(String.Format("omlet://addMe?t={0}&a={1}", Uri.EscapeDataString(me.AddMeToken), me.Id));
            });
            On<LDMutualAddContactByTokenRequest>((session, request) =>
            {
                var me = Me(session);
                var other = State.Accounts.Values.FirstOrDefault(a => a.AddMeToken != null && a.AddMeToken == request.Token && (request.Account == null || a.Id == request.Account));
                if (other == null)
                    throw new Refusal("TokenInvalid", "no account gave this link");
                AddContact(me, other.Id, null);
                AddContact(other, me.Id, null);
                return null;
            });
        }

        // The identity's account (signing in again), else the device's (adding an identity to
        // it), else a new one: the device is bound to it, and its sessions on the identity
        // provider are told.
        Account Confirm(byte[] deviceKey, LDIdentity identity)
        {
            var account = _Store.AccountByIdentity(identity.Type, identity.Principal);
            if (account == null)
            {
                string current;
                account = State.Devices.TryGetValue(Convert.ToBase64String(deviceKey), out current) ? State.Accounts[current] : NewAccount();
                account.Identities.Add(new LDIdentity { Type = identity.Type, Principal = identity.Principal });
                IdentityAdded(account);
            }
            State.Devices[Convert.ToBase64String(deviceKey)] = account.Id;
            Changed();
            foreach (var device in SessionsOfDevice(deviceKey))
                device.Push(new LDDeviceRegistrationStateChangedPush());
            return account;
        }

        // GET /confirm/<token> on the identity provider's port: the link of a confirmation
        // e-mail, opened. The address is confirmed for the device that asked, as a PIN confirms
        // a phone number.
        int ConfirmEmail(string token, out byte[] answer, out string type)
        {
            Tuple<LDIdentity, byte[]> link;
            type = "text/plain";
            if (!_EmailLinks.TryGetValue(token, out link))
            {
                answer = Encoding.UTF8.GetBytes("This link was used already, or never given.\n");
                return 404;
            }
            _EmailLinks.Remove(token);
            Confirm(link.Item2, link.Item1);
            answer = Encoding.UTF8.GetBytes(link.Item1.Principal + " is confirmed.\n");
            return 200;
        }

        Account NewAccount()
        {
            const string letters = "abcdefghijklmnopqrstuvwxyz0123456789";
            var id = new string(Enumerable.Range(0, 12).Select(i => letters[RandomNumberGenerator.GetInt32(letters.Length)]).ToArray());
            var account = new Account { Id = id, Version = 1, Created = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            State.Accounts[id] = account;
            Changed();
            return account;
        }

        static LDAccountDetails Details(Account account)
        {
            return new LDAccountDetails { Account = account.Id, Cluster = ClusterName, Identities = account.Identities.ToList(), CreationTime = account.Created };
        }

        static LDContactProfile Profile(Account account, List<LDIdentity> identities)
        {
            return new LDContactProfile
            {
                Name = account.Name,
                ProfilePictureLink = account.PictureLink,
                ProfileDecryptedHash = account.PictureHash,
                Version = account.Version,
                Identities = identities,
                HasAppTime = account.Created,
            };
        }

        // The identities of an account that another knows it by, and its ID, which it chose to be
        // found and shown by.
        static List<LDIdentity> Known(Account me, Account account)
        {
            Contact contact;
            var known = me.Contacts.TryGetValue(account.Id, out contact) ? contact.Identities.ToList() : new List<LDIdentity>();
            known.AddRange(account.Identities.Where(i => i.Type == "omlet" && !known.Any(k => k.Type == i.Type && k.Principal == i.Principal)));
            return known;
        }

        static LDIdentity IdentityFor(Account account, string hashKey)
        {
            return account.Identities.FirstOrDefault(i => Store.SameHash(Store.HashKey(i.Type, i.Principal), hashKey));
        }

        // An identity came to the account: the invitations and address-book entries that name it
        // now name the account.
        void IdentityAdded(Account account)
        {
            var keys = account.HashKeys().ToList();
            foreach (var other in State.Accounts.Values.Where(a => a != account).ToList())
            {
                foreach (var key in other.AddressBook.Where(k => keys.Any(mine => Store.SameHash(mine, k))).ToList())
                {
                    other.AddressBook.Remove(key);
                    AddContact(other, account.Id, IdentityFor(account, key));
                }
            }
            foreach (var feed in State.Feeds.Values.ToList())
            {
                foreach (var invitation in feed.Pending.Where(i => keys.Any(mine => Store.SameHash(mine, i.Hash))).ToList())
                {
                    feed.Pending.Remove(invitation);
                    AddMember(feed, account.Id, invitation.Adder);
                }
            }
            Changed();
        }

        void AddContact(Account owner, string account, LDIdentity identity)
        {
            if (account == owner.Id)
                return;
            Contact contact;
            if (!owner.Contacts.TryGetValue(account, out contact))
                owner.Contacts[account] = contact = new Contact();
            if (identity != null && !contact.Identities.Any(i => i.Type == identity.Type && i.Principal == identity.Principal))
                contact.Identities.Add(identity);
            WriteContact(owner, account);
        }

        object SetBlocked(Account owner, string account, bool blocked)
        {
            if (account == null || !State.Accounts.ContainsKey(account))
                throw new Refusal("AccountNotFound");
            AddContact(owner, account, null);
            owner.Contacts[account].Blocked = blocked;
            WriteContact(owner, account);
            return null;
        }

        // The contact's record in the owner's contacts feed, which the owner's devices read the
        // contact's name, picture, identities and blocked state from.
        void WriteContact(Account owner, string account)
        {
            var other = State.Accounts[account];
            var contact = owner.Contacts[account];
            var details = new LDContactDetails
            {
                Account = other.Id,
                Name = other.Name,
                ProfilePictureLink = other.PictureLink,
                ProfileDecryptedHash = other.PictureHash,
                Version = other.Version,
                Blocked = contact.Blocked,
                HasAppTime = other.Created,
                Identities = Known(owner, other),
            };
            var contacts = ControlFeed(owner.Id, LDFeed.CONTACTS);
            Write(contacts, new LDMessage
            {
                Id = new LDTypedId { Type = "!contact", Id = Encoding.UTF8.GetBytes(account) },
                Owner = owner.Id,
                Body = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(new { c = details })),
            });
        }

        // A new name or picture: the account's version moves on, and each record of it in
        // another's contacts is written again.
        void ProfileChanged(Account account)
        {
            account.Version++;
            foreach (var owner in State.Accounts.Values.Where(a => a.Contacts.ContainsKey(account.Id)).ToList())
                WriteContact(owner, account.Id);
            Changed();
        }

        // POST profile/update {Requester, Name, ThumbnailData}: the name and picture of the
        // requester's account (an account, or an identity of one). Like every post, answered 200:
        // the client's queue stops on a refusal.
        void UpdateProfile(byte[] body)
        {
            var update = JsonUtils.DeserializeObject<YJProfileUpdate>(body);
            Account account = null;
            if (update.Requester != null && !State.Accounts.TryGetValue(update.Requester, out account))
            {
                var split = update.Requester.IndexOf(':');
                if (split > 0)
                    account = _Store.AccountByHash(Store.HashKey(update.Requester.Substring(0, split), update.Requester.Substring(split + 1)));
            }
            if (account == null)
            {
                Print("profile/update names no account (Requester " + (update.Requester ?? "unset") + ")");
                return;
            }
            if (update.Name != null)
                account.Name = update.Name;
            if (update.Thumbnail != null)
            {
                account.PictureHash = _Store.WriteBlob(update.Thumbnail, "image/jpeg");
                account.PictureLink = BlobLink(account.PictureHash);
            }
            ProfileChanged(account);
        }
    }
}
