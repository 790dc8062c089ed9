/*
 * Starts a chat for another caller: it forwards the incoming intent to this app's member picker
 * and then acts on the feed the picker returns. OnCreate runs CreateChat on a background task, and
 * CreateChat posts the picker launch back through DispatchAdapter. When a feed identifier is
 * supplied, CreateChat creates that app feed first, or reuses one that already exists by passing
 * it straight to OnActivityResult. OnActivityResult names the feed and sends the first post or
 * text. It then either returns the feed URI to the caller or opens the feed, and it finishes the
 * activity on every path.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using App;
using Core;
using Core.Model;

namespace App.Droid
{
    /// <summary>
    /// The CHAT action opens the resulting feed, while CREATE_CHAT hands its URI back to the caller
    /// as the activity result.
    /// </summary>
    [Activity(Label="@string/AddChatMember",
        Theme="@style/Theme.Styled.Solid")]
    [IntentFilter(new[]{
        "zaldaria.intent.action.CHAT",
        "zaldaria.intent.action.CREATE_CHAT"}, Categories = new[]{"android.intent.category.DEFAULT"})]
    public class NewChatActivity : BaseActivity
    {
        // Request code that OnActivityResult checks; results with any other code skip all handling
        // but still finish the activity.
        private const int RequestCreateChat = 1;

        public const string ExtraFirstPost = "zaldaria.intent.extra.FIRST_POST_INTENT";
        public const string ExtraChatName = "zaldaria.intent.extra.CHAT_NAME";
        // Since we can't send apps feed URIs directly, we send the identifier of the feed
        public const string ExtraAppFeedIdentifier = "zaldaria.intent.extra.FEED_IDENTIFIER";

        // Holds a value only when CreateChat made a new app feed, so that a cancelled picker
        // deletes that feed; reused feeds never set it.
        private long? _AppFeedId = null;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            Title = Vernacular.Catalog.GetString("Add chat member");

            // When this returns true, no chat flow is started from here.
            if (UserSignupRequired())
                return;

            // CreateChat queries storage and blocks on feed creation, so it runs off the UI
            // thread.
            Task.Run(() =>
                     {
                         CreateChat();
                     });
        }

        private void CreateChat()
        {
            // Copying the incoming intent carries its extras, such as text, first post and chat
            // name, on to the picker. Clearing the component and setting the package makes the new
            // action resolve within this app.
            var intent = new Intent(Intent);
            intent.SetAction("zaldaria.intent.action.ADD_MEMBERS");
            intent.SetComponent(null);
            intent.SetPackage(PackageName);

            // Unless the caller sets it, prompting to reuse an existing chat defaults to true only
            // for the CHAT action.
            var promptReuse = Intent.GetBooleanExtra("zaldaria.intent.extra.PROMPT_REUSE_EXISTING", Intent.Action == "zaldaria.intent.action.CHAT");
            intent.PutExtra("zaldaria.intent.extra.PROMPT_REUSE_EXISTING", promptReuse);

            var reuseExisting = Intent.GetBooleanExtra("zaldaria.intent.extra.REUSE_EXISTING", false);
            intent.PutExtra("zaldaria.intent.extra.REUSE_EXISTING", reuseExisting);

            var appIdentifier = Intent.GetStringExtra(ExtraAppFeedIdentifier);
            if (appIdentifier != null)
            {
                var pkg = PackageName;
                var feedNameKey = Gartevia.LDFeed.GenerateAppFeedKey(AppSupport.Shared.MyAccount, pkg, appIdentifier);
                // Kind is cleared before the key is encoded for lookup and before it is used to
                // create the feed.
                feedNameKey.Kind = null;
                // NOTE: If a feed has already been created with the given identifier, wire that feed in and continue.
                var existingFeed = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(feedNameKey.Encoded));
                if (existingFeed != null)
                {
                    // Taken as the member picker's answer for that feed, so its first post, text, name
                    // and a create-chat result apply as for a new feed.
                    var existing = new Intent();
                    existing.SetData(OSMContentProvider.UriForFeed(existingFeed));
                    new DispatchAdapter().Invoke(() => OnActivityResult(RequestCreateChat, Result.Ok, existing));
                    return;
                }
                // Blocks this background thread until the feed exists.
                var feed = ActionUtility.CreateFeedWithKeyAsync(feedNameKey).Result;
                _AppFeedId = feed.Id;
                // The picker receives the new feed's URI.
                intent.PutExtra("zaldaria.intent.extra.FEED_URI", OSMContentProvider.UriForFeed(feed));
            }
            new DispatchAdapter().Invoke(() => StartActivityForResult(intent, RequestCreateChat));
        }

        protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RequestCreateChat)
            {
                if (resultCode == Result.Ok)
                {
                    // The picker's result URI ends in the feed id, which is used to load the feed.
                    long feedId = ContentUris.ParseId(data.Data);
                    var feed = Core.App.Shared.Storage.Locked (sc => sc.GetObjectById<Feed> (feedId));

                    if (feed != null)
                    {
                        var chatName = Intent.GetStringExtra(ExtraChatName);
                        if (chatName != null)
                        {
                            // The rename is not awaited, and its failures are ignored.
                            ActionUtility.SetFeedNameNoBackgrounding(feed.Id, chatName).IgnoreExceptions();
                        }

                        // A first-post intent takes priority, so ExtraText is sent only when no
                        // first post extra is present.
                        if (Intent.HasExtra(ExtraFirstPost))
                        {
                            var intentObj = Intent.GetParcelableExtra(ExtraFirstPost) as Intent;
                            if (intentObj != null)
                            {
                                try
                                {
                                    SendContentActivity.SendContentFromIntent(this, intentObj, feed.Id);
                                }
                                catch (Exception el)
                                {
                                    Console.WriteLine("Failed to send first post content: {0}", el);
                                }
                            }
                        }
                        else if (Intent.HasExtra(Intent.ExtraText))
                        {
                            var textToSend = Intent.GetStringExtra(Intent.ExtraText);
                            Sendable.SendTextToFeed(textToSend, feed.Id).IgnoreExceptions();
                        }
                        
                        // CREATE_CHAT callers get the feed URI back; any other action navigates
                        // into the feed.
                        if (Intent.Action == "zaldaria.intent.action.CREATE_CHAT")
                        {
                            var intentObj = new Intent();
                            intentObj.SetData(OSMContentProvider.UriForFeed(feed));
                            SetResult(Result.Ok, intentObj);
                        }
                        else
                        {
                            GoToFeed (feed);
                        }
                    }
                    else
                    {
                        Toast.MakeText (this, Vernacular.Catalog.GetString("Error creating chat"), ToastLength.Short).Show ();
                    }
                }
                else if (_AppFeedId != null)
                {
                    // Cleanup app feed
                    ActionUtility.DeleteFeedAsync(_AppFeedId.Value).IgnoreExceptions();
                    // Only CREATE_CHAT callers get an explicit cancelled result.
                    if (Intent.Action == "zaldaria.intent.action.CREATE_CHAT")
                    {
                        SetResult(Result.Canceled);
                    }
                }
            }
            // Runs for every outcome, including unmatched request codes.
            Finish ();
        }

        // Opens the feed by id inside this app with a slide-in animation.
        void GoToFeed (Feed feed)
        {
            var intent = new Intent(this, typeof(FeedActivity));
            intent.SetPackage(PackageName);
            intent.PutExtra("zaldaria.intent.extra.FEED_ID", feed.Id);
            StartActivity (intent);
            OverridePendingTransition(Resource.Animation.anim_left_in, Resource.Animation.anim_left_out);
        }

    }
}
