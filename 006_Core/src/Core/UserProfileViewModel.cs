/*
 * Backs a contact's profile screen: it holds one Identity, lazily builds that contact's linked
 * identities from the stored account, and loads the chats shared with the contact, sorted for
 * display. OnAttach subscribes to identity-change events, refreshes contact data, re-reads the
 * identity from storage and then starts loading chats, while OnDetach removes the subscription, so
 * the two must be paired. When identities change, the cached linked-identity list is dropped, and
 * on the dispatcher the held identity is swapped and IdentityUpdated is raised. Pin, Unpin, block
 * and unblock write through the contact manager or the message processor and then report back
 * through the given context.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevia;
using Core.Model;
using System.Linq;
using Core.Messaging;
using Core.Html;
using C5;
using Core.App;


namespace Core
{
    /// <summary>
    /// View model for one contact's profile. The held identity can be replaced after construction
    /// by OnAttach and by change events, so callers should read Identity instead of keeping the
    /// constructor argument.
    /// </summary>
    public class UserProfileViewModel : ViewModel
    {
        /// <summary>
        /// Used so that IdentitiesChanged swaps the identity and raises IdentityUpdated through the
        /// dispatcher, not on the thread that delivered the event.
        /// </summary>
        private readonly DispatchAdapter _Dispatcher = new DispatchAdapter();
        private Identity _Identity;
        /// <summary>
        /// Starts as an empty delegate, so raising it needs no null check even when nothing has
        /// subscribed.
        /// </summary>
        private OnIdentityUpdated _IdentityUpdated = delegate { };
        /// <summary>
        /// Cache behind LinkedIdentities. Null means it is not built yet or was cleared by
        /// IdentitiesChanged. It is read and written only while holding the lock on the current
        /// identity.
        /// </summary>
        private List<RawIdentity> _LinkedIdentities;

        public UserProfileViewModel(Identity identity)
        {
            _Identity = identity;

            // Created empty here. LoadChats later sets its Items rather than replacing the list,
            // so anything bound to Chats keeps a valid reference.
            Chats = new ViewModelList<Feed>();
        }

        public ViewModelList<Feed> Chats
        {
            get;
            set;
        }

        /// <summary>
        /// Handlers are combined into the private delegate field, which already holds an empty
        /// handler.
        /// </summary>
        public event OnIdentityUpdated IdentityUpdated
        {
            add { _IdentityUpdated += value; }
            remove { _IdentityUpdated -= value; }
        }

        public Identity Identity
        {
            get
            {
                return _Identity;
            }
        }

        /// <summary>
        /// Returns the value of the first linked identity of type OmletId, in account order, or an
        /// empty string if there is none. It reads LinkedIdentities, so the first call may go to
        /// storage.
        /// </summary>
        public string OmletId
        {
            get
            {
                foreach (var li in LinkedIdentities)
                {
                    if (li.Type == RawIdentity.IdentityType.OmletId)
                        return li.Value;
                }

                return string.Empty;
            }
        }

        public List<RawIdentity> LinkedIdentities
        {
            get
            {
                lock (_Identity)
                {
                    if (_LinkedIdentities == null)
                    {
                        // A missing account gives null here, which leaves the new list empty.
                        var acc = App.Shared.Storage.Locked(sc => sc.GetObjectById<MAccount>(Identity.AccountId));
                        _LinkedIdentities = new List<RawIdentity>();
                        if (acc != null)
                        {
                            foreach (var li in acc.LinkedIdentities)
                            {
                                var ri = RawIdentity.Parse(li);
                                // Gartevia identities are left out of the list this screen shows.
                                // When the account is not found the list stays empty rather than
                                // null, so callers can always loop over it.
                                if (ri.Type == RawIdentity.IdentityType.Gartevia)
                                    continue;
                                _LinkedIdentities.Add(ri);
                            }
                        }
                    }

                    return _LinkedIdentities;
                }
            }
        }

        protected override void OnAttach()
        {
            base.OnAttach();

            // Subscribed on attach and removed in OnDetach. Without that removal,
            // IdentitiesChanged would keep running after the screen is detached.
            AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += IdentitiesChanged;

            // Refresh contact info.
            // Refresh linked identities where there might be an Omlet Id, so when the chat list icon 
            // redraws, it might show the Omlet image.
            var acc = App.Shared.Storage.Locked(sc => sc.GetObjectById<MAccount>(_Identity.AccountId));
            // A real account is refreshed as a whole; otherwise linked identities are refreshed
            // one by one. Errors from either refresh are ignored, and neither is awaited, so the
            // storage read below may run before they finish.
            if (acc != null && acc.Real)
                ExceptionSupport.IgnoreExceptions(App.ContactProcessor.RefreshIdentityAsync(acc.Account));
            else if (acc != null)
            {
                foreach (var li in acc.LinkedIdentities)
                {
                    var rawli = _Identity.ParsedPrincipal;
                    // The type tested is that of the profile's own principal, not of the linked
                    // identity. When it is Hashed, Server or Unknown, no linked identity is
                    // refreshed.
                    if (rawli.Type == RawIdentity.IdentityType.Hashed ||
                        rawli.Type == RawIdentity.IdentityType.Server ||
                        rawli.Type == RawIdentity.IdentityType.Unknown)
                    {
                        continue;
                    }

                    ExceptionSupport.IgnoreExceptions(IdentityUtils.AddOrRefreshUnboundSingleIdentity(RawIdentity.Parse(li)));
                }
            }

            // Query identity again after we make sure we refreshed the contact info.
            _Identity = App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(_Identity.Id));

            // Runs after the identity is re-read, so the chat query uses the stored identity's Id.
            // It is started without being awaited.
            LoadChats();
        }

        protected override void OnDetach()
        {
            base.OnDetach();

            AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= IdentitiesChanged;
        }

        /// <summary>
        /// Clearing the cache under the lock makes the next LinkedIdentities read rebuild it from
        /// storage, even when no identity in the event matches. Only the first identity in the
        /// event whose Id matches the profile replaces the held one, and IdentityUpdated is then
        /// raised with null event args.
        /// </summary>
        void IdentitiesChanged(object sender, App.EventCoordinator.IdentityChangedEventArgs e)
        {
            lock (_Identity)
            {
                _LinkedIdentities = null;
            }

            _Dispatcher.Invoke(delegate
            {
                foreach (var i in e.Identities)
                {
                    if (i.Id == this._Identity.Id)
                    {
                        this._Identity = i;
                        this._IdentityUpdated(this, null);
                        break;
                    }
                }
            });
        }

        #region Chats
        /// <summary>
        /// Queries and sorts the feeds on a thread-pool task, then assigns Items after the await.
        /// Being async void, callers cannot await it or see when it finishes.
        /// </summary>
        async private void LoadChats()
        {
            var cs = Chats;
            cs.Items = await Task.Run(() =>
            {
                var feeds = App.Shared.Storage.Locked(sc => sc.App.ListFeedsForContact(_Identity.Id));
                feeds.Sort(ChatComparison);
                return feeds;
            });
        }

        /// <summary>
        /// Sorts the newest chats first. A feed with a RenderableTime comes before one with none.
        /// When the times are equal, including both null, the higher Favorite value wins, then the
        /// larger MemberCount, then the name in reverse case-insensitive order. For example, with
        /// equal times and member counts of 5 and 3, the 5-member feed comes first, and with names
        /// "Beta" and "Alpha", "Beta" comes first.
        /// </summary>
        int ChatComparison(Feed a, Feed b)
        {
            int r = 0;
            // Comparing nullables with != checks both presence and value, so this branch covers
            // one missing time or two different times.
            if (b.RenderableTime != a.RenderableTime)
            {
                if (b.RenderableTime == null)
                    r = -1;
                else if (a.RenderableTime == null)
                    r = 1;
                else
                    r = b.RenderableTime.Value.CompareTo(a.RenderableTime.Value);
            }
            else
            {
                r = b.Favorite.CompareTo(a.Favorite);
                if (r == 0)
                {
                    r = b.MemberCount.CompareTo(a.MemberCount);
                    if (r == 0)
                    {
                        r = String.Compare(b.Name, a.Name, StringComparison.CurrentCultureIgnoreCase);
                    }
                }
            }
            return r;
        }
        #endregion

        /// <summary>
        /// Marks the contact as always shown, and shows the toast only after that call completes.
        /// </summary>
        public async Task Pin(IContextProvider ctx)
        {
            await ContactManager.Instance.SetContactDisplaySetting(Identity.Id, DisplayIdentityType.ExplicitShow);
            PlatformTasks.Toast(ctx, Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} will now show in your contacts list.", "{0} is the name of the contact who is being shown from the contacts list"), Identity.Name), false);
        }

        /// <summary>
        /// Mirrors Pin with an explicit hide. The toast text comes from LocalizedUnPin, which is
        /// built from ProfileName.
        /// </summary>
        public async Task Unpin(IContextProvider ctx)
        {
            await ContactManager.Instance.SetContactDisplaySetting(Identity.Id, DisplayIdentityType.ExplicitHide);
            PlatformTasks.Toast(ctx, LocalizedUnPin, false);
        }

        /// <summary>
        /// A blocked contact gets an unblock prompt instead of a chat. Only a confirmed,
        /// non-cancelled result calls Unblock.
        /// </summary>
        public void OnChatClicked(IContextProvider ctx)
        {
            GA.TrackEvent(GA.Category.UI, GA.Action.ContactProfile, "StartFeed");

            if (_Identity.Blocked)
            {
                ExceptionSupport.DieOnException(PlatformTasks.ConfirmationDialog(ctx,
                    Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Unblock {0}", "{0} is the name of the person you want to unblock"), ProfileName),
                    Vernacular.Catalog.GetString("This user is currently BLOCKED. You will not receive messages they send to you.", null),
                    Vernacular.Catalog.GetString("Cancel"),
                    Vernacular.Catalog.GetString("Unblock"))
                    .ContinueWith(t => { if (t.IsCanceled == false && t.Result == true) if (!t.IsCanceled && t.Result) Unblock(ctx); }));
            }
            else
            {
                // first find out if a DF exists
                var getDF = ActionUtility.GetFeedForIdentities(new List<Identity> { Identity });
                // Once the direct-feed lookup finishes, an existing feed opens at once; otherwise
                // the user is asked before a new feed is created. Here ctx must implement
                // IUserProfileContext, or the cast throws.
                ExceptionSupport.DieOnException(getDF.ContinueWith(task =>
                {
                    var df = task.Result;
                    if (df != null)
                    {
                        ((IUserProfileContext)ctx).StartChat(df.Id);
                    }
                    else
                    {
                        ExceptionSupport.DieOnException(PlatformTasks.ConfirmationDialog(ctx, Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Chat with {0}", "{0} is the name of the person you want to chat with"), ProfileName), Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Do you want to start a new chat with {0}?", "{0} is the name of the person you want to chat with"), ProfileName), Vernacular.Catalog.GetString("Cancel"), Vernacular.Catalog.GetString("Start chat"))
                            .ContinueWith(t => { if (t.IsCanceled == false && t.Result == true) if (!t.IsCanceled && t.Result) StartDirectFeed((IUserProfileContext)ctx); }));
                    }
                }));
            }
        }

        /// <summary>
        /// Creates a direct feed for the profile's identity and opens it once it exists. A null
        /// result opens nothing.
        /// </summary>
        protected void StartDirectFeed(IUserProfileContext ctx)
        {
            var createDF = ActionUtility.CreateDirectFeedAsync(Identity);
            ExceptionSupport.DieOnException(createDF.ContinueWith(task =>
            {
                var df = task.Result;
                if (df != null)
                {
                    ctx.StartChat(df.Id);
                }
            }));
        }

        /// <summary>
        /// If the account is not real, only an alert is shown. Otherwise a message-processor action
        /// marks every identity linked to the account as blocked, sends a block control message
        /// with the account and the contact's current name, and then, on the dispatcher, asks the
        /// context to reload challenge requests. The context must implement IBlockContactHandler
        /// and IUserProfileContext.
        /// </summary>
        protected async Task Block(bool keepData, IContextProvider ctx)
        {
            // Get the account for the current identity, so that we can block all linked identities.
            var account = App.Shared.Storage.Locked(sc => sc.GetObjectById<MAccount>(Identity.AccountId));

            if (!account.Real )
            {
                PlatformTasks.AlertDialog(ctx, Vernacular.Catalog.GetString("Block"), "Not a user");
                return;
            }

            Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction((storage, commit) =>
            {
                // Re-read inside the action, so the identities are loaded from the storage the
                // processor passes in rather than from the earlier locked read.
                account = storage.GetObjectById<MAccount>(account.Id);

                foreach (var li in account.LinkedIdentities)
                {
                    var identity = storage.GetObjectByKey<Identity>(li);
                    identity.Blocked = true;

                    storage.UpdateObject(identity);
                    // Each changed identity is queued on the same coordinator whose
                    // IdentityChanged event this view model subscribes to.
                    AppPipelineProvider.Instance.EventCoordinator.QueueIdentityChangedEvent(identity);
                }

                var msg = new LDBlockContactRequest 
                { 
                    ContactDetails = new LDContactDetails
                    { 
                        Account = account.Account, 
                        Name = Identity.Name
                    }};

                // Sent with the same storage and commit as the identity updates, from the
                // processor thread.
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread(storage, commit, msg, null);      

                new DispatchAdapter().Invoke(() =>
                {
                    ((IBlockContactHandler)ctx).ReloadChallengeRequests();

                    if (((IUserProfileContext)ctx).IsDestroyed)
                        return;

                });
            });
        }

        /// <summary>
        /// Blocks only when the dialog result is true and the task was neither cancelled nor
        /// faulted. Block is then called with keepData true, and its errors are ignored.
        /// </summary>
        public void PromptBlock(IContextProvider ctx)
        {
            ExceptionSupport.IgnoreExceptions(
                PlatformTasks.ConfirmationDialog(ctx,
                    Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Block {0}", "{0} is a person. The title of a pop-up asking for confirmation that you want to block {0}. For example: Block Ben "), ProfileName),
                    LocalizedRemoveAllChatsPrevent,
                    Vernacular.Catalog.GetString("Cancel"),
                    LocalizedBlock).ContinueWith(task =>
                    {
                        if (!task.IsCanceled && !task.IsFaulted && task.Result)
                        {
                            ExceptionSupport.IgnoreExceptions(Block(true, ctx));
                            GA.TrackEvent(GA.Category.UI, GA.Action.ContactProfile, "BlockUser");
                        }
                    }));
        }

        /// <summary>
        /// Mirrors Block, but clears the Blocked flag, and the control message carries only the
        /// account. It contains no await, so it runs synchronously until the processor action is
        /// queued.
        /// </summary>
        public async void Unblock(IContextProvider ctx)
        {
            var account = App.Shared.Storage.Locked(sc => sc.GetObjectById<MAccount>(Identity.AccountId));

            if ( !account.Real)
            {
                PlatformTasks.AlertDialog(ctx, Vernacular.Catalog.GetString("Unblock"), "Not a user");
                return;
            }

            Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction((storage, commit) =>
            {
                account = storage.GetObjectById<MAccount>(account.Id);

                foreach (string li in account.LinkedIdentities)
                {
                    var identity = storage.GetObjectByKey<Identity>(li);
                    identity.Blocked = false;

                    storage.UpdateObject(identity);
                    AppPipelineProvider.Instance.EventCoordinator.QueueIdentityChangedEvent(identity);
                }

                var msg = new LDUnblockContactRequest { ContactAccount = account.Account };

                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread(storage, commit, msg, null);           

                new DispatchAdapter().Invoke(() =>
                {
                    ((IBlockContactHandler)ctx).ReloadChallengeRequests();

                    if (((IUserProfileContext)ctx).IsDestroyed)
                        return;

                });
            });       
        }

        public string LocalizedShowInContacts
        {
            get
            {
                return Vernacular.Catalog.GetString("Show in contacts");
            }
        }

        public string LocalizedBlock
        {
            get
            {
                return Vernacular.Catalog.GetString("Block", "You can block a user so they cannot contact you anymore.  https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_430.jpg");
            }
        }

        public string LocalizedRemoveAllChatsPrevent
        {
            get
            {
                return Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Are you sure you want to remove all chats with {0}, prevent future attempts to contact you, and flag them for being inappropriate?", "https://translations.example/translation/2014_June_V1/ProfileHtmlProvider_460.jpg"), ProfileName);
            }
        }

        /// <summary>
        /// Tries the stored name first, then the parsed principal, which shows a fixed localized
        /// label for the Facebook type and its value otherwise. With no principal at all, it
        /// returns a localized "No name".
        /// </summary>
        public string ProfileName
        {
            get
            {
                if (Identity.Name != null)
                    return Identity.Name;
                if (Identity.Principal != null)
                {
                        if (Identity.ParsedPrincipal.Type == RawIdentity.IdentityType.Facebook)
                            return Vernacular.Catalog.GetString("Facebook User");
                        return Identity.ParsedPrincipal.Value;
                }
                return Vernacular.Catalog.GetString("No name");
            }
        }

        public string LocalizedContactDetails
        {
            get
            {
                return Vernacular.Catalog.GetString("Contact details");
            }
        }

        public string LocalizedChatsInCommon
        {
            get
            {
                // Returned with its {0} placeholder still unfilled, unlike the formatted strings
                // here.
                return Vernacular.Catalog.GetString("Chats in common: {0}");
            }
        }

        public string LocalizedUnPin
        {
            get
            {
                // Formatted on each read, so it reflects the current ProfileName.
                return Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} is now hidden from your contacts list.", "{0} is the name of the contact who is being hidden from the contacts list"), this.ProfileName);
            }
        }

        /// <summary>
        /// Static, unlike the other strings, so it can be read without an instance.
        /// </summary>
        public static string LocalizedAlreadyBlocked
        {
            get
            {
                return Vernacular.Catalog.GetString("You blocked this person.");
            }
        }

        public string LocalizedJoinOmletArcade
        {
            get
            {
                return Vernacular.Catalog.GetString("Join Omlet Arcade!");
            }
        }

        public string LocalizedJoinArcade
        {
            get
            {
                return Vernacular.Catalog.GetString("Join Omlet Arcade to see this person's gamer profile!");
            }
        }

        public string LocalizedNotnow
        {
            get
            {
                return Vernacular.Catalog.GetString("Not Now");
            }
        }

        public string LocalizedOK
        {
            get
            {
                return Vernacular.Catalog.GetString("OK");
            }
        }

        /// <summary>
        /// Implemented by the context passed to Block and Unblock, which cast it in order to reload
        /// challenge requests after the change.
        /// </summary>
        public interface IBlockContactHandler
        {
            void ReloadChallengeRequests();
        }

        /// <summary>
        /// Signature of IdentityUpdated. IdentitiesChanged raises it with this view model as sender
        /// and null event args.
        /// </summary>
        public delegate void OnIdentityUpdated(object sender, EventArgs e);
    }
}
