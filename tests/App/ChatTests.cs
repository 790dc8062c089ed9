/*
 * Tests the chat screen by driving the app through AppHost. Each test makes a host, signs in, sets
 * up or opens a chat, then steps the main loop with RunUntil or Input until the screen shows what
 * the test expects. The tests belong to the "App" collection, so they run one after another on one
 * shared signed-in app. OpenChat is the shared way in for the drawer, message-row and photo tests,
 * and Views walks a screen's view tree for the row test.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using App.Droid;
using Core.AppModel;
using Xunit;

namespace Tests.App
{
    [Collection("App")]
    public class ChatTests
    {
        /// <summary>
        /// Signs in before storing the chat, then starts the feed screen with the stored chat's id
        /// as its FEED_ID extra; the returned screen may still be loading.
        /// </summary>
        static Activity OpenChat(AppHost host, string name)
        {
            SignedIn.Ensure(host);
            var chat = SignedIn.StoreChat(host, name);
            return host.Start(typeof(FeedActivity), new Intent(host.Context, typeof(FeedActivity)).PutExtra("zaldaria.intent.extra.FEED_ID", chat.Id));
        }

        [Fact]
        public void TheChatScreensAppDrawerListsItsBuiltInApps()
        {
            using (var host = new AppHost())
            {
                var screen = OpenChat(host, "Drawer chat");
                // The drawer button is only found once the screen has loaded, so the test steps
                // the loop until it appears before clicking it.
                host.RunUntil(() => screen.FindViewById(Resource.Id.button_drawer) != null);

                screen.FindViewById(Resource.Id.button_drawer).PerformClick();
                // The texts are read only once "Add Picture" shows, so Camera and Check-In are
                // checked against a filled drawer.
                host.RunUntil(() => AppHost.Texts(screen.Window.DecorView).Contains("Add Picture"));
                var texts = AppHost.Texts(screen.Window.DecorView);
                Assert.Contains("Camera", texts);
                Assert.Contains("Check-In", texts);
            }
        }

        [Fact]
        public void AMessagesLikeButtonTakesALikeAndALongPressOffersTheMessagesActions()
        {
            using (var host = new AppHost())
            {
                var screen = OpenChat(host, "Row chat");
                // Reads the chat's id back from the screen's own intent, which OpenChat set; -1 if
                // it were missing.
                var chatId = screen.Intent.GetLongExtra("zaldaria.intent.extra.FEED_ID", -1);
                host.Wait(global::Core.Sendable.SendTextToFeed("see you there", chatId));
                TextView text = null;
                // The sent message reaches the list only as the loop runs; each step searches the
                // whole view tree for a TextView with exactly that text.
                host.RunUntil(() => (text = Views(screen.Window.DecorView).OfType<TextView>().FirstOrDefault(t => t.Text == "see you there")) != null);
                View row = text;
                // Climbs from the text to the ListView's direct child, which is the message's row,
                // so the like image found is this message's and not another row's.
                while (!(row.Parent is ListView))
                    row = (View)row.Parent;

                // The like button finds its row's holder: a tap sends a like, a long press offers
                // the message's actions.
                var like = row.FindViewById(Resource.Id.foc_like_image);
                like.PerformClick();
                like.PerformLongClick();
                // The message's actions come as a DialogFragment; the test waits for one whose
                // dialog is showing, then collects every list item's texts through the dialog's
                // adapter.
                host.RunUntil(() => screen.FragmentManager.Fragments.OfType<DialogFragment>().Any(f => f.Dialog != null && f.Dialog.IsShowing));
                var options = (AlertDialog)screen.FragmentManager.Fragments.OfType<DialogFragment>().First(f => f.Dialog.IsShowing).Dialog;
                var items = Enumerable.Range(0, options.ListAdapter.Count).SelectMany(i => AppHost.Texts(options.ListAdapter.GetView(i, null, null)));
                Assert.Contains("Delete", items);
            }
        }

        [Fact]
        public void EditPhotosPhotoLibraryOpensTheEditorOnThePicturePickedInTheGallery()
        {
            using (var host = new AppHost())
            {
                var screen = OpenChat(host, "Edited photo chat");
                host.RunUntil(() => screen.FindViewById(Resource.Id.button_drawer) != null);
                // Writes an 8 by 6 PNG under the data root; its path is what the "pick" input
                // hands to the picker screen.
                var picture = System.IO.Path.Combine(AndroidHost.DataRoot, "gallery.png");
                using (var file = System.IO.File.Create(picture))
                    Android.Graphics.Bitmap.CreateBitmap(8, 6, Android.Graphics.Bitmap.Config.Argb8888).Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, file);

                screen.FindViewById(Resource.Id.button_drawer).PerformClick();
                // The chat's 'Just a moment...' may still be over the drawer: the tap waits for it to go.
                host.RunUntil(() => AppHost.Texts(screen.Window.DecorView).Contains("Edit Photo")
                    && !host.DialogShowing);
                // Input taps by visible text. The picker screen must be on top before "pick" can
                // answer it, and the editor on top shows the pick reached it.
                host.Input("tap Edit Photo");
                host.Input("tap Photo Library");
                host.RunUntil(() => host.Top is Xamarin.Media.MediaPickerActivity);
                host.Input("pick " + picture);

                host.RunUntil(() => host.Top is global::App.Editor.EditorHubActivity);
            }
        }

        // Another app asks for its chat again (by its feed identifier) with a text: the chat made
        // the first time takes the text and opens.
        [Fact]
        public void AnAppsChatRequestForItsChatMadeBeforeSendsItsTextThere()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                // The app feed is created first with this package's name and "notes-chat" as its
                // identifier, and Kind null, so the later request finds a chat made before.
                var key = Gartevia.LDFeed.GenerateAppFeedKey(global::Core.AppSupport.Shared.MyAccount, host.Context.PackageName, "notes-chat");
                key.Kind = null;
                host.Wait(global::Core.ActionUtility.CreateFeedWithKeyAsync(key));

                // The CHAT intent names the same identifier and carries a text; the test passes
                // once the feed screen is on top showing "from notes".
                host.Start(typeof(NewChatActivity), new Intent("zaldaria.intent.action.CHAT")
                    .PutExtra(NewChatActivity.ExtraAppFeedIdentifier, "notes-chat")
                    .PutExtra(Intent.ExtraText, "from notes"));
                host.RunUntil(() => host.Top is FeedActivity && AppHost.Texts(host.Top.Window.DecorView).Contains("from notes"));
            }
        }

        // A message's chat key, under which the GIF viewer fetches its picture, is its chat's (of
        // two messages, the one whose id is not the chat's own, so the two cannot be taken for
        // each other).
        [Fact]
        public void AMessagesChatKeyIsTheKeyOfItsChat()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var chat = SignedIn.StoreChat(host, "Keyed chat");
                // Two sends, so at least one "keyed" message has an id other than chat.Id.
                host.Wait(global::Core.Sendable.SendTextToFeed("keyed", chat.Id));
                host.Wait(global::Core.Sendable.SendTextToFeed("keyed", chat.Id));

                // Lists every object of the chat (before long.MaxValue, from 0) and takes a
                // "keyed" one whose id differs from the chat's.
                var message = global::Core.App.Shared.Storage.Locked(sc => sc.App.ListObjBefore<global::Core.Model.DbObj>(chat.Id, long.MaxValue, 0)).First(o => o.Text == "keyed" && o.Id != chat.Id);
                Assert.Equal(chat.Identifier, global::Core.Html._SimpleHtmlProvider.FeedKeyForObjId(message.Id));
            }
        }

        // A chat's join link cut short is no chat's key: the join's error shows.
        [Fact]
        public void AJoinLinkCutShortShowsTheJoinsError()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                // The link's key, "abcde", is cut short; success here is the launch screen on top
                // with a dialog showing.
                host.Input("open omlet://feed/join/abcde");

                host.RunUntil(() => host.Top is OmletLaunchActivity && host.DialogShowing);
            }
        }

        [Fact]
        public void TheCheckInsMapPictureIsDownloadedIntoTheBlobCache()
        {
            using (var host = new AppHost())
            using (var maps = new global::ChatServer.ChatService(System.IO.Path.Combine(Android.App.AndroidHost.DataRoot, "maps")))
            {
                SignedIn.Ensure(host);
                maps.Start();
                // The map service's stand-in, asked directly (the runner reaches it as a proxy).
                var url = "http://127.0.0.1:" + maps.MapPort + "/maps/api/staticmap?size=4x2&scale=2";
                using (var picture = host.Wait(BlobCacheManager.Shared.OpenStream(url)))
                    Assert.Equal(8, Android.Graphics.BitmapFactory.DecodeStream(picture).Width);
            }
        }

        /// <summary>
        /// Yields the view, then each child's subtree in order, depth first and lazily, so a search
        /// can stop at the first match.
        /// </summary>
        static System.Collections.Generic.IEnumerable<View> Views(View v)
        {
            yield return v;
            if (v is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++)
                    foreach (var x in Views(g.GetChildAt(i)))
                        yield return x;
        }
    }
}
