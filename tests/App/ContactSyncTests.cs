/*
 * Checks the contact sync adapter through the "contactsync" preferences: each test turns on
 * account sync and then polls until lastSyncTime is at least a time taken earlier. The last test
 * points APP_CONTACTS at a one-line address book and feeds in a contact record whose email matches
 * that book. It then expects exactly one raw contact carrying the record's source id.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Android.Provider;
using App.Droid.ContactSyncAdapter;
using Core;
using Core.Messaging;
using Gartevia;
using Xunit;

namespace Tests.App
{
    [Collection("App")]
    public class ContactSyncTests
    {
        [Fact]
        public void TheContactsAccountSignUpTurnsOnIsSyncedByTheContactSyncAdapter()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                // The time is taken before sync is turned on, so a lastSyncTime at or after it
                // must come from a sync started by this test.
                var before = CommonUtils.CurrentTimeMillis();

                AuthenticationService.EnableAccountSync(host.Context);

                // -1 stands in for a lastSyncTime that has never been written, so the wait keeps
                // polling until a sync has stored a time.
                host.RunUntil(() => AppPreferences.Load("contactsync").Get("lastSyncTime", -1L) >= before);
            }
        }

        [Fact]
        public void TheSystemsPeriodicSyncRunsTheContactSyncAdapterOfTheAccountSetToSyncAutomatically()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                AuthenticationService.EnableAccountSync(host.Context);
                // The first sync must finish before the time is taken. Otherwise the sync started
                // by EnableAccountSync could satisfy the later check instead of the "sync"
                // command.
                host.RunUntil(() => AppPreferences.Load("contactsync").Get("lastSyncTime", -1L) > 0);
                var before = CommonUtils.CurrentTimeMillis();

                // The host's "sync" command runs another sync pass, the kind the system's periodic
                // sync would start.
                host.Input("sync");

                host.RunUntil(() => AppPreferences.Load("contactsync").Get("lastSyncTime", -1L) >= before);
            }
        }

        [Fact]
        public void TheSyncWritesAFriendTheServiceKnowsByAnAddressOfTheAddressBook()
        {
            // The book file holds one "name,email" line. APP_CONTACTS points at it only for the
            // length of this test.
            var book = Path.GetTempFileName();
            File.WriteAllText(book, "Dee Book,dee.book@example.com\n");
            Environment.SetEnvironmentVariable("APP_CONTACTS", book);
            try
            {
                using (var host = new AppHost())
                {
                    SignedIn.Ensure(host);
                    AuthenticationService.EnableAccountSync(host.Context);
                    host.RunUntil(() => AppPreferences.Load("contactsync").Get("lastSyncTime", -1L) > 0);
                    // ImportContacts runs on a worker task, and host.Wait blocks until the import
                    // is done, so the book is loaded before the record arrives.
                    host.Wait(Task.Run(() => ContactManager.Instance.ImportContacts(true)));
                    // The service's record of the contact whose address the book holds.
                    host.Wait(Pipeline.SharedInstance.Client.MessageProcessor.ProcessLiveReceived(new LDMessage
                    {
                        Feed = SignedIn.StoreChat(host, "Contacts").DecodedFeed,
                        Id = new LDTypedId { Type = "!contact", Id = Encoding.UTF8.GetBytes("dee-account") },
                        Timestamp = JavaMilliTime.Now * 1000,
                        Owner = SignedIn.Account,
                        Body = Encoding.UTF8.GetBytes("{\"c\":{\"a\":\"dee-account\",\"n\":\"Dee Park\",\"v\":1,\"b\":false,\"t\":1,\"i\":[{\"t\":\"email\",\"p\":\"dee.book@example.com\"}]}}"),
                    }));

                    host.Input("sync");

                    host.RunUntil(() =>
                    {
                        // A count of exactly 1 for sourceid "gartevia:dee-account" means the
                        // contact was written once and not duplicated. The cursor is closed before
                        // the count is returned.
                        var written = host.Context.ContentResolver.Query(ContactsContract.RawContacts.ContentUri, null, "sourceid=?", new[] { "gartevia:dee-account" }, null);
                        var count = written.Count;
                        written.Close();
                        return count == 1;
                    });
                }
            }
            finally
            {
                // This runs even when the test fails, so APP_CONTACTS does not stay set for the
                // tests that run after it.
                Environment.SetEnvironmentVariable("APP_CONTACTS", null);
            }
        }
    }
}
