/*
 * Drives the app's bound service from outside, as another app would, and checks what ends up in
 * storage or what the service answers. Each test builds a fresh host, ensures the signed-in state
 * and usually creates a chat first. Texts, objects and pictures go through the runner's "bind" and
 * "call" input lines. The lookup test binds through its own connection object, and delivery uses
 * StartService. Results are read from shared storage under its lock. Where the service finishes
 * its work asynchronously, the test polls with RunUntil until the expected object appears.
 */
using System.Linq;
using Android.Content;
using Android.OS;
using Core;
using Core.Model;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, so these tests never overlap with
    /// other "App" tests that use the same shared storage and host.
    /// </summary>
    [Collection("App")]
    public class OsmServiceTests
    {
        [Fact]
        public void AnotherAppBoundToTheServiceSendsATextToAChatAsItself()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var chat = SignedIn.StoreChat(host, "Notes");

                // The bind line names the calling package first; the assertion below expects the
                // stored object to carry that package's identifier, not the app's own.
                host.Input("bind com.example.notes zaldaria.intent.action.BIND_SERVICE");
                host.Input("call sendText content://zaldaria.osm/feeds/" + chat.Id + " \"hello from notes\"");

                // Using long.MaxValue as the upper bound takes in every object of the chat,
                // however recent.
                var sent = global::Core.App.Shared.Storage.Locked(sc => sc.App.ListObjBefore<DbObj>(chat.Id, long.MaxValue, 0));
                // Single throws when the text is stored zero times or more than once, so this also
                // checks that the call stores the message exactly once.
                Assert.Equal("com.example.notes", sent.Single(o => o.Text == "hello from notes").AppIdentifier);
            }
        }

        // Debugging is turned on per app: another app that never asked for it is not reported.
        [Fact]
        public void OnlyTheAppThatTurnedOnDebuggingIsReportedAsDebugging()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                // Debugging is switched on by an intent whose enabled extra is true, not by a call
                // on the bound interface; the service handles it later, so the next line polls
                // instead of asserting at once.
                host.Context.StartService(new Intent(global::App.Droid.OsmService.ActionDebug).PutExtra(global::App.Droid.OsmService.ExtraDebugEnabled, true));

                // The app itself asked, known to the service by its provider's authority.
                host.RunUntil(() => global::App.Droid.OsmService.IsDebugging("zaldaria.osm"));
                // This is checked only after the app's own flag has been seen, so a false here
                // cannot come from the request not being handled yet.
                Assert.False(global::App.Droid.OsmService.IsDebugging("com.example.notes"));
            }
        }

        [Fact]
        public void ALocationAnotherAppSendsWithWholeNumberCoordinatesReachesTheChat()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var chat = SignedIn.StoreChat(host, "Places");

                host.Input("bind com.example.notes zaldaria.intent.action.BIND_SERVICE");
                // The coordinates are written as whole numbers (47 and -122), without decimal
                // points, so they must still be read as numbers with fractions.
                host.Input("call sendObj content://zaldaria.osm/feeds/" + chat.Id + " location {\"latitude\":47,\"longitude\":-122,\"customName\":\"Pier\"}");

                var sent = global::Core.App.Shared.Storage.Locked(sc => sc.App.ListObjBefore<DbObj>(chat.Id, long.MaxValue, 0));
                // The whole number 47 in the JSON is expected back as the double 47.0.
                Assert.Equal(47.0, sent.Single(o => o.Type == "location").Latitude);
            }
        }

        /// <summary>
        /// Keeps whatever binder the system hands over, cast to the service interface. The as cast
        /// gives null for any other binder, and RunUntil below then keeps waiting instead of the
        /// test failing on a wrong type.
        /// </summary>
        sealed class Connection : Java.Lang.Object, IServiceConnection
        {
            public Zaldaria.Osm.IOsmService Service;
            public void OnServiceConnected(ComponentName name, IBinder service) => Service = service as Zaldaria.Osm.IOsmService;
            public void OnServiceDisconnected(ComponentName name) => Service = null;
        }

        [Fact]
        public void AnotherAppsLookUpOfPeopleAnswersTheStoredPersonOfEachPrincipalAndMinusOneForAnUnknownOne()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                Identity friend = null;
                // The friend is stored through the message processor's action, the way the
                // pipeline stores contacts. Wait returns only after the action has run, so friend
                // is set before it is used.
                host.Wait(global::Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
                    friend = global::Core.App.ContactProcessor.AddOrUpdateIdentity(storage, commit, RawIdentity.Create("+12065550142", RawIdentity.IdentityType.PhoneNumber), "Lookup Friend")));
                var connection = new Connection();
                // AutoCreate creates the service if it is not running yet; the connection callback
                // comes later, which is why the next line polls for it.
                host.Context.BindService(new Intent("zaldaria.intent.action.BIND_SERVICE"), connection, Bind.AutoCreate);
                host.RunUntil(() => connection.Service != null);

                // The second principal was never stored, so the answer holds the friend's Id and
                // -1, in the same order as the principals asked.
                Assert.Equal(new[] { friend.Id, -1L }, connection.Service.LookupIdentities(new[] { "phone:+12065550142", "phone:+12065550199" }, false));
                host.Context.UnbindService(connection);
            }
        }

        [Fact]
        public void APictureAnotherAppSendsFromAnIntentGoesToTheChatItsUriNames()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var chat = SignedIn.StoreChat(host, "Pictures from notes");
                // The file lies under the host's data root so that the path passed in the call can
                // be opened. An 8x6 ARGB bitmap compressed as PNG at quality 100 gives a real
                // image that can be decoded.
                var picture = System.IO.Path.Combine(Android.App.AndroidHost.DataRoot, "from-notes.png");
                using (var file = System.IO.File.Create(picture))
                    Android.Graphics.Bitmap.CreateBitmap(8, 6, Android.Graphics.Bitmap.Config.Argb8888).Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, file);

                host.Input("bind com.example.notes zaldaria.intent.action.BIND_SERVICE");
                host.Input("call sendContentFromIntent content://zaldaria.osm/feeds/" + chat.Id + " " + picture);

                // Turning the file into a picture object is asynchronous, so this polls until an
                // object of type "picture" shows up in the chat.
                host.RunUntil(() => global::Core.App.Shared.Storage.Locked(sc => sc.App.ListObjBefore<DbObj>(chat.Id, long.MaxValue, 0)).Any(o => o.Type == "picture"));
            }
        }

        [Fact]
        public void ContentDeliveredToTheServiceGoesToTheChatItsIntentNames()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var chat = SignedIn.StoreChat(host, "Deliveries");

                // The target chat is named by the FEED_URI extra, which holds the chat's content
                // URI; the text itself travels in the ClipData set below, not in an extra.
                var delivery = new Intent("zaldaria.intent.action.DELIVER_CONTENT").PutExtra("zaldaria.intent.extra.FEED_URI", Android.Net.Uri.Parse("content://zaldaria.osm/feeds/" + chat.Id));
                delivery.ClipData = ClipData.NewPlainText("text", "delivered");
                host.Context.StartService(delivery);

                host.RunUntil(() => global::Core.App.Shared.Storage.Locked(sc => sc.App.ListObjBefore<DbObj>(chat.Id, long.MaxValue, 0)).Any(o => o.Text == "delivered"));
            }
        }
    }
}
