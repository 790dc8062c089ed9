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

namespace Tests.Core
{
    public class ModelTests : IDisposable
    {
        readonly string _Folder = Path.Combine(Path.GetTempPath(), "model-tests-" + Guid.NewGuid().ToString("N"));

        public ModelTests()
        {
            Directory.CreateDirectory(_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(_Folder, true);
        }

        // A database file with the tables of the given model classes.
        string Database(params Type[] tables)
        {
            var path = Path.Combine(_Folder, Guid.NewGuid().ToString("N") + ".db3");
            using (var db = new SQLiteConnection(path))
                db.CreateTables(CreateFlags.None, tables);
            return path;
        }

        [Fact]
        public void AFeedItsMembersAndAnObjectAreReadBackFromTheFile()
        {
            var path = Database(typeof(Feed), typeof(Identity), typeof(FeedMember), typeof(DbObj));
            using (var storage = AppStorageContext.Create(new SQLiteConnection(path), true))
            {
                var feed = new Feed { Identifier = "feed-1", Name = "Chat" };
                storage.InsertObject(feed);
                var ann = new Identity { Principal = "email:ann@example.com", Name = "Ann" };
                var bob = new Identity { Principal = "email:bob@example.com", Name = "Bob" };
                storage.InsertObject(ann);
                storage.InsertObject(bob);
                Assert.True(storage.App.AddIdentityToFeed(ann, feed, 100));
                Assert.True(storage.App.AddIdentityToFeed(bob, feed, 100));
                Assert.False(storage.App.AddIdentityToFeed(bob, feed, 100));
                storage.InsertObject(new DbObj { FeedId = feed.Id, SenderId = ann.Id, Type = "text", Text = "hello", ServerTimestamp = 200, UniversalId = new byte[] { 1, 2, 3 } });
            }

            using (var storage = AppStorageContext.Create(new SQLiteConnection(path), true))
            {
                var feed = storage.GetObjectByKey<Feed>("feed-1");
                Assert.Equal("Chat", feed.Name);
                Assert.Equal(new[] { "Ann", "Bob" }, storage.App.IdentitiesForFeed(feed).Select(i => i.Name).OrderBy(n => n));
                var obj = Assert.Single(storage.App.ListObjBefore<DbObj>(feed.Id, long.MaxValue, 0));
                Assert.Equal("hello", obj.Text);
                Assert.Equal(obj.Id, storage.GetObjectByKey<DbObj>(new byte[] { 1, 2, 3 }).Id);
            }
        }

        [Fact]
        public void AReceivedTextBecomesItsFeedsLatestObject()
        {
            // The pipeline's processors keep the Gartevia-side objects (Core.Model).
            var path = Database(typeof(global::Core.Model.Feed), typeof(global::Core.Model.MMessage), typeof(global::Core.Model.DbObj), typeof(global::Core.Model.Identity));
            using (var storage = AppStorageContext.Create(new SQLiteConnection(path), true))
            {
                var feed = new global::Core.Model.Feed { Identifier = "feed-1" };
                storage.InsertObject(feed);
                var reference = new global::Core.Model.MMessage { FeedIdTypedId = new byte[] { 9 }, Timestamp = 5000 };
                storage.InsertObject(reference);
                var msg = new LDMessage
                {
                    Id = new LDTypedId { Type = "text", Id = new byte[] { 1 } },
                    Timestamp = 5000000,
                    Owner = "ann",
                    Body = Encoding.UTF8.GetBytes("{\"text\":\"hi\"}"),
                };

                var processor = AppPipelineProvider.Instance.PersistentProcessor;
                var commit = new TaskCompletionSource<bool>();
                processor.BeginBatch(storage, commit.Task);
                processor.ProcessMessage(storage, feed, msg, reference);
                processor.EndBatch(storage);
                commit.SetResult(true);
                processor.PostBatch();

                var obj = storage.GetObjectByKey<global::Core.Model.DbObj>(reference.Id);
                Assert.Equal("hi", obj.Text);
                Assert.Equal(5000, obj.ServerTimestamp);
                Assert.Equal(obj.Id, storage.GetObjectById<global::Core.Model.Feed>(feed.Id).RenderableObjId);
                Assert.Equal("gartevia:ann", storage.GetObjectById<global::Core.Model.Identity>(obj.SenderId).Principal);
            }
        }
    }
}
