/*
 * Backs the settings screen of one chat, identified by its feed id. It loads the Feed lazily and
 * caches it, and it owns a member list that it attaches and detaches along with itself. When the
 * event coordinator reports a change to this feed, it replaces the cached feed and raises
 * FeedChanged through the dispatcher. Renaming the chat and removing a member run as chains of
 * platform dialogs, whose continuations check each result before calling FeedUtils or
 * ActionUtility. Access checks read the feed from storage again, so a revoked write permission is
 * noticed; the remaining properties supply localized labels.
 */
using System;
using System.Linq;
using System.Text;
using Core.Model;
using Core.App;
using Core.Html;
using Newtonsoft.Json;
using Vernacular;

namespace Core
{
    public class FeedSettingsDetailsViewModel : ViewModel
    {
        public delegate void FeedChangedHandler(object sender, EventArgs e);

        private readonly long _FeedId;
        private Feed _Feed;

        public event FeedChangedHandler FeedChanged;

        public FeedSettingsDetailsViewModel(long feedId)
        {
            _FeedId = feedId;
            // Reading Feed here performs the lazy load, so the member list is built around the
            // feed object stored at construction time.
            FeedMembers = new FeedMembersViewModelList(Feed);
        }

        public FeedMembersViewModelList FeedMembers { get; set; }

        public Feed Feed {
            get {
                // Storage is queried only while _Feed is null; after that the cached object is
                // kept until FeedChangedInternal replaces it.
                return _Feed ??
                    (_Feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(_FeedId)));
            }
        }
        protected override void OnAttach()
        {
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged += FeedChangedInternal;
            // The view model subscribes first and then attaches the member list, which does its
            // own subscription and first reload.
            FeedMembers.Attach();
        }
        protected override void OnDetach()
        {
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged -= FeedChangedInternal;
            FeedMembers.Detach();
        }

        void FeedChangedInternal(object s, EventCoordinator.FeedChangedEventArgs e)
        {
            if ( _FeedId == e.Feed.Id) {
                // The cached feed is swapped for the one in the event, so later reads of Feed see
                // the new state.
                _Feed = e.Feed;
                // The null check skips dispatching when nobody listens; inside the dispatched
                // action the handler is copied to a local in case it was removed in the meantime.
                if(FeedChanged != null)
                Dispatcher.Invoke(() => { var fch = FeedChanged; if (fch != null) fch(this, EventArgs.Empty); });
            }
        }

        public string SetFeedPictureString
        {
            get
            {
                return Catalog.GetString ("Set chat picture");
            }
        }

        public void RemoveFeedMember (Identity member) {
            GA.TrackEvent (GA.Category.UI, GA.Action.FeedSettingsOptions, "RemoveMember");
            // Removal is keyed only by the member's id on the current feed.
            FeedUtils.RemoveMemberFromFeed (Feed, member.Id);
        }
			
        public void PromptFeedName (IContextProvider ctx){
            // When write access is gone, the alert is shown and no prompt opens.
            if(AlertForNoAccess(ctx))
                return;

            // The entry field is prefilled with the current chat name, and the continuation runs
            // whether the entry was confirmed, canceled or faulted.
            ExceptionSupport.DieOnException ( PlatformTasks.StringEntry(ctx, LocalizedSetChatName, Feed.Name, true, TextInputType.Text)
                .ContinueWith( t => {
                    if (!t.IsCanceled && !t.IsFaulted) {
                        var name = t.Result;
                        var trimmedName = name.Trim();
                        // Whitespace-only input such as "   " trims to empty and gets the
                        // cannot-set alert instead of a rename.
                        if (String.IsNullOrEmpty (trimmedName)) {
                            ExceptionSupport.DieOnException (
                                PlatformTasks.AlertDialog (ctx, LocalizedCannotSetChatName, LocalizedCannotSetChatNameMsg)
                            );
                        } else {                            
                            // The trimmed text is used only for the empty check; the name passed
                            // on is the text as entered.
                            ActionUtility.SetFeedNameNoBackgrounding(Feed.Id, name).IgnoreExceptions();;
                        }
                    }
                    // The keyboard is hidden on every path, including cancel, fault and the
                    // empty-name alert.
                    PlatformTasks.HideKeyboard (ctx);
                    return;
                })
            ); 
        }

        public bool HasOwnedIdentity {
            get {
                // The lookup uses the _Feed field directly, which the constructor's read of Feed
                // has filled, and fetches a fresh copy by key so write access reflects storage
                // now.
                var feed =  App.Shared.Storage.Locked (sl => sl.GetObjectByKey<Feed> (_Feed.Identifier));
                if (feed == null)
                    return false;

                return feed.HasWriteAccess;
            }
        }

        public void RemoveMemberFromChat(IContextProvider ctx, long memberId){
            var member = GetIdentityById (memberId);
            // Owned identities get no options menu at all.
            if (member.Owned)
                return;

            var toplevel = "Shared/Dialog/normal.png";
            var iconQuestion = "Shared/Dialog/question.png";

            // The options list has one entry, so index 0 is "Remove from chat".
            var question = PlatformTasks.OptionsSelection (ctx, member.Name, LocalizedMemberOptions, toplevel);

            ExceptionSupport.IgnoreExceptions( question.ContinueWith(t => {
                if(t.Result == 0) { //Remove A Member from the Chat Room
                    var acct = App.Shared.Storage.Locked(sl => sl.GetObjectById<MAccount>(member.AccountId));
                    // A member whose account is real and matches the account in the decoded feed
                    // is the chat's creator and cannot be removed.
                    if(acct.Real && Feed.DecodedFeed.Account == acct.Account)
                    {
                        PlatformTasks.AlertDialog(ctx, Catalog.GetString("Error"),
                            Catalog.GetString("You can not remove the creator of chat."));
                        return;
                    }
                    // Removal happens only if this confirmation was not canceled and returned
                    // true.
                    PlatformTasks.ConfirmationDialog(ctx, LocalizedRemoveMemberTitle(member), LocalizedRemoveMemberMessage(member),
                        "Cancel", "OK", false, iconQuestion).ContinueWith(deleteTask => {
                        if(!deleteTask.IsCanceled && deleteTask.Result) {
                            GA.TrackEvent (GA.Category.UI, GA.Action.FeedSettingsOptions, "RemoveMember");
                            RemoveFeedMember(member);
                        }
                    });
                }
            }), true);
        }
        /// <summary>
        /// Returns true after showing the alert, which tells callers such as PromptFeedName to
        /// stop.
        /// </summary>
        public bool AlertForNoAccess(IContextProvider ctx){
            if (!HasOwnedIdentity) {
                PlatformTasks.AlertDialog(ctx, Catalog.GetString("Chat not available"),
                    Catalog.GetString("Sorry, you are no longer in this chat and can't send messages. Ask one of the members of the chat room to re-add you"),
                    "Shared/Dialog/chat_not_available.png");
                return true;
            }
            return false;
        }

        public Identity GetIdentityById (long memberId){
            // The identity is read under the storage lock and may be null for an unknown id.
            return App.Shared.Storage.Locked(o => o.GetObjectById<Identity>(memberId));
        }

        public string LocalizedSetChatName {
            get {
                return Catalog.GetString ("Set chat name");
            }
        }

        public string LocalizedCannotSetChatName 
        {
            get { return Catalog.GetString("Can't set chat name"); }
        }
        public string LocalizedCannotSetChatNameMsg
        {
            get { return Catalog.GetString("The chat name cannot be empty!"); }
        }
        public string LocalizedAddFeedMembersName {
            get {
                return Catalog.GetString ("Add Members");
            }
        }
        public string LocalizedAddFeedMembersDetail {
            get {
                // The second argument to Catalog.GetString is a note for translators and is not
                // shown to users.
                return Catalog.GetString ("Invite more friends to this chat room.", "https://screenshots.example/translation/2014_June_V1/FeedSettingsHtmlProvider_489.jpg");
            }
        }

        /// <summary>
        /// The order of this array fixes the indices tested in RemoveMemberFromChat, where 0 means
        /// remove.
        /// </summary>
        public string[] LocalizedMemberOptions {
            get {
                return new string [] {
                    Catalog.GetString ("Remove from chat", "https://screenshots.example/translation/2014_June_V1/FeedSettingsHtmlProvider_633.jpg"),
                };
            }
        }
        public string LocalizedRemoveMemberTitle(Identity member) {
            // Catalog.Format puts member.Name in place of {0}.
            return Catalog.Format(Catalog.GetString("Remove {0}?", "{0} is a person being removed from a chat ; https://screenshots.example/translation/2014_June_V1/FeedSettingsHtmlProvider_637.jpg"), member.Name);
        }
        public string LocalizedRemoveMemberMessage(Identity member) {
            return Catalog.Format(Catalog.GetString("Are you sure you want to remove {0} from this chat?", "{0} is the name of a person. This is the confirmation pop up for blocking someone.; https://screenshots.example/translation/2014_June_V1/FeedSettingsHtmlProvider_636.jpg"), member.Name);
        }

        public string LocalizedAlbum
        {
            get
            {
                return Vernacular.Catalog.GetString("Album");
            }
        }
        public string LocalizedSetting
        {
            get
            {
                return Vernacular.Catalog.GetString("Settings");
            }
        }
    }
}
