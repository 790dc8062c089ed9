/*
 * Feeds one live message through the app's message processor twice. The pipeline provider's
 * persistent stage only counts calls. The test checks that the message is stored under its feed
 * and reaches the pipeline once. It uses the shared app home and the database the app creates, so
 * it waits for the creation task before starting the processor.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Core.Messaging;
using Gartevia;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// xUnit never runs tests in the same collection in parallel, so these tests never touch the
    /// shared app folder and database at the same time.
    /// </summary>
    [Collection("AppHome")]
    public class MessageProcessorTests
    {
        // Hands the processor a messaging store and a pipeline that counts what reaches it.
        class CountingProvider : IPipelineProvider<YeouijuStorageContext>, IMessageProcessor<YeouijuStorageContext>
        {
            /// <summary>
            /// Counts ProcessMessage calls; after two deliveries of the same message the test
            /// expects 1.
            /// </summary>
            public int Processed;

            /// <summary>
            /// Realtime handling does nothing, so only the persistent path, which is this object,
            /// is observed.
            /// </summary>
            public IRealtimeMessageProcessor RealtimeProcessor { get { return new RealtimeDoNothingProcessor(); } }
            public IMessageProcessor<YeouijuStorageContext> PersistentProcessor { get { return this; } }
            /// <summary>
            /// Storage contexts are built over whatever connection the processor supplies.
            /// </summary>
            public YeouijuStorageContext CreateStorageContext(SQLite.SQLiteConnection conn) { return YeouijuStorageContext.Create(conn, true); }
            public void Start() { }

            public void BeginBatch(YeouijuStorageContext storage, Task commit) { }
            public object ProcessMessage(YeouijuStorageContext storage, global::Core.Model.Feed feed, LDMessage msg, global::Core.Model.MMessage reference) { Processed++; return null; }
            public void ProcessDeleteMessage(YeouijuStorageContext storage, global::Core.Model.Feed feed, LDMessage msg, global::Core.Model.MMessage reference) { }
            public void EndBatch(YeouijuStorageContext storage) { }
            public void PostBatch() { }
        }

        [Fact]
        public async Task AReceivedMessageIsRecordedInItsFeedAndAppliedOnce()
        {
            // The database lives in the app's private folder (here the user's documents), the
            // one the app's other tests use.
            Assert.NotNull(ViewModelTests.Home);
            await global::Core.Model.DatabaseHelpers.DatabaseCreationTask;

            var provider = new CountingProvider();
            var processor = new GarteviaMessageProcessor(null);
            // The provider is set before Start, so from its first message the processor's pipeline
            // is this counting one.
            processor.SetPipelineProvider(provider);
            processor.Start();

            var message = new LDMessage
            {
                Feed = new LDFeed { Account = "ann", Kind = "chat", Key = Encoding.UTF8.GetBytes("k1") },
                Id = new LDTypedId { Type = "text", Id = new byte[] { 1, 2, 3 } },
                Timestamp = 1000,
                Owner = "ann",
                Body = Encoding.UTF8.GetBytes("{\"text\":\"hi\"}"),
            };
            // The feed is known from an earlier sync (with its picture, so none is made for it).
            await processor.ProcessActionAsync((storage, commit) =>
                storage.InsertObject(new global::Core.Model.Feed { Identifier = message.EncodedFeed, ThumbnailHash = new byte[] { 7 } }));

            await processor.ProcessLiveReceived(message);
            // The same message is delivered again; it must be recognized as already recorded and
            // not passed to the pipeline a second time.
            await processor.ProcessLiveReceived(message);

            var feed = await processor.GetObject(storage => storage.GetObjectByKey<global::Core.Model.Feed>(message.EncodedFeed));
            // The stored message is looked up by its feed-qualified typed id, which is built from
            // the stored feed row.
            var record = await processor.GetObject(storage => storage.GetObjectByKey<global::Core.Model.MMessage>(message.GetEncodeFeedIdTypedId(feed)));
            processor.Stop();

            Assert.Equal(1000, record.Timestamp);
            Assert.Equal(1, provider.Processed);
        }
    }
}
