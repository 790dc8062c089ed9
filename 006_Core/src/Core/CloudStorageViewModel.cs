/*
 * Builds the cloud-storage settings screen. When no provider is configured, the list holds a
 * connect option for each offered service. When one is configured, it holds a single entry for
 * that provider, with its quota and a disconnect action. Connected and Disconnected push the
 * change through the client message processor, which sends a control request from its own thread,
 * and the list is rebuilt only after that task finishes. The list also rebuilds itself each time
 * it is attached. Each item carries an action that the platform layer runs against its
 * ICloudStorageHandler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Core.Model;
using Core.Messaging;
using Gartevia;
using Core.App;
using Vernacular;

namespace Core
{
    public class CloudStorageViewModel : ViewModel
    {
        /// <summary>
        /// Child list that the platform renders; it is rebuilt by Connected, Disconnected and its
        /// own OnAttach.
        /// </summary>
        public CloudStorageViewModelList CloudStorageList;

        public CloudStorageViewModel()
        {
            CloudStorageList = new CloudStorageViewModelList();
            RegisterViewModel(CloudStorageList);
        }

        /// <summary>
        /// Call after a provider has been signed in and CloudProvider.Configuration holds its
        /// settings; pass sync_to_server false when the server already has this configuration, so
        /// only the list is refreshed.
        /// </summary>
        public void Connected(string CloudName, bool sync_to_server = true)
        {
            // Tracking reads Provider from the configuration, so it is skipped when there is none;
            // the reload below still runs.
            if (CloudProvider.Configuration != null)
                GA.TrackEvent(GA.Category.SignIn, GA.Action.CloudStorage, CloudProvider.Configuration.Provider, null);

            // The reload is chained with ContinueWith, so it runs after the send task ends,
            // whether that task succeeded or faulted, and the list then reflects the configuration
            // as it stands.
            if (sync_to_server)
                Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
                {
                    Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread(storage, commit, new LDSetCloudConfigRequest() {
                        Config = CloudProvider.Configuration,
                    }, null);
                }).ContinueWith(t => CloudStorageList.ReloadListItem());
            else
                CloudStorageList.ReloadListItem();
        }

        /// <summary>
        /// The configuration is cleared inside the processor action, on the same thread that sends
        /// the disconnect request, before the list is reloaded from it.
        /// </summary>
        public void Disconnected()
        {
            Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                CloudProvider.Configuration = null;
                Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread(storage, commit, new LDDisconnectCloudSyncRequest(), null);
            }).ContinueWith(t => CloudStorageList.ReloadListItem());
        }

        // Localization
        public string LocalizedConnectedHeaderText { get { return Catalog.GetString("Your messages have been archived into the following storage option"); } }
        public string LocalizedDisconnectedHeaderText { get { return Catalog.GetString("Omlet server only stores chat data for 2 weeks. Connect to a cloud storage option below to archive your messages.\n", "https://translations.example/2014_June_V1/CloudStorageHtmlProvider_58.jpg"); } }
        public string LocalizedOutOrSpaceHeaderText {
            get { 
                return Catalog.GetString ("Omlet messages can no longer be archived to the storage option below, because it has run out of space.\nPlease add storage space to continue to save your data.", "https://translations.example/2014_June_V1/CloudStorageHtmlProvider_58.jpg");
            }
        }

        /// <summary>
        /// Implemented by the platform layer; each CloudStorageItem.ItemAction calls exactly one of
        /// these methods on it.
        /// </summary>
        public interface ICloudStorageHandler : Html.IContextProvider
        {
            void ConnectDropbox();
            void Disconnect();
            void ConnectBox();
            void ConnectBaiduPCS();
            void ConnectOneDrive();
            void ConnectGoogleDrive();
        }

    }

    /// <summary>
    /// One row of the storage list: ShowClose is true only for the connected provider's row, and
    /// AvailableQuota is set only there.
    /// </summary>
    public class CloudStorageItem
    {
        public CloudStorageItem(ServiceType type, string servicename, bool showIndicator, bool showclose, Action<CloudStorageViewModel.ICloudStorageHandler> itemAction, CloudQuota availableQuota = null)
        {
            this.Type = type;
            this.ServiceName = servicename;
            this.ShowIndicator = showIndicator;
            this.AvailableQuota = availableQuota;
            this.ShowClose = showclose;
            this.ItemAction = itemAction;
        }

        public ServiceType Type { get; set; }

        public CloudQuota AvailableQuota { get; set; }

        public string ServiceName { get; set; }

        public bool ShowIndicator { get; set; }

        public bool ShowClose { get; set; }

        /// <summary>
        /// Runs the row's behaviour against the handler, either a Connect method for an option or
        /// Disconnect for the connected provider.
        /// </summary>
        public Action<CloudStorageViewModel.ICloudStorageHandler> ItemAction { get; set; }

        /// <summary>
        /// The member names are compared case-insensitively with
        /// CloudProvider.Configuration.Provider by ToString, except OmStore, which is matched
        /// exactly.
        /// </summary>
        public enum ServiceType
        {
            Dropbox,
            Box,
            BaiduPCS,
            OneDrive,
            GoogleDrive,
            OmStore
        }
    }

    public class CloudStorageViewModelList : ViewModelList<CloudStorageItem>
    {
        public CloudStorageViewModelList() : base(null)
        {
        }

        /// <summary>
        /// Refreshes on every attach, so a screen reopened after a change elsewhere shows the
        /// current provider.
        /// </summary>
        protected override void OnAttach()
        {
            base.OnAttach();

            ReloadListItem();
        }

        protected override void OnDetach()
        {
            base.OnDetach();
        }

        /// <summary>
        /// The items are built on a worker task, and Items is assigned after the await, replacing
        /// the whole list at once.
        /// </summary>
        public async void ReloadListItem()
        {
            Items = await Task.Run(() => GetCloudItems());
        }


        /// <summary>
        /// Builds either the connect options or the single connected row, never both, because the
        /// two branches test opposite conditions on Provider.
        /// </summary>
        private async Task<List<CloudStorageItem>> GetCloudItems()
        {
            var items = new List<CloudStorageItem>();

            if (CloudProvider.Configuration.Provider == null)
            {
                // Outside China, four services are offered before Baidu, which is offered in every
                // region.
                if (!PlatformUtils.IsChina)
                {
                    items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.Dropbox, LocalizedDropbox, true, false, ctx => ctx.ConnectDropbox()));
                    items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.Box, LocalizedBox, true, false, ctx => ctx.ConnectBox()));
                    items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.OneDrive, LocalizedOneDrive, true, false, ctx => ctx.ConnectOneDrive()));
                    items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.GoogleDrive, LocalizedGoogleDrive, true, false, ctx => ctx.ConnectGoogleDrive()));
                }

                items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.BaiduPCS, LocalizedBaidu, true, false, ctx => ctx.ConnectBaiduPCS()));
            }

            if (CloudProvider.Configuration.Provider != null)
            {
                // The quota is fetched once and attached to whichever row matches the provider
                // below.
                CloudQuota quota = await CloudProvider.CheckAvailableSpace();
                // Example: a Provider of "dropbox" or "DROPBOX" matches ServiceType.Dropbox here;
                // a Provider that matches no branch leaves the list empty.
                if ((CloudStorageItem.ServiceType.Dropbox).ToString().Equals(CloudProvider.Configuration.Provider, StringComparison.OrdinalIgnoreCase))
                {
                    items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.Dropbox, LocalizedDropbox, true, true, ctx => ctx.Disconnect(), quota));
                }
                else if ((CloudStorageItem.ServiceType.Box).ToString().Equals(CloudProvider.Configuration.Provider, StringComparison.OrdinalIgnoreCase))
                {
                    items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.Box, LocalizedBox, true, true, ctx => ctx.Disconnect(), quota));
                }
                else if ((CloudStorageItem.ServiceType.BaiduPCS).ToString().Equals(CloudProvider.Configuration.Provider, StringComparison.OrdinalIgnoreCase))
                {
                    items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.BaiduPCS, LocalizedBaidu, true, true, ctx => ctx.Disconnect(), quota));
                }
                else if ((CloudStorageItem.ServiceType.OneDrive).ToString().Equals(CloudProvider.Configuration.Provider, StringComparison.OrdinalIgnoreCase))
                {
                    items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.OneDrive, LocalizedOneDrive, true, true, ctx => ctx.Disconnect(), quota));
                }
                else if ((CloudStorageItem.ServiceType.GoogleDrive).ToString().Equals(CloudProvider.Configuration.Provider, StringComparison.OrdinalIgnoreCase))
                {
                    items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.GoogleDrive, LocalizedGoogleDrive, true, true, ctx => ctx.Disconnect(), quota));
                }
                else if (CloudProvider.Configuration.Provider.Equals("OmStore"))
                {
                    items.Add(new CloudStorageItem(CloudStorageItem.ServiceType.OmStore, LocalizedConnectOmStore, true, true, ctx => ctx.Disconnect(), quota));
                }
            }

            return items;
        }

        // Localization
        public string LocalizedDropbox { get { return Catalog.GetString("Dropbox", "https://translations.example/2014_June_V1/CloudStorageHtmlProvider_83.jpg");  } }
        public string LocalizedBox { get { return Catalog.GetString("Box", "Box is the name of a cloud storage company that is one of the options to select under the cloud storage setting; https://translations.example/2014_June_V1/CloudStorageHtmlProvider_90.jpg");  } }
        public string LocalizedBaidu { get { return Catalog.GetString("Baidu", "https://translations.example/2014_June_V1/CloudStorageHtmlProvider_97.jpg");  } }
        public string LocalizedOneDrive { get { return Catalog.GetString("OneDrive", "https://translations.example/2014_June_V1/CloudStorageHtmlProvider_97.jpg");  } }
        public string LocalizedGoogleDrive { get { return Catalog.GetString("Google Drive", "'Google Drive' is the name of a cloud storage company that is one of the options to select under the cloud storage setting; https://translations.example/2014_June_V1/CloudStorageHtmlProvider_90.jpg");  } }
        /// <summary>
        /// Returned as is, without going through the translation catalog.
        /// </summary>
        public string LocalizedConnectOmStore { get { return "OmStore"; } }
    }
}
