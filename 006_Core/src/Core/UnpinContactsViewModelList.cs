/*
 * Lists pinned contacts as UnpinContactsItem rows. Attaching subscribes to identity changes and
 * creates a LimitedActionRunner that reloads the list from storage, once at once and again after
 * each identity change. Detaching unsubscribes and disposes the runner.
 */
using System.Linq;
using Core.Model;
using Core.Util;
using System.Collections.Generic;
using static Core.AppModel.AppStorageContext;

namespace Core
{
    public class UnpinContactsItem : ContactItemParameters
    {
        public UnpinContactsItem() : base() { }
        private string _DisplayPrincipal;
        private string _DisplayName;

        public string DisplayName
        {
            // Falls back to ContactName whenever _DisplayName is null.
            get { return _DisplayName ?? this.ContactName; }
        }

        public string DisplayPrincipal
        {
            get { return _DisplayPrincipal ?? this.ContactPrincipal; }
        }
    }

    public class UnpinContactsViewModelList : ViewModelList<UnpinContactsItem>
    {
        LimitedActionRunner _UnpinReloader;

		public UnpinContactsViewModelList() : base(null) { }

        protected override void OnAttach()
        {
            base.OnAttach();
            App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += OnIdentityChanged;
            // The runner is created only on attach, so OnIdentityChanged depends on OnAttach
            // having run.
            _UnpinReloader = new LimitedActionRunner(80, ReloadUnpin);
            _UnpinReloader.Execute();
        }

        protected override void OnDetach()
        {
            App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= OnIdentityChanged;
            _UnpinReloader.Dispose();
        }

        void OnIdentityChanged(object sender, App.EventCoordinator.IdentityChangedEventArgs args)
        {
            _UnpinReloader.Execute();
        }

        void ReloadUnpin()
        {
            List<UnpinContactsItem> result;
            lock (App.Shared.Storage)
            {
                // ToList enumerates the pinned contacts inside the lock; Items is assigned after
                // the lock is released.
                result = App.Shared.Storage.App.ListPinContacts<UnpinContactsItem>().ToList();
            }
            Items = result;

        }
    }
}
