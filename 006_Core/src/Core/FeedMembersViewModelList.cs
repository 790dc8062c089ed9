/*
 * Keeps the member list of one chat in step with storage. Attaching subscribes to feed-change
 * events and starts a reload, and detaching unsubscribes. Each reload goes through the
 * time-limited runner, reads members on a background task under the storage lock, and then
 * replaces Items with the result. Members are listed only when the stored feed exists and has
 * write access; otherwise the list is set to empty.
 */
using System;
using System.Collections.Generic;
using Core.Model;
using Core.App;
using Core.Messaging;
using Newtonsoft.Json;
using Core.Html;
using System.Threading.Tasks;
using Core.Util;

namespace Core
{
    public class FeedMembersViewModelList : ViewModelList<FeedMemberItem>
    {
        private readonly Feed _Feed;

        /// <summary>
        /// The base list receives null; items arrive only when the first reload finishes.
        /// </summary>
        public FeedMembersViewModelList(Feed feed)
            : base(null)
        {
            _Feed = feed;
        }

        protected override void OnAttach()
        {
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged+=FeedChanged;
            TimeLimitedReloadMembers();
        }

        protected override void OnDetach()
        {
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged-=FeedChanged;
        }

        void FeedChanged(object s, EventCoordinator.FeedChangedEventArgs e)
        {
            // The event is raised for every feed, so changes to other chats are ignored.
            if (e.Feed.Id != _Feed.Id)
                return;
            TimeLimitedReloadMembers();
        }

        void TimeLimitedReloadMembers()
        {
         // Reloads go through the runner under a fixed key with the default limit instead of
         // calling ReloadMembers directly.
         TimeLimitedActionRunner.Perform("FeedMembersViewModelList", this, TimeLimitedActionRunner.DefaultLimit, ReloadMembers);
        }

        /// <summary>
        /// Being async void, exceptions from the load cannot be awaited or caught by callers, and
        /// Items is set only after the background work returns.
        /// </summary>
        async void ReloadMembers()
        {
            List<FeedMemberItem> members =
                await Task<List<FeedMemberItem>>.Run(() =>
                    {
                        List<FeedMemberItem> feedMembers;

                        lock (App.Shared.Storage)
                        {
                            // The feed is read again by id instead of trusting _Feed, so a write
                            // access lost since construction empties the list.
                            var f = App.Shared.Storage.GetObjectById<Feed>(_Feed.Id);
                            if (f != null && f.HasWriteAccess)
                            {
                                feedMembers = App.Shared.Storage.App.MasterIdentitiesForFeed<FeedMemberItem> (_Feed);

                            }
                            else
                            {
                                feedMembers = new List<FeedMemberItem>();
                            }

                        }
                        return feedMembers;
                    });
            // Runs after the await, so the whole list is replaced in one assignment.
            Items = members;
        }
    }
}
