// The chat service stand-in's data: accounts, devices, feeds with their members, pending
// invitations and messages, contacts, published items, scores and nearby items, kept in one
// JSON file of the data folder (blobs beside it, one file a hash), written after each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Gartevia;
using Newtonsoft.Json;

namespace ChatServer
{
    public class Account
    {
        public string Id;
        public string Name;
        public string PictureLink;
        public byte[] PictureHash;
        public long Version;
        public long Created;
        public List<LDIdentity> Identities = new List<LDIdentity>();
        // Contacts by account; the identities of each that this account gave (an address-book
        // entry), and whether it is blocked.
        public Dictionary<string, Contact> Contacts = new Dictionary<string, Contact>();
        // Address-book entries that matched no account yet (type:base64 hash).
        public List<string> AddressBook = new List<string>();
        public string AddMeToken;
        public List<LDItemId> ProfileItems = new List<LDItemId>();
        public bool OptedInForChallenges;
        // Out of the direct chats that other apps' messages go to until the account joins them.
        public bool SmsOptOut = true;

        // The account's identity hashes as the client makes them (LDIdentityHash.Create): MD5 of
        // each identity's value, and of the account itself as a "gartevia" identity.
        public IEnumerable<string> HashKeys()
        {
            yield return Store.HashKey("gartevia", Id);
            foreach (var identity in Identities)
                yield return Store.HashKey(identity.Type, identity.Principal);
        }
    }

    public class Contact
    {
        public bool Blocked;
        public List<LDIdentity> Identities = new List<LDIdentity>();
    }

    public class FeedData
    {
        public LDFeed Feed;
        public List<string> Members = new List<string>();
        // Accounts removed from the feed, with the time of their removal.
        public Dictionary<string, long> Removed = new Dictionary<string, long>();
        public List<Invitation> Pending = new List<Invitation>();
        public long LastWrite;
        public string Name, ThumbnailLink, JoinPin;
        public byte[] ThumbnailHash;
        // In the order of their timestamps.
        public List<LDMessage> Messages = new List<LDMessage>();
    }

    public class Invitation
    {
        public string Hash;
        public string Adder;
    }

    public class NearbyItem
    {
        public string Account;
        // The feed and its metadata (place, broadcaster), as fetches give it.
        public LDNearbyItemContainer Item;
        public string Pin;
        public long? Radius;
    }

    public class State
    {
        public long LastTimestamp;
        public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        // Device public key (base64) to account.
        public Dictionary<string, string> Devices = new Dictionary<string, string>();
        // By the feed's JSON (LDFeed.Encoded), as the client keys its feeds.
        public Dictionary<string, FeedData> Feeds = new Dictionary<string, FeedData>();
        public Dictionary<string, string> BlobTypes = new Dictionary<string, string>();
        // Published items (sticker packs, apps) by LDItemId JSON.
        public Dictionary<string, LDItemInfoContainer> Items = new Dictionary<string, LDItemInfoContainer>();
        // Share-link grants to the items they give.
        public Dictionary<string, string> Grants = new Dictionary<string, string>();
        // Scores by game and scoreboard, then by account.
        public Dictionary<string, Dictionary<string, double>> Scores = new Dictionary<string, Dictionary<string, double>>();
        public Dictionary<string, NearbyItem> Nearby = new Dictionary<string, NearbyItem>();
        public string FeedbackAccount;
    }

    public class Store
    {
        readonly string _File;
        readonly string _Blobs;
        public readonly State State;

        public Store(string folder)
        {
            _File = Path.Combine(folder, "state.json");
            _Blobs = Path.Combine(folder, "blobs");
            Directory.CreateDirectory(_Blobs);
            State = File.Exists(_File) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(_File)) : new State();
        }

        public void Save()
        {
            File.WriteAllText(_File + ".new", JsonConvert.SerializeObject(State));
            File.Move(_File + ".new", _File, true);
        }

        // A server time in microseconds, later than every one given before.
        public long NextTimestamp()
        {
            State.LastTimestamp = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000, State.LastTimestamp + 1);
            return State.LastTimestamp;
        }

        public static string HashKey(string type, string value)
        {
            using (var md5 = MD5.Create())
                return HashKey(new LDIdentityHash { Type = type, Hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value)) });
        }

        public static string HashKey(LDIdentityHash hash)
        {
            return hash.Type + ":" + Convert.ToBase64String(hash.Hash);
        }

        // Whether an identity hash (type:hash) names the identity of another: the same, or one of
        // unknown kind with the same hash.
        public static bool SameHash(string identity, string key)
        {
            return identity == key || (key.StartsWith("unknown:") && identity.EndsWith(key.Substring(7)));
        }

        public Account AccountByHash(string key)
        {
            return State.Accounts.Values.FirstOrDefault(a => a.HashKeys().Any(k => SameHash(k, key)));
        }

        public Account AccountByIdentity(string type, string principal)
        {
            return State.Accounts.Values.FirstOrDefault(a => a.Identities.Any(i => i.Type == type && i.Principal == principal));
        }

        string BlobPath(byte[] hash)
        {
            return Path.Combine(_Blobs, Convert.ToHexString(hash));
        }

        public bool HasBlob(byte[] hash)
        {
            return File.Exists(BlobPath(hash));
        }

        public byte[] ReadBlob(byte[] hash)
        {
            return HasBlob(hash) ? File.ReadAllBytes(BlobPath(hash)) : null;
        }

        // Keeps the bytes under their MD5 hash, and answers it.
        public byte[] WriteBlob(byte[] data, string mimeType)
        {
            var hash = MD5.HashData(data);
            File.WriteAllBytes(BlobPath(hash), data);
            if (mimeType != null)
                State.BlobTypes[Convert.ToHexString(hash)] = mimeType;
            return hash;
        }
    }
}
