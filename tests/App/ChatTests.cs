using System.Linq;
using Android.Content;
using Android.Widget;
using App.Droid;
using Core.Model;
using Xunit;

namespace Tests.App
{
    [Collection("App")]
    public class ChatTests
    {
        [Fact]
        public void ATextSentInAChatIsStoredInItAndTheChatShowsIt()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var chat = SignedIn.StoreChat(host, "Book club");

                var open = OmletApp.GetFeedIntent(host.Context, chat.Id);
                var screen = (FeedActivity)host.Start(typeof(FeedActivity), open);
                host.RunUntil(() => screen.FeedFragment?.TextEntry != null);
                screen.FeedFragment.TextEntry.Text = "See you at eight";
                screen.FindViewById<Button>(Resource.Id.send_button).PerformClick();
                host.RunUntil(() => AppHost.Texts(screen.Window.DecorView).Contains("See you at eight"));
                // Read on the processor's connection, between its batches: the shared one would lock the table it writes.
                var stored = host.Wait(global::Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.GetObject(sc => sc.DatabaseConnection.Table<DbObj>().ToList()));
                Assert.Equal(1, stored.Count(o => o.FeedId == chat.Id && o.Text == "See you at eight"));
            }
        }
    }
}
