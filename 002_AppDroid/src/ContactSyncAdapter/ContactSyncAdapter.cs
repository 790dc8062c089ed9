/*
 * Mirrors selected app contacts into the Android contacts provider as raw contacts under the fixed
 * account type. OnPerformSync waits for the database, opens a storage context and runs
 * DoSyncWithStorage. A flag guarded by a lock keeps that method from running twice at once. It
 * lists the identities changed since the stored lastSyncTime, and for each eligible identity
 * SyncContact queues ContentProviderOperations into the shared _OperationList. Those operations
 * delete any earlier raw contact with the same source id, then insert a new raw contact and data
 * rows that back-reference it. SaveOperationBatch applies the list and clears it whenever it grows
 * past MaxBatchSize, and once more at the end. A cancel stops the loop between contacts and leaves
 * lastSyncTime unchanged, so the next run lists the same window again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Accounts;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Core;
using Core.Model;
using Vernacular;
using Uri = Android.Net.Uri;

namespace App.Droid.ContactSyncAdapter {
    class ContactSyncAdapter : AbstractThreadedSyncAdapter {
        /// <summary>
        /// Gates the stopwatch and the timing output; _Sw is created only when this is set.
        /// </summary>
        readonly bool DebugTiming;

        Stopwatch _Sw;
        /// <summary>
        /// _Running is read and written only under this lock, so an overlapping call returns at
        /// once instead of sharing _OperationList and the selection-argument arrays.
        /// </summary>
        readonly object _SyncLock = new object();
        bool _Running;
        /// <summary>
        /// The list is flushed only after it exceeds this size and only between contacts, so one
        /// batch can hold more than 11 operations. One contact adds up to eight: a delete, the raw
        /// contact, the name, a photo, two profile rows, an email and a phone.
        /// </summary>
        const int MaxBatchSize = 10;
        readonly List<ContentProviderOperation> _OperationList = new List<ContentProviderOperation>();
        /// <summary>
        /// Holds the AccountId values already synced in this run, so several identities linked to
        /// one account produce a single raw contact. It is cleared at the end of each run.
        /// </summary>
        readonly HashSet<long> _PreviouslyLinkedTokens = new HashSet<long>();
        /// <summary>
        /// Replaced at the start of each OnPerformSync, so the cancel overrides act on the current
        /// run.
        /// </summary>
        CancellationTokenSource _CancellationTokenSource = new CancellationTokenSource();

        readonly string[] _ContactProjection = new[] {ContactsContract.Data.InterfaceConsts.Data1};
        readonly string _ContactSelection = ContactsContract.Data.InterfaceConsts.ContactId + "=? AND " + ContactsContract.Data.InterfaceConsts.Mimetype + "=?";
        /// <summary>
        /// Overwritten before each GetFirstDataValueWithType query.
        /// </summary>
        readonly string[] _ContactSelectionArgs = new string[2];

        readonly string[] _ExistingAccountProjection = new[] {ContactsContract.Data.InterfaceConsts.RawContactId};
        /// <summary>
        /// Matches data rows whose raw contact has the fixed account type and a given source id,
        /// that is, a raw contact this adapter wrote earlier.
        /// </summary>
        readonly string _ExistingAccountSelection = ContactsContract.RawContacts.InterfaceConsts.AccountType + "=? AND " + ContactsContract.RawContacts.InterfaceConsts.SourceId + "=?";
        readonly string[] _ExistingAccountSelectionArgs = new string[2];

        public ContactSyncAdapter(Context context, bool autoInitialize) : base(context, autoInitialize) {
        }

        public override void OnPerformSync(Account account, Bundle extras, string authority,
                                           ContentProviderClient provider, SyncResult syncResult)
        {
            // A new source keeps a cancel from an earlier run from stopping this one.
            _CancellationTokenSource = new CancellationTokenSource();
            DatabaseHelpers.DatabaseCreationTask.Wait();
            using (var storage = Core.App.AppPipelineProvider.Instance.CreateStorageContext(null))
            {
                DoSyncWithStorage(storage);
            }
        }

        void DoSyncWithStorage(Core.AppModel.AppStorageContext storage)
        {
            // The check and the set happen under one lock, so only one caller can pass.
            lock (_SyncLock) {
                if (_Running)
                    return;
                _Running = true;
            }
            try {
            AppSupport.StartupApplicationTask.Wait();

            if (DebugTiming) {
                _Sw = new Stopwatch();
                _Sw.Start();
            }
            if (DebugTiming)
                Console.WriteLine("%%% SyncAdapter running! ");
            if (DebugTiming)
                Console.WriteLine("%%% SyncAdapter created storage context in " + _Sw.ElapsedMilliseconds);

            var prefs = AppPreferences.Load("contactsync");
            // -1 when no sync has been recorded; it is the lower bound passed to
            // ListContactsToSync.
            long lastSync = prefs.Get("lastSyncTime", -1L);
            // Taken before the contacts are listed, so changes made while the sync runs are picked
            // up again by the next run.
            long mostRecentSync = CommonUtils.CurrentTimeMillis();

            Identity[] contactsToSync;
            ContactSyncOptions syncOptions;
            // If the preference is missing or cannot be parsed, TryParse leaves the enum's default
            // value.
            Enum.TryParse<ContactSyncOptions>(AppPreferences.Load().Get<string>("ContactSync", null), out syncOptions);
            if (syncOptions != ContactSyncOptions.NONE) {
                contactsToSync = (from c in storage.App.ListContactsToSync<Identity>(lastSync) select c).ToArray();
            }
            else {
                Console.WriteLine("### No Contact Sync");
                contactsToSync = new Identity[0];
            }

            if (DebugTiming)
                Console.WriteLine("%%% SyncAdapter got contacts to sync in " + _Sw.ElapsedMilliseconds);
            Console.WriteLine("&#&#&# Contacts to Sync Count: {0}", contactsToSync.Length);

            if (contactsToSync.Length > 0) {
                if (DebugTiming)
                    Console.WriteLine("%%% SyncAdapter Getting rawContactIds at " + _Sw.ElapsedMilliseconds);

                if (DebugTiming)
                    Console.WriteLine("%%% SyncAdapter Got rawContactIds in " + _Sw.ElapsedMilliseconds);

                foreach (var contact in contactsToSync) {
                    if (_CancellationTokenSource.IsCancellationRequested)
                        break;
                    // Only email, phone and Facebook principals get a device contact; every other
                    // type is skipped.
                    switch (contact.ParsedPrincipal.Type) {
                        case RawIdentity.IdentityType.Email:
                        case RawIdentity.IdentityType.PhoneNumber:
                        case RawIdentity.IdentityType.Facebook:
                            break;
                        default:
                            continue;
                    }

                    if (_PreviouslyLinkedTokens.Contains(contact.AccountId))
                        continue;

                    if (DebugTiming)
                        Console.WriteLine("%%%%%% Syncing {0} @ {1}", contact.Name, contact.ModifiedTimestamp);
                    SyncContact(storage, contact.Id);
                    _PreviouslyLinkedTokens.Add(contact.AccountId);

                    // Flushing only between contacts keeps each contact's raw-contact insert and
                    // its back-referencing data rows in the same batch.
                    if (_OperationList.Count > MaxBatchSize) {
                        SaveOperationBatch();
                    }
                }
                //save any leftover partial batch
                SaveOperationBatch();
            }

            if (DebugTiming)
                Console.WriteLine("%%% SyncAdapter updated {0} contacts in {1}", contactsToSync.Length, _Sw.ElapsedMilliseconds);
            _PreviouslyLinkedTokens.Clear();

            // A cancelled run does not advance lastSyncTime.
            if (!_CancellationTokenSource.IsCancellationRequested) {
                var editor = AppPreferences.Load("contactsync").Edit();
                editor.Set("lastSyncTime", mostRecentSync);
                editor.Save();
            }

            if (DebugTiming)
                Console.WriteLine("%%% SyncAdapter done in " + _Sw.ElapsedMilliseconds);
            }
            finally {
                // Runs even if the sync throws, so later syncs are not locked out.
                lock (_SyncLock) {
                    _Running = false;
                }
            }
        }

        void SaveOperationBatch()
        {
            // The list is cleared whether ApplyBatch succeeds or throws. The next batch therefore
            // starts at index 0, which the back-reference indices in SyncContact rely on.
            if (_OperationList.Count > 0) {
                if (DebugTiming)
                    Console.WriteLine("%%% SyncAdapter writing batch of size {0} at {1}", _OperationList.Count, _Sw.ElapsedMilliseconds);
                try {

                    //apply batch...
                    Context.ContentResolver.ApplyBatch(ContactsContract.Authority, _OperationList);
                }
                catch (Exception e) {
                    Logger.WriteLine("Exception: {0}", e);
                }
                finally {
                    _OperationList.Clear();
                    if (DebugTiming)
                        Console.WriteLine("%%% SyncAdapter finished writing batch at {0}", _Sw.ElapsedMilliseconds);
                }
            }
        }

        /// <summary>
        /// Loads the identity, its MAccount and the master identity in one transaction; if any of
        /// them is missing, it logs and returns without queuing anything. Otherwise it queues
        /// operations to replace the raw contact keyed by the master principal.
        /// </summary>
        void SyncContact(Core.AppModel.AppStorageContext storage, long identityId)
        {
            var operationList = _OperationList;

            //get account name
            Identity contact;
            MAccount master;
            Identity accountIdentity;
            try {
                storage.DatabaseConnection.BeginTransaction();
                contact = storage.GetObjectById<Identity>(identityId);
                if (contact == null) {
                    Logger.WriteLine("Contact removed during SyncAdapter sync!");
                    return;
                }
                master = storage.GetObjectById<MAccount>(contact.AccountId);
                if (master == null) {
                    Logger.WriteLine("No identityLink for contact in sync adapter!");
                    return;
                }
                accountIdentity = storage.GetObjectById<Identity>(master.MasterIdentity);
                if (accountIdentity == null) {
                    Logger.WriteLine("No master identity for contact in sync adapter!");
                    return;
                }
            }
            finally {
                // Runs on the early returns too, so the transaction is always closed.
                storage.DatabaseConnection.Commit();
            }

            // The master identity's principal is used as the raw contact's SourceId, which is what
            // the existing-contact query matches on.
            var accountIdName = accountIdentity.Principal;
            var resolver = Android.App.Application.Context.ContentResolver;

            ContentProviderOperation.Builder builder;
            Uri dataUri = ContactsContract.Data.ContentUri.BuildUpon()
                .AppendQueryParameter(ContactsContract.CallerIsSyncadapter, "true")
                .Build();
            Uri rawUri = ContactsContract.RawContacts.ContentUri.BuildUpon()
                .AppendQueryParameter(ContactsContract.CallerIsSyncadapter, "true")
                .Build();

            _ExistingAccountSelectionArgs[0] = "us.zaldaria.elvora.contacts";
            _ExistingAccountSelectionArgs[1] = accountIdName;
            var existingCur = resolver.Query(ContactsContract.Data.ContentUri,
                 _ExistingAccountProjection,
                 _ExistingAccountSelection,
                 _ExistingAccountSelectionArgs, null);
            // A null cursor is treated as denied access, and nothing is queued.
            if (existingCur == null) {
                Logger.WriteLine("Denied access to Contacts database!");
                return;
            }
            try {
                // Only the first match is queued for deletion, by its raw contact id.
                if (existingCur.MoveToNext()) {
                    if (DebugTiming)
                        Console.WriteLine("%%% Rebuilding raw contact for {0}", contact.Name);

                    //delete the existing raw contact so it can be added again
                    string selection = string.Format("{0}=?", ContactsContract.RawContacts.InterfaceConsts.Id);
                    builder = ContentProviderOperation.NewDelete(rawUri)
                        .WithSelection(selection, new[] {
                            existingCur.GetString(0),
                        });
                    operationList.Add(builder.Build());
                }
            }
            finally {
                existingCur.Close();
            }

            string contactId = null;
            // AddressBookIdentifier is used as a lookup key; contactId stays null when no device
            // contact resolves from it.
            var contactUri = Uri.WithAppendedPath(ContactsContract.Contacts.ContentLookupUri,
                                                  contact.AddressBookIdentifier);
            var localContactUri = ContactsContract.Contacts.LookupContact(Android.App.Application.Context.ContentResolver,
                                                                          contactUri);
            if (localContactUri != null) {
                contactId = localContactUri.LastPathSegment;
            }

            // The delete is already queued, so an identity without a usable name loses its old raw
            // contact and gets no new one.
            if (!HasName(contact))
                return;

            //add our contact data
            var rawContactInsertIndex = operationList.Count;

            // The address-book name is preferred; contact.Name is used only when that is null or
            // empty.
            var displayName = string.IsNullOrEmpty(contact.AddressBookName) ? contact.Name : contact.AddressBookName;
            if (DebugTiming)
                Console.WriteLine("%%% Inserting raw contact for {0} / {1}", contact.Name, contact.Principal);
            // This insert sits at rawContactInsertIndex, the list count before it was added. For
            // example, with three operations already queued it is index 3, and every data row
            // below back-references index 3 for its RawContactId.
            builder = ContentProviderOperation.NewInsert(rawUri)
                .WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountName, "Elvora")
                .WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountType, "us.zaldaria.elvora.contacts")
                .WithValue(ContactsContract.RawContacts.InterfaceConsts.SourceId, accountIdName);
            _OperationList.Add(builder.Build());

            builder = ContentProviderOperation.NewInsert(dataUri)
                .WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, rawContactInsertIndex)
                .WithValue(ContactsContract.Data.InterfaceConsts.Mimetype,
                           ContactsContract.CommonDataKinds.StructuredName.ContentItemType)
                .WithValue(ContactsContract.CommonDataKinds.StructuredName.DisplayName, displayName);
            _OperationList.Add(builder.Build());

            // Data15 holds the photo bytes. Result blocks on the blob path lookup, and any failure
            // only drops the photo row.
            if (contact.ThumbnailHash != null) {
                try {
                    var path = AppSupport.Shared.GetBlobPath(null, contact.ThumbnailHash, true).Result;
                    var bytes = CommonUtils.ReadAsByteArray(new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read));
                    builder = ContentProviderOperation.NewInsert(dataUri)
                        .WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, rawContactInsertIndex)
                        .WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.Photo.ContentItemType)
                        .WithValue(ContactsContract.Data.InterfaceConsts.Data15, bytes);
                    _OperationList.Add(builder.Build());
                }
                catch (Exception) {
                }
            }

            // display message
            builder = ContentProviderOperation.NewInsert(dataUri);
            // The two rows with the custom mimetype differ only in their label and in Data11,
            // which is "chat" here and "profile" below. Data12 carries the source id.
            builder.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, rawContactInsertIndex)
                .WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, "vnd.android.cursor.item/omletcontacts.profile")
                .WithValue(ContactsContract.Data.InterfaceConsts.Data2, Catalog.GetString("Elvora"))
                .WithValue(ContactsContract.Data.InterfaceConsts.Data3, Catalog.GetString("Chat now"))
                .WithValue(ContactsContract.Data.InterfaceConsts.Data11, "chat")
                .WithValue(ContactsContract.Data.InterfaceConsts.Data12, accountIdName);
            _OperationList.Add(builder.Build());

            // view profile
            builder = ContentProviderOperation.NewInsert(dataUri);
            builder.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, rawContactInsertIndex)
                .WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, "vnd.android.cursor.item/omletcontacts.profile")
                .WithValue(ContactsContract.Data.InterfaceConsts.Data2, Catalog.GetString("Elvora"))
                .WithValue(ContactsContract.Data.InterfaceConsts.Data3, Catalog.GetString("View profile"))
                .WithValue(ContactsContract.Data.InterfaceConsts.Data11, "profile")
                .WithValue(ContactsContract.Data.InterfaceConsts.Data12, accountIdName);
            _OperationList.Add(builder.Build());

            // Keyed by mime type, so at most one email row and one phone row are added; the first
            // of each in LinkedIdentities order wins.
            var alreadyAdded = new HashSet<string>();
            //email and phone
            foreach (var str in master.LinkedIdentities) {

                string type = null, inxMod = null, data = null;
                var raw = RawIdentity.Parse(str);
                if (raw.Type == RawIdentity.IdentityType.Email) {
                    type = ContactsContract.CommonDataKinds.Email.ContentItemType;
                    inxMod = ContactsContract.Data.InterfaceConsts.Data1;
                    data = raw.Value;
                }
                else if (raw.Type == RawIdentity.IdentityType.PhoneNumber) {
                    type = ContactsContract.CommonDataKinds.Phone.ContentItemType;
                    inxMod = ContactsContract.Data.InterfaceConsts.Data1;
                    // When a device contact was found, the first phone value already stored for it
                    // is used in place of the raw number.
                    if (contactId == null) {
                        data = raw.Value; //use raw
                    }
                    else {
                        //find normalized version of phone number
                        data = GetFirstDataValueWithType(resolver, contactId, type);
                        if (data == null) {
                            data = raw.Value; //use raw
                        }
                    }
                }

                // Identity types other than email and phone leave type null and add nothing.
                if (type != null && !alreadyAdded.Contains(type)) {
                    if (DebugTiming)
                        Console.WriteLine("%%% --- Adding data entry {0}", data);
                    builder = ContentProviderOperation.NewInsert(dataUri)
                        .WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, rawContactInsertIndex)
                        .WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, type)
                        .WithValue(inxMod, data);
                    _OperationList.Add(builder.Build());
                    alreadyAdded.Add(type); //only add phone/email once..
                }
            }
        }

        bool HasName(Identity identity)
        {
            if (string.IsNullOrEmpty(identity.Name))
                return false;
            if (string.Equals(identity.ParsedPrincipal.Value, identity.Name, StringComparison.OrdinalIgnoreCase))
                return false;
            return true;
        }

        /**
         * Returns the first data value of the given mime type for the given contact ID
         */
        string GetFirstDataValueWithType(ContentResolver contentResolver, string contactId, string mimeType)
        {
            // Returns the Data1 column of the first row of the given type for the contact, or null
            // when no row exists.
            _ContactSelectionArgs[0] = contactId;
            _ContactSelectionArgs[1] = mimeType;
            var cursor = contentResolver.Query(ContactsContract.Data.ContentUri,
                                               _ContactProjection,
                                               _ContactSelection,
                                               _ContactSelectionArgs, null);
            try {
                if (cursor.MoveToFirst()) {
                    return cursor.GetString(0);
                }
            }
            finally {
                cursor.Close();
            }
            return null;
        }

        public override void OnSyncCanceled()
        {
            // The cancel is observed only between contacts, so the contact being processed still
            // finishes.
            _CancellationTokenSource.Cancel();
        }

        public override void OnSyncCanceled(Java.Lang.Thread thread)
        {
            _CancellationTokenSource.Cancel();
        }
    }
}
