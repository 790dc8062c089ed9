/*
 * Keeps a list of blocked contacts read from shared storage, leaving out those owned through a
 * temporary group-chat owner identity. Attaching subscribes to identity changes and starts a first
 * load; each identity change starts another, and detaching unsubscribes and disposes the runner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.App;
using Core.Model;
using static Core.AppModel.AppStorageContext;
using Core.Util;

namespace Core
{
    public class BlockedContactsViewModelList : ViewModelList<BlockedContactsItem>
    {
        private LimitedActionRunner _BlockedReloader;

        public BlockedContactsViewModelList() : base(null)
        {
        }

        protected override void OnAttach()
        {
            base.OnAttach();
            App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += OnIdentityChanged;
            // Loads go through this runner rather than calling ReloadBlocked directly, and the
            // runner is created only here, so OnDetach has to follow OnAttach.
            _BlockedReloader = new LimitedActionRunner(80, ReloadBlocked);
            _BlockedReloader.Execute();
        }

        protected override void OnDetach()
        {
            App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= OnIdentityChanged;
            _BlockedReloader.Dispose();
        }

        private void OnIdentityChanged(object sender, EventCoordinator.IdentityChangedEventArgs args)
        {
            _BlockedReloader.Execute();
        }

        private void ReloadBlocked()
        {
            List<BlockedContactsItem> items;

            lock (Shared.Storage)
            {
                // The query and each per-item account and identity lookup run under the storage
                // lock; Items is assigned only after the lock is released.
                items = Shared.Storage.App.ListBlockedContacts<BlockedContactsItem>()
                .Where(x =>
                {
                    // only display the blocked friends here
                    MAccount ownerAccount = Shared.Storage.GetObjectById<MAccount>(x.AccountId);                    
                    Identity ownerIdentity = Shared.Storage.GetObjectByKey<Identity>(RawIdentity.Create(ownerAccount.Account, RawIdentity.IdentityType.Gartevia).ToString()); ;
                    // An item is kept when the TemporaryGroupChatOwnerIdentity bit is clear in the
                    // flags of the owning account's Gartevia identity.
                    return (ownerIdentity.Flags & (long)Identity.DatabaseFlags.TemporaryGroupChatOwnerIdentity) == 0;
                }).ToList();
            }
            Items = items;
        }
    }
}
