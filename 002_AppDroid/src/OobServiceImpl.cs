/*
 * Exposes out-of-band SMS-style messaging to other Android packages: it checks whether a sender
 * and recipients can reach each other, sends typed JSON payloads, marks conversations read and
 * reads or writes the SMS participation setting. Public entry points call Initialize, which waits
 * for database and app startup and records the calling package in a thread-static field; the
 * package is then checked against OSMContentProvider.Whitelisted. CheckMessagingAvailability is
 * the shared core. With network allowed, it asks the server for a direct feed and caches the
 * mapping in CachedDirectFeed rows. Offline, it resolves the feed only from those cached rows, so
 * a send needs an earlier successful lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.Model;
using Android.App;
using Android.Telephony;
using Application = Android.App.Application;
using BaseStorageContext = Core.Model.BaseStorageContext;
using System.Threading;
using Core;
using Core.Messaging;

namespace App.Droid
{
    public class OobServiceImpl : Zaldaria.Osm.OobServiceStub
    {
        /// <summary>
        /// Shared by every availability check. CancelAvailabilityChecks cancels it and swaps in a
        /// new source, so only checks that already captured the old source see the cancellation.
        /// </summary>
        private CancellationTokenSource _AvailabilityCheckCancellationSource = new CancellationTokenSource();

        /// <summary>
        /// These two flags live on the instance, not the thread, so the startup waits in Initialize
        /// are skipped after the first call that completes them.
        /// </summary>
        private bool _DatabaseInitialized;
        private bool _ServicesInitialized;
        /// <summary>
        /// Each binder call may come in on a different thread, so Initialize re-reads the caller on
        /// every call and the permission check right after it reads the value for the same thread.
        /// </summary>
        [ThreadStatic]
        private static string _CallingPackageId;

        public OobServiceImpl()
        {
        }

        /// <summary>
        /// Converts each string to a phone-number RawIdentity in input order. If any Create throws,
        /// the exception reaches the caller and no partial list is returned.
        /// </summary>
        private List<RawIdentity> getRawIdentities(params string[] identifiers)
        {
            var recipientIds = new List<RawIdentity>(identifiers.Length);
            foreach (var number in identifiers)
            {
                var rawIdentity = RawIdentity.Create(number, RawIdentity.IdentityType.PhoneNumber);
                recipientIds.Add(rawIdentity);
            }
            return recipientIds;
        }

        /// <summary>
        /// A null sender falls back to the first owned phone identity, and stays null if none is
        /// owned. The availability check runs offline (allowNetwork false), so without a cached
        /// feed the method returns false rather than contacting the server.
        /// </summary>
        public override bool SendMessage(string senderNumber, string[] recipientNumbers, string type, string jsonObj, string smsId, string jsonMeta)
        {
            if (senderNumber == null)
            {
                var myIds = IdentityUtils.OwnedIdentitiesOfType(RawIdentity.IdentityType.PhoneNumber);
                if (myIds.Count > 0)
                {
                    senderNumber = myIds[0].Value;
                }
            }
            // Must run before IsAppAllowedForSms, because it sets _CallingPackageId for this
            // thread.
            Initialize();
            if (!IsAppAllowedForSms(_CallingPackageId))
            {
                string msg = string.Format("Package {0} not allowed", _CallingPackageId);
                Logger.WriteLine(msg);
                Android.Runtime.AndroidEnvironment.RaiseThrowable(new Java.Lang.SecurityException(msg));
                return false;
            }

            Feed knownFeed;
			CheckMessagingAvailability(senderNumber, recipientNumbers, false, out knownFeed);
            if (knownFeed == null)
            {
                return false;
            }

            RawIdentity sender = null;
            try
            {
                sender = RawIdentity.Create(senderNumber, RawIdentity.IdentityType.PhoneNumber);
            }
            catch { }
            if (sender == null)
            {
                Logger.WriteLine("Bad senderId");
                return false;
            }
            IEnumerable<RawIdentity> recipientIdentities;
            try
            {
                recipientIdentities = getRawIdentities(recipientNumbers);
            }
            catch(Exception)
            {
                return false;
            }

            try
            {

                // The caller's object gets a "json" entry holding {"smsInfo": {"i": smsId, "m":
                // meta}} plus "ackRequested" true. If jsonObj already has either key,
                // Dictionary.Add throws and the catch below returns false.
                var data = JsonUtils.DeserializeObject<Dictionary<string, object>>(jsonObj);

                var json = new Dictionary<string, object>();
                var smsInfo = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(smsId))
                {
                    smsInfo.Add("i", smsId);
                }

                if (jsonMeta != null)
                {
                    var metaData = JsonUtils.DeserializeObject<Dictionary<string, object>>(jsonMeta);
                    smsInfo.Add("m", metaData);
                }

                json.Add("smsInfo", smsInfo);
                data.Add("json", json);
                data.Add("ackRequested", true);

                var sendable = Sendable.SendableForTypedDictionary(type, data, _CallingPackageId, null);
                (sendable.SendDirectAsync(sender, recipientIdentities, "s")).Wait();
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLine("Error sending oob sms {0}", e);
                return false;
            }
        }

        /// <summary>
        /// The enum is cast to its default numbering (Available 0 through RemoteUserOptedOut 7), so
        /// reordering OobMessagingStatus changes the integers callers receive.
        /// </summary>
        public override int IsMessagingAvailable(string sender, string[] recipients, bool allowNetwork)
        {
            Feed knownFeed;
            return (int)CheckMessagingAvailability(sender, recipients, allowNetwork, out knownFeed);
        }

        /// <summary>
        /// Returns a status and, only on success, the feed to post in. Cancellation is checked
        /// between the sender check, the local lookup and the network step. Example with two
        /// recipients: allHashes starts with this account, and if both recipients map to stored
        /// accounts it reaches 3 == 2 + 1, so the offline cache lookup at the end can run.
        /// </summary>
        private OobMessagingStatus CheckMessagingAvailability(string sender, string[] recipients, bool allowNetwork, out Feed feed)
        {
            if (sender == null)
            {
                var myIds = IdentityUtils.OwnedIdentitiesOfType(RawIdentity.IdentityType.PhoneNumber);
                if (myIds.Count > 0)
                {
                    sender = myIds[0].Value;
                }
            }
            feed = null;
            // Captured once so a concurrent CancelAvailabilityChecks, which replaces the field,
            // still cancels this check.
            var cancellationSource = _AvailabilityCheckCancellationSource;
            if (cancellationSource.IsCancellationRequested)
            {
                return OobMessagingStatus.LookupCancelled;
            }
            // This also runs Initialize and the package check, and it requires the sender to be an
            // owned identity.
            if (!IsIdentityAvailableForSending(sender))
            {
                return OobMessagingStatus.LocalUserNotAuthenticated;
            }

            RawIdentity senderIdentity;
            try
            {
                senderIdentity = RawIdentity.Create(sender, RawIdentity.IdentityType.PhoneNumber);
            }
            catch
            {
                return OobMessagingStatus.LocalUserNotAuthenticated;
            }

            if (cancellationSource.IsCancellationRequested)
            {
                return OobMessagingStatus.LookupCancelled;
            }
            var recipientLdIdentities = new List<Gartevia.LDIdentity>(recipients.Length);
            var allHashes = new List<string>(recipients.Length + 1);
            var unknownIds = new List<RawIdentity>();
            // The local account goes first, matching the server response, whose first account is
            // the local one.
            allHashes.Add(AppSupport.Shared.MyAccount);

            // Reads from shared storage are done while holding the storage object's lock.
            lock (Core.App.Shared.Storage)
            {
                foreach (var number in recipients)
                {
                    RawIdentity recipientIdentity;
                    try
                    {
                        recipientIdentity = RawIdentity.Create(number, RawIdentity.IdentityType.PhoneNumber);
                    }
                    catch
                    {
                        // One unparsable recipient fails the whole check.
                        return OobMessagingStatus.RemoteUserNotAvailable;
                    }

                    recipientLdIdentities.Add(Gartevia.LDIdentity.Create(recipientIdentity));

                    var recipientKey = recipientIdentity.ToString();
                    // Recipients with no stored Identity are not added to unknownIds, and no hash
                    // is added for them, so the count test at the end fails for them.
                    var added = Core.App.Shared.Storage.GetObjectByKey<Identity>(recipientKey);
                    if (added != null)
                    {
                        var account = Core.App.Shared.Storage.GetObjectById<MAccount>(added.AccountId);
                        if (account != null)
                        {
                            allHashes.Add(account.Account);
                        }
                        else
                        {
                            // We don't know this identity's account (aka MyAccount)
                            // It's possible we have the identity stored but not the account.
                            unknownIds.Add(recipientIdentity);
                        }
                    }
                }
            }

            if (cancellationSource.IsCancellationRequested)
            {
                return OobMessagingStatus.LookupCancelled;
            }

            // Any exception in this block, including failed waits and the account-count mismatch,
            // is logged at the end of the block and falls through to the cache lookup below.
            if (allowNetwork)
            {
                try
                {
                    // If we don't have an account for any recipients, try a
                    // phone-only contact query first. It may succeed if there's
                    // a network connection. We can't send anyway without network.
                    foreach (var recipientIdentity in unknownIds)
                    {
                        IdentityUtils.AddOrRefreshUnboundSingleIdentity(recipientIdentity)
                                     .Wait();
                        var recipientKey = recipientIdentity.ToString();
                        var added = Core.App.Shared.Storage.GetObjectByKey<Identity>(recipientKey);
                        if (added != null)
                        {
                            var account = Core.App.Shared.Storage.GetObjectById<MAccount>(added.AccountId);
                            if (account != null)
                            {
                                allHashes.Add(account.Account);
                            }
                        }
                    }

                    var req = new Gartevia.LDGetDirectFeedRequest
                    {
                        Sender = Gartevia.LDIdentity.Create(senderIdentity),
                        Recipients = recipientLdIdentities,
                        FeedKind = "s"
                    };
                    // Both .Result calls block this thread until the client is ready and the call
                    // returns.
                    var client = Pipeline.SharedInstance.Client.MsgClient.Result;
                    var resp = client.Call<Gartevia.LDGetDirectFeedResponse>(req).Result;
                    // Opt-outs are checked before unmapped numbers. If the sender's own identity
                    // is among the opt-outs the local user is blamed; otherwise the remote side
                    // is.
                    if (resp.OptOutIdentities != null)
                    {
                        Logger.WriteLine("SMS opt out: " + resp);
                        var senderAsString = req.Sender.ToRawIdentity().ToString();
                        foreach (var optOut in resp.OptOutIdentities)
                        {
                            if (optOut.ToRawIdentity().ToString() == senderAsString)
                            {
                                return OobMessagingStatus.LocalUserOptedOut;
                            }
                        }
                        return OobMessagingStatus.RemoteUserOptedOut;
                    }
                    else if (resp.UnmappedIdentities != null)
                    {
                        Logger.WriteLine("SMS unmapped numbers: " + resp);
                        return OobMessagingStatus.RemoteUserNotAvailable;
                    }

                    else
                    {
                        Feed foundFeed = null;
                        try
                        {
                            // Waited on, so foundFeed is set before it is copied to the out
                            // parameter.
                            Pipeline.SharedInstance.Client.MessageProcessor
                                .ProcessActionAsync((storage, commit) =>
                            {
                                // The server must return one account per recipient plus the local
                                // one. For example, 2 recipients need exactly 3 accounts.
                                if (resp.Accounts == null || resp.Accounts.Count != recipientLdIdentities.Count + 1)
                                {
                                    throw new Exception("Response accounts do not match request!");
                                }

                                // Walks recipients in request order, pairing recipient i with
                                // account i + 1.
                                var accountIter = 1; //1st entry is for local
                                foreach (var recipientLdIdentity in recipientLdIdentities)
                                {
                                    var accountHash = resp.Accounts[accountIter++];
                                    var recipientIdentity = recipientLdIdentity.ToRawIdentity();
                                    Core.App.ContactProcessor.AddOrUpdateIdentity((Core.AppModel.AppStorageContext)storage, commit, recipientIdentity, null, null, null, accountHash, false);
                                }

                                // The CachedDirectFeed row written below under this key is what
                                // the offline path near the end looks up.
                                var privateGroupKey = FeedUtils.MakeCanonicalFeedKey(resp.Accounts, "s").Encoded;
								// The server's feed key is tried first; a new feed is added under
								// the canonical key only when no feed exists under it.
								foundFeed = storage.GetObjectByKey<Feed>(resp.Feed.Encoded);
                                if (foundFeed == null)
                                {
                                    foundFeed = storage.Messaging.AddFeed(privateGroupKey);
                                }

                                var existing = storage.GetObjectByKey<CachedDirectFeed>(privateGroupKey);
                                if (existing != null)
                                {
                                    // Updates an existing cache row only when it points at a
                                    // different feed, which avoids a needless write.
                                    if (existing.FeedId != foundFeed.Id)
                                    {
                                        existing.FeedId = foundFeed.Id;
                                        storage.UpdateObject(existing);
                                    }
                                }
                                else
                                {
                                    storage.InsertObject(new CachedDirectFeed
                                    {
                                        CanonicalFeedKey = privateGroupKey,
                                        FeedId = foundFeed.Id
                                    });
                                }
                            }).Wait();
                        }
                        catch (Exception e)
                        {
                            Logger.WriteLine("Error updating cached feed {0}", e);
                            // Rethrown so the outer catch logs it and the method falls back to the
                            // cache.
                            throw e;
                        }
                        feed = foundFeed;
                    }
                    return OobMessagingStatus.Available;
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Failed to look up sms feed {0}", e);
                }
            }

            // Only when every recipient resolved to a stored account. One missing account means
            // the canonical key cannot be built.
            if (allHashes.Count == recipients.Length + 1)
            {
                lock (Core.App.Shared.Storage)
                {
                    var privateGroupKey = FeedUtils.MakeCanonicalFeedKey(allHashes, "s").Encoded;
                    var cachedFeed = Core.App.Shared.Storage.GetObjectByKey<CachedDirectFeed>(privateGroupKey);
                    if (cachedFeed != null)
                    {
                        // The cache row holds only the feed id, and the feed is loaded by that id.
                        feed = Core.App.Shared.Storage.GetObjectById<Feed>(cachedFeed.FeedId);
                        return OobMessagingStatus.Available;
                    }
                }
            }
            // With network allowed, reaching here means the lookup failed. Without network, the
            // caller is told to run a networked check.
            return allowNetwork ? OobMessagingStatus.NetworkException : OobMessagingStatus.RequiresNetworkTest;
        }

        public override void CancelAvailabilityChecks()
        {
            // Cancel first so in-flight checks holding the old source stop. The fresh source lets
            // later checks run.
            _AvailabilityCheckCancellationSource.Cancel();
            _AvailabilityCheckCancellationSource = new CancellationTokenSource();
        }

        public override bool IsIdentityAvailableForSending(string phoneNumber)
        {
            return IsIdentityAvailableLocally(phoneNumber, true);
        }

        public override bool SmsParticipation
        {
            get
            {
                lock (Core.App.Shared.Storage)
                {
                    // The setting defaults to true (opted out), so participation reads false until
                    // the setting is stored as false.
                    var optedOut = AppUtils.GetSetting(Core.App.Shared.Storage, "smsOptOut", true);
                    return !optedOut;
                }
            }
            set
            {
                OobUtils.SetSmsAvailability(value);
            }
        }

        /// <summary>
        /// Accepts a number only if it parses and a stored Identity exists for it.
        /// IsIdentityAvailableForSending passes true, which checks ownership. Otherwise the
        /// identity is accepted if HasAppDate is set.
        /// </summary>
        private bool IsIdentityAvailableLocally(string phoneNumber, bool requireOwned)
        {
            Initialize();
            if (!IsAppAllowedForSms(_CallingPackageId))
            {
                string msg = string.Format("Package {0} not allowed", _CallingPackageId);
                Logger.WriteLine(msg);
                OSMContentProvider.SuckyXamarinException(new Java.Lang.SecurityException(msg));
                return false;
            }
            RawIdentity senderIdentity = null;
            try
            {
                senderIdentity = RawIdentity.Create(phoneNumber, RawIdentity.IdentityType.PhoneNumber);
            }
            catch { }
            if (senderIdentity == null)
            {
                return false;
            }
            var senderKey = senderIdentity.ToString();
            // Storage.Locked runs the lookup under the storage lock, like the explicit lock blocks
            // elsewhere.
            var identity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(senderKey));
            if (identity == null)
                return false;
            if (requireOwned)
                return identity.Owned;
            return identity.HasAppDate != null;
        }

        /// <summary>
        /// Uses only the offline lookup. If no feed is found it logs, and the queued action then
        /// returns without doing anything. The returned task is not waited on here.
        /// </summary>
        public override void MarkConversationRead(string senderNumber, string[] recipientNumbers, long readTime)
        {
            Feed localFeed;
            CheckMessagingAvailability(senderNumber, recipientNumbers, false, out localFeed);
            if (localFeed == null)
            {
                Logger.WriteLine("Tried to mark conversation as 'read', but conversation not found!");
            }
            Pipeline.SharedInstance.Client.MessageProcessor
                .ProcessActionAsync((storage, commit) =>
            {
                if (localFeed == null)
                    return;
                if (localFeed.RenderableTime != null)
                {
                    // A read time past the latest renderable message is clamped. For example,
                    // readTime 500 with RenderableTime 300 becomes 300.
                    readTime = Math.Min(readTime, (long)localFeed.RenderableTime);
                }
                // The read marker is sent only when it moves forward past the stored last-read
                // time, or past the install time if none is stored.
                if (readTime > (localFeed.LastReadTime ?? AppSupport.InitialInstall))
                {
                    var lastRead = Sendable<ILastReadObj>.Create();
                    // The explicit id comes from this device's account bytes.
                    lastRead.ExplicitId = Encoding.UTF8.GetBytes(storage.Messaging.Device.Account);
                    lastRead.Obj.LastReadTime = readTime;
                    {
                        try
                        {
                            var rawSender = getRawIdentities(senderNumber)[0];
                            var recipients = getRawIdentities(recipientNumbers);
                            // The send is chained after the commit, so it runs once the storage
                            // changes are committed, and its exceptions are only logged as
                            // warnings.
                            commit.ContinueWith(t =>
                            {
                                lastRead.SendDirectAsync(rawSender, recipients, "s")
                                        .IgnoreExceptions(warnEx: true);
                            });
                        }
                        catch (Exception e)
                        {
                            Logger.WriteLine("Failed to mark read {0}", e);
                        }
                    }
                }
                ((Core.AppModel.AppStorageContext)storage).App.ResetUnreadCount(localFeed.Id, readTime, 0);
            });
        }

        private bool IsAppAllowedForSms(string pkg)
        {
            return OSMContentProvider.Whitelisted(pkg);
        }

        /// <summary>
        /// Blocks on database creation and, when startServices is true, on app startup, both only
        /// until their flags are set. The calling package is refreshed on every call.
        /// </summary>
        private void Initialize(bool startServices = true)
        {
            if (!_DatabaseInitialized)
            {
                DatabaseHelpers.DatabaseCreationTask.Wait();
                _DatabaseInitialized = true;
            }
            _CallingPackageId = OSMContentProvider.GetCallingActivityId(Application.Context);
            if (startServices && !_ServicesInitialized)
            {
                AppSupport.StartupApplicationTask.Wait();
                if (AppSupport.Shared.HasIdentifiedUser)
                {
                }
                _ServicesInitialized = true;
            }
        }

        /// <summary>
        /// Results of an availability check. The int value of each member is returned to callers by
        /// IsMessagingAvailable.
        /// </summary>
        public enum OobMessagingStatus
        {
            Available,
            LookupCancelled,
            RequiresNetworkTest,
            NetworkException,
            LocalUserNotAuthenticated,
            LocalUserOptedOut,
            RemoteUserNotAvailable,
            RemoteUserOptedOut,
        }
    }
}
