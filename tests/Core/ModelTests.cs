/*
 * Exercises the app's SQLite storage. One test opens two connections to the shared database at
 * once. The others use fresh files in a per-instance temp folder: they write feeds, members and
 * objects and read them back, and they turn a received text into its feed's latest object.
 * Database builds each file from only the tables a test names plus the app storage's own tables.
 * Each test then opens a storage context over a new connection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Core.App;
using Core.AppModel;
using Gartevia;
using SQLite;
using Xunit;
using Model = global::Core.Model;

namespace Tests.Core
{
    [Collection("AppHome")]
    public class ModelTests : IDisposable
    {
        /// <summary>
        /// A per-instance temp folder; xUnit builds one instance per test, so each test has its own
        /// folder, which Dispose deletes with its files.
        /// </summary>
        readonly string _Folder = Path.Combine(Path.GetTempPath(), "model-tests-" + Guid.NewGuid().ToString("N"));

        public ModelTests()
        {
            Directory.CreateDirectory(_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(_Folder, true);
        }

        // A database file made as the program makes its one database: the given Core.Model
        // tables (Core.Model's DatabaseHelpers makes them all), then the AppModel and Quadelia
        // ones the storage also reads.
        string Database(params Type[] tables)
        {
            // A random file name on each call, so one test can create several databases.
            var path = Path.Combine(_Folder, Guid.NewGuid().ToString("N") + ".db3");
            using (var db = new SQLiteConnection(path))
            {
                // With CreateFlags.None, tables are made exactly as their attributes declare, with
                // no implicit keys or indexes added.
                db.CreateTables(CreateFlags.None, tables);
                // The connection is disposed before the path is returned, so callers always open
                // the file anew.
                AppStorageContext.CreateTables(db);
            }
            return path;
        }

        [Fact]
        public async Task AWriteOnOneConnectionGoesThroughWhileAnotherReadsTheSameTable()
        {
            // The message processor and the screens each have their own connection to the one
            // database: the processor's write to the chats goes through while a screen reads them.
            await Model.DatabaseHelpers.DatabaseCreationTask;
            using (var reader = Model.DatabaseHelpers.Connect())
            using (var writer = Model.DatabaseHelpers.Connect())
            {
                // The reader holds an open transaction with a read on the feeds table while the
                // writer updates that table. The test passes only if the update returns without a
                // locking error.
                reader.BeginTransaction();
                reader.Query<Model.Feed>("SELECT * FROM " + Model.Feed.TABLE + " LIMIT 1");
                // Name is set to itself, so even a matching row keeps its data; the statement only
                // has to obtain write access.
                writer.Execute("UPDATE " + Model.Feed.TABLE + " SET Name = Name WHERE Id = ?", -1);
                // Rolled back, so the read transaction leaves nothing behind before the
                // connections are disposed.
                reader.Rollback();
            }
        }

        [Fact]
        public void AFeedItsMembersAndAnObjectAreReadBackFromTheFile()
        {
            var path = Database(typeof(Model.Feed), typeof(Model.Identity), typeof(Model.FeedMember), typeof(Model.DbObj));
            using (var storage = AppStorageContext.Create(new SQLiteConnection(path), true))
            {
                // The feed has its picture, so no default one is made for it.
                var feed = new Model.Feed { Identifier = "feed-1", Name = "Chat", ThumbnailHash = new byte[] { 7 } };
                storage.InsertObject(feed);
                var ann = new Model.Identity { Principal = "email:ann@example.com", Name = "Ann" };
                var bob = new Model.Identity { Principal = "email:bob@example.com", Name = "Bob" };
                storage.InsertObject(ann);
                storage.InsertObject(bob);
                // AddIdentityToFeed returns true when it adds a member. Repeating it for the same
                // identity returns false, and the later name list shows no duplicate member.
                Assert.True(storage.App.AddIdentityToFeed(ann, feed, 100));
                Assert.True(storage.App.AddIdentityToFeed(bob, feed, 100));
                Assert.False(storage.App.AddIdentityToFeed(bob, feed, 100));
                var obj = new Model.DbObj { FeedId = feed.Id, SenderId = ann.Id, Type = "text", Text = "hello", ServerTimestamp = 200 };
                storage.InsertObject(obj);
                // The feed points at its newest object by id and time; the conversation list reads
                // the latest text and sender through this link.
                feed.RenderableObjId = obj.Id;
                feed.RenderableTime = 200;
                storage.UpdateObject(feed);
            }

            // A second context on a new connection, so everything below is read back from the
            // file.
            using (var storage = AppStorageContext.Create(new SQLiteConnection(path), true))
            {
                var feed = storage.GetObjectByKey<Model.Feed>("feed-1");
                Assert.Equal("Chat", feed.Name);
                Assert.Equal(new[] { "Ann", "Bob" }, storage.App.IdentitiesForFeed(feed).Select(i => i.Name).OrderBy(n => n));
                // With long.MaxValue as the time bound, every object qualifies, and the single
                // object comes back.
                Assert.Equal("hello", Assert.Single(storage.App.ListObjBefore<Model.DbObj>(feed.Id, long.MaxValue, 0)).Text);
                // The conversation list shows the feed with its latest object and that object's sender.
                var row = Assert.Single(storage.App.ListFeedsWithPictures<AppStorageContext.FeedWithPictures>(10));
                Assert.Equal(feed.Id, row.FeedId);
                Assert.Equal("hello", row.LatestObjText);
                Assert.Equal("Ann", row.LatestSenderName);
            }
        }

        [Fact]
        public void AReceivedTextBecomesItsFeedsLatestObject()
        {
            var path = Database(typeof(Model.Feed), typeof(Model.MMessage), typeof(Model.DbObj), typeof(Model.Identity), typeof(Model.MDevice));
            using (var storage = AppStorageContext.Create(new SQLiteConnection(path), true))
            {
                var feed = new Model.Feed { Identifier = "feed-1", ThumbnailHash = new byte[] { 7 } };
                storage.InsertObject(feed);
                var reference = new Model.MMessage { FeedIdTypedId = new byte[] { 9 }, Timestamp = 5000 };
                storage.InsertObject(reference);
                // The wire timestamp is 5,000,000 and the asserted ServerTimestamp is 5000, so the
                // pipeline stores it divided by 1000.
                var msg = new LDMessage
                {
                    Id = new LDTypedId { Type = "text", Id = new byte[] { 1 } },
                    Timestamp = 5000000,
                    Owner = "ann",
                    Body = Encoding.UTF8.GetBytes("{\"text\":\"hi\"}"),
                };

                // The batch runs by hand in the pipeline's order: begin with a commit task,
                // process, end, complete the commit, then run the post-batch step.
                var processor = AppPipelineProvider.Instance.PersistentProcessor;
                var commit = new TaskCompletionSource<bool>();
                processor.BeginBatch(storage, commit.Task);
                processor.ProcessMessage(storage, feed, msg, reference);
                processor.EndBatch(storage);
                // The commit task is completed only after EndBatch and before PostBatch, as for a
                // batch whose transaction has committed.
                commit.SetResult(true);
                processor.PostBatch();

                // The object made from the message is found by the reference row's id.
                var obj = storage.GetObjectByKey<Model.DbObj>(reference.Id);
                Assert.Equal("hi", obj.Text);
                Assert.Equal(5000, obj.ServerTimestamp);
                Assert.Equal(obj.Id, storage.GetObjectById<Model.Feed>(feed.Id).RenderableObjId);
                // The sender identity is created from the message owner, with a scheme prefix on
                // the principal.
                Assert.Equal("gartevia:ann", storage.GetObjectById<Model.Identity>(obj.SenderId).Principal);
            }
        }
    }
}
