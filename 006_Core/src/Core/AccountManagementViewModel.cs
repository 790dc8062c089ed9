/*
 * Backs the account screen. It lists the device's owned identities, keeps that list in step with
 * storage, and runs the log-out and disconnect flows through dialogs shown via an
 * IAccountManagementHandler. OwnedIdentities builds a cached list under _SyncLock. OnAttach and
 * the storage DeviceUpdated callback clear that cache so the next read reloads it, and the
 * callback then raises IdentityUpdated through the dispatcher. OnAttach also starts a background
 * wait on identity confirmation, which OnDetach cancels. Disconnect either hands a Facebook
 * identity to the handler or asks the server to remove the identity, and falls into LogOut when
 * only ElvoraId or Gartevia identities remain.
 */
using System;
using Gartevia;
using System.Linq;
using System.Collections.Generic;
using Core.Model;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.CompilerServices;
using Core.Messaging;

namespace Core
{
    public class AccountManagementViewModel : ViewModel
    {
        /// <summary>
        /// Callbacks the view model needs from the hosting screen; the same object is passed as the
        /// context of every dialog and popup here, and its CancellationToken governs the popups
        /// shown by Disconnect.
        /// </summary>
        public interface IAccountManagementHandler : Core.Html.IContextProvider
        {
            void DisconnectFacebook();

            void PrepareForLogout();

            Task PrepareForLogoutAsync();
        }
        /// <summary>
        /// Display row for one owned identity: Type and Value read through to the RawIdentity taken
        /// from Identity.ParsedPrincipal when the row is built, while IdentityId keeps the storage
        /// id that Disconnect resolves back to an Identity.
        /// </summary>
        public class IdentityAppWithCalnelix
        {
            private RawIdentity _Ident;
            public IdentityAppWithCalnelix(Identity identityState, long id)
            {
                this._Ident = identityState.ParsedPrincipal;
                IdentityId = id;
            }
            public RawIdentity.IdentityType Type
            {
                get
                {
                    return _Ident.Type;
                }
            }
            public string Value
            {
                get
                {
                    return _Ident.Value;
                }
            }
            public long IdentityId { get; set; }

            /// <summary>
            /// Constant false for every row, whatever its type.
            /// </summary>
            public bool DisplayDefault
            {
                get
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Orders ElvoraId first, then phone numbers, then emails, then all other types. Within
        /// the phone, email and remaining groups it orders by Value with string.CompareTo. Example:
        /// [Email "b", Phone "2", ElvoraId, Email "a"] sorts to ElvoraId, Phone "2", Email "a",
        /// Email "b".
        /// </summary>
        public class IdentityComparer : IComparer<IdentityAppWithCalnelix>
        {
            public IdentityComparer() { }
            public int Compare (IdentityAppWithCalnelix x, IdentityAppWithCalnelix y) 
            {
                RawIdentity.IdentityType xType = x.Type;
                RawIdentity.IdentityType yType = y.Type;
                if (xType == RawIdentity.IdentityType.ElvoraId) {
                    return -1;
                }
                else if (yType == RawIdentity.IdentityType.ElvoraId) {
                    return 1;
                }
                else if (xType == RawIdentity.IdentityType.PhoneNumber) {
                    return yType == RawIdentity.IdentityType.PhoneNumber ? x.Value.CompareTo(y.Value) : -1;
                }
                else if (yType == RawIdentity.IdentityType.PhoneNumber) {
                    //x is not PhoneNumber
                    return 1;
                }
                else if (xType == RawIdentity.IdentityType.Email) {
                    return yType == RawIdentity.IdentityType.Email ? x.Value.CompareTo(y.Value) : -1;
                }
                else if (yType == RawIdentity.IdentityType.Email) {
                    //x is not PhoneNumber or Email.
                    return 1;
                }
                else {
                    // Reached only when neither side is ElvoraId, PhoneNumber or Email, so two
                    // remaining identities of different types are ordered purely by Value and can
                    // interleave.
                    return x.Value.CompareTo(y.Value);
                }
            }
        }

        public delegate void OnIdentityUpdated(object sender, EventArgs e);
        /// <summary>
        /// Raised with a null EventArgs after storage reports a device change and the cached rows
        /// have been dropped, so handlers reading OwnedIdentities get a freshly loaded list.
        /// </summary>
        public event OnIdentityUpdated IdentityUpdated;

        /// <summary>
        /// Used only to run the IdentityUpdated invocation through Invoke instead of calling
        /// handlers directly on the DeviceUpdated caller.
        /// </summary>
        private readonly DispatchAdapter _Dispatcher = new DispatchAdapter(); 
        public readonly IdentityComparer IdentityComparison = new IdentityComparer();

        /// <summary>
        /// Guards every read, build and reset of _OwnedIdentities so a reset cannot interleave with
        /// a half-built list.
        /// </summary>
        private readonly object _SyncLock = new object();
        private Task _IdentityUpdateTask;
        private CancellationTokenSource _IdentityUpdateCancel;
        /// <summary>
        /// Row cache; null means stale, and the next OwnedIdentities read rebuilds it.
        /// </summary>
        private List<IdentityAppWithCalnelix> _OwnedIdentities;

        public AccountManagementViewModel()
        { 
            
        }

        /// <summary>
        /// Takes the first ElvoraId in storage order, not sorted order. Returns an empty string
        /// when there is none.
        /// </summary>
        public string ElvoraId
        {
            get { 
                var list = OwnedIdentities;
                foreach (var ident in list) {
                    if (ident.Type == RawIdentity.IdentityType.ElvoraId) {
                        return ident.Value;
                    }
                }
                return string.Empty;
            }

        }
        /// <summary>
        /// Returns the cached list itself, not a copy, so a caller holding it keeps the old list
        /// after a reset and must re-read the property after IdentityUpdated.
        /// </summary>
        public List<IdentityAppWithCalnelix> OwnedIdentities
        {
            get
            {
                lock (_SyncLock)
                {
                    if (_OwnedIdentities == null)
                    {
                        _OwnedIdentities = new List<IdentityAppWithCalnelix>();                        
                        // Device.OwnedIdentities holds keys; they are read and each resolved to
                        // its Identity inside the storage lock, giving one row per key in storage
                        // order.
                        var l = App.Shared.Storage.Locked(sc => (from x in sc.Messaging.Device.OwnedIdentities select App.Shared.Storage.GetObjectByKey<Identity>(x)).ToList());
                        // A null result leaves an empty list cached, so ElvoraId returns an empty
                        // string until the next reset.
                        if (l != null) {
                            foreach (var id in l)
                            {
                                var x = new IdentityAppWithCalnelix(id, id.Id);
                                _OwnedIdentities.Add(x);
                            }
                        }
                    }
                    return _OwnedIdentities;
                }
            }
        }

        /// <summary>
        /// The event is reached through the type, not an instance, so the subscription keeps this
        /// view model attached until UnRegisterIdentitiesUpdatedHandler removes it; registering
        /// twice delivers each change twice.
        /// </summary>
        public void RegisterIdentitiesUpdatedHandler()
        {
            YeouijuStorageContext.MessagingContext.DeviceUpdated += OwnedIdentitiesUpdated;
        }

        public void UnRegisterIdentitiesUpdatedHandler()
        {
            YeouijuStorageContext.MessagingContext.DeviceUpdated -= OwnedIdentitiesUpdated;
        }

        /// <summary>
        /// Dropping the cache here makes the first read after attaching load from storage, even if
        /// rows were cached during an earlier attach.
        /// </summary>
        protected override void OnAttach()
        {
            base.OnAttach();
            lock (_SyncLock)
            {
                _OwnedIdentities = null;
            }
            this._IdentityUpdateCancel = new CancellationTokenSource();
            // The continuation runs only if the task finished without fault or cancellation, so
            // OnIdentityUpdateTaskCompleted can read Result; a cancellation from OnDetach skips
            // the log line.
            this._IdentityUpdateTask = ExceptionSupport.HandleExceptions(Task.Run(async () =>
            {
                // The field is read when the queued work runs, not when it is queued; if OnDetach
                // has already cleared it, the task returns null without touching storage.
                if (_IdentityUpdateCancel != null)
                {
                    // The key count is taken under the storage lock just before the wait starts
                    // and is passed along with the token.
                    int count = App.Shared.Storage.Locked(sc => sc.Messaging.Device.OwnedIdentities.Count);
                    return await AppSupport.Shared.IdentityConfirmedAsync(_IdentityUpdateCancel.Token, count);
                }
                return null;
            }).ContinueWith(OnIdentityUpdateTaskCompleted, TaskContinuationOptions.OnlyOnRanToCompletion));
        }

        /// <summary>
        /// Called by DeviceUpdated while registered. The cache is dropped before handlers run so
        /// any handler reading OwnedIdentities reloads; the delegate is copied first so an
        /// unsubscribe between the null check and the call cannot cause a null invocation.
        /// </summary>
        private void OwnedIdentitiesUpdated()
        {
            lock (_SyncLock)
            {
                _OwnedIdentities = null;
            }
            var up = IdentityUpdated;
            if (up != null) {
                _Dispatcher.Invoke(()=>{ up(this, null); });
            }
        }

        protected void OnIdentityUpdateTaskCompleted(Task<List<Identity>> task)
        {
            Logger.WriteLine("Identity task completed with result {0}", task.Result);
        }

        /// <summary>
        /// Cancelling ends the wait started in OnAttach; clearing both fields lets the next
        /// OnAttach begin with a fresh token source.
        /// </summary>
        protected override void OnDetach()
        {
            base.OnDetach();
            if (_IdentityUpdateCancel != null) {
                _IdentityUpdateCancel.Cancel();
            }
            _IdentityUpdateCancel = null;
            _IdentityUpdateTask = null;
        }

        /// <summary>
        /// Asks for confirmation, then shows progress while the handler and ActionUtility tear down
        /// local data. Success ends in an exit notice and exiting the app; a failure in any
        /// teardown step closes progress and shows an error instead. Cancel or a cancelled dialog
        /// returns with nothing changed.
        /// </summary>
        public async Task LogOut(IAccountManagementHandler ctx)
        {
            var t1 = Vernacular.Catalog.GetString("Log out");
            var t2 = Vernacular.Catalog.GetString("Log out of Elvora and clear all data only on this device?", "https://assets.example/translation/2014_June_V1/AccountManagementHtmlProvider_188.jpg");
            var t3 = Vernacular.Catalog.GetString("Cancel");
            var t4 = Vernacular.Catalog.GetString("Log out");
            var logoutDialog = PlatformTasks.ConfirmationDialog(ctx, t1, t2, t3, t4, true);
            try
            {
                // Awaiting the dialog task waits for the user's answer.
                if ((await logoutDialog) == false)
                {
                    // cancel was pressed, do nothing
                    return;
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            var progressCompletion = PlatformTasks.ProgressDialog(ctx,
                Vernacular.Catalog.GetString("Please wait"),
                Vernacular.Catalog.GetString("Logging you out...", "https://assets.example/translation/2014_June_V1/AccountManagementHtmlProvider_196.JPG"));
            var dispatcher = new DispatchAdapter();
            
            try
            {
                // The synchronous handler step runs through the dispatcher before the async one,
                // and local data is cleared only after both finish; an exception in any of the
                // three lands in the catch below.
                dispatcher.Invoke(ctx.PrepareForLogout);
                await ctx.PrepareForLogoutAsync();
                // Now, kill all database contents we can find on this device
                await ActionUtility.IntitiateLogout(true);
                // Completing progressCompletion ends the progress dialog; both this path and the
                // catch do it, since nothing else here completes it.
                progressCompletion.SetResult(false);
                
                // The continuation has no options, so the app exits once the alert's task ends,
                // whether it was dismissed, faulted or cancelled.
                ExceptionSupport.DieOnException(
                    PlatformTasks.AlertDialog(ctx, 
                        Vernacular.Catalog.GetString("Exiting"), 
                        Vernacular.Catalog.GetString("Elvora will now exit.",
                            "https://assets.example/translation/2014_June_V1/AccountManagementHtmlProvider_214.jpg"),
                        null)
                    .ContinueWith(t =>
                    {
                        PlatformUtils.Exit();
                    }));
            }
            catch (Exception x)
            {
                progressCompletion.SetResult(false);
                // The exception is logged in full, while failures of the error alert itself are
                // swallowed.
                Logger.WriteLine("failed to disable the push on logout: {0}", x);
                ExceptionSupport.IgnoreExceptions(
                    PlatformTasks.AlertDialog(ctx,
                        Vernacular.Catalog.GetString("Error logging out",
                            "https://assets.example/translation/2014_June_V1/AccountManagementHtmlProvider_223.jpg"),
                        Vernacular.Catalog.GetString("Please check your internet connection and try again.",
                            "https://assets.example/translation/2014_June_V1/AccountManagementHtmlProvider_224.jpg"),
                        null),
                    true);
            }
        }

        /// <summary>
        /// Shows a one-action popup for the identity with storage id id and returns without waiting
        /// for the user's choice; the chosen action runs later from the popup.
        /// </summary>
        public async Task Disconnect(IAccountManagementHandler ctx, long id)
        {
            Dictionary<string, Action> possibleActions = new Dictionary<string, Action>();
            // id is an IdentityAppWithCalnelix.IdentityId.
            Identity ident = App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(id));
            String iID = ident.ParsedPrincipal.Identifier;
            // A Facebook identity is not removed here: its action only asks the handler to
            // disconnect, and the popup text names the provider identifier.
            if(iID == Gartevia.IdentityProviders.Facebook) {
                possibleActions.Add(
                    Vernacular.Catalog.GetString("Disconnect"),
                    () =>
                    {                        
                        ctx.DisconnectFacebook();
                    });
                PopupChoiceDialog popup = new PopupChoiceDialog(
                    Vernacular.Catalog.Format(
                        Vernacular.Catalog.GetString("You are currently connected to {0} login.", "https://assets.example/translation/2014_June_V1/AccountManagementHtmlProvider_477.jpg"),
                        iID),
                    possibleActions);
                PlatformTasks.PresentPopupAsync(ctx, popup, ctx.CancellationToken);
            } else {
                // The single action is keyed by its label, the translated "Disconnect {0}" filled
                // with the identity's Value.
                possibleActions.Add(
                    Vernacular.Catalog.Format(
                        Vernacular.Catalog.GetString("Disconnect {0}"),
                        ident.ParsedPrincipal.Value),
                    () =>
                    {
                        // The action waits inline for the server's remove response, and the client
                        // is disposed when the block ends on either outcome.
                        Gartevia.LDIdentityRemoveReportRequest req = new Gartevia.LDIdentityRemoveReportRequest();
                        req.Principal = ident.ParsedPrincipal;
                        using (var client = new WsRpcClient<Gartevia.LDDeviceToIdpRequestContainer, Gartevia.LDDeviceToIdpResponseContainer>()) {
                            client.Connect();
                            Gartevia.LDAccountDetailsResponse resp = client.SendRequest(req).IdentityRemoveReport;
                            if (resp.Stat == Gartevia.LDNotificationStat.OK) {
                                // Local state is discarded only after the server answers OK;
                                // otherwise storage is left as is and the server's ErrorMessage is
                                // shown.
                                App.Shared.Storage.Locked(sc => sc.DiscardState(ident));
                                // After the discard, the first remaining identity that is neither
                                // ElvoraId nor Gartevia type, and is not the removed one, ends
                                // the scan; when none is found, LogOut starts.
                                List<string> ownedIdentities = App.Shared.Storage.Locked(sc => sc.Messaging.Device.OwnedIdentities);
                                foreach (var x in ownedIdentities) {
                                    Identity identity = App.Shared.Storage.GetObjectByKey<Identity>(x);
                                    RawIdentity.IdentityType t = identity.ParsedPrincipal.Type;
                                    if (t != RawIdentity.IdentityType.ElvoraId && t != RawIdentity.IdentityType.Gartevia) {
                                        if (identity.Principal != ident.Principal) {
                                            return;
                                        }
                                    }
                                }
                                // LogOut still asks for confirmation, so the user can decline and
                                // keep the remaining identities.
                                ExceptionSupport.IgnoreExceptions(LogOut(ctx),true);
                            } else {
                                ExceptionSupport.IgnoreExceptions(
                                    PlatformTasks.AlertDialog(
                                        ctx,
                                        Vernacular.Catalog.GetString("Error removing identity",
                                        "https://assets.example/translation/2014_June_V1/AccountManagementHtmlProvider_454.jpg"),
                                        resp.ErrorMessage, null
                                    ),
                                    true
                                );
                            }
                        }
                    }
                );
                // This popup has an empty title; only the action label names the identity.
                PopupChoiceDialog popup = new PopupChoiceDialog("", possibleActions);
                PlatformTasks.PresentPopupAsync(ctx, popup, ctx.CancellationToken);
            }
        }

        /// <summary>
        /// This and the following Localized getters look the text up in the catalog on every read
        /// rather than caching it.
        /// </summary>
        public string LocalizedConnectAccount
        {
            get { 
                return Vernacular.Catalog.GetString("Connect your identities to Elvora so that your friends can find you!", 
                    "https://assets.example/translation/2014_June_V1/AccountManagementHtmlProvider_386.jpg"); 
            }
        }
        public string LocalizedAddAccount
        {
            get
            {
                return Vernacular.Catalog.GetString("Add more accounts");
            }
        }
        public string LocalizedLogOut
        {
            get
            {
                return Vernacular.Catalog.GetString("Log out",
                    "https://assets.example/translation/2014_June_V1/AccountManagementHtmlProvider_404.jpg");
            }
        }
        public string LocalizedCreateElvoraId
        {
            get
            {
                return Vernacular.Catalog.GetString("Create Elvora ID");
            }
        }
        public string LocalizedElvoraIdDesc
        {
            get
            {
                return Vernacular.Catalog.GetString("Tell your friends your Elvora ID so they can add you.");
            }
        }
        public string LocalizedPhoneNumber
        {
            get
            {
                return Vernacular.Catalog.GetString("Phone number");
            }
        }
        public string LocalizedEmail
        {
            get
            {
                return Vernacular.Catalog.GetString("Email");
            }
        }
        public string LocalizedFacebook
        {
            get
            {
                return Vernacular.Catalog.GetString("Facebook");
            }
        }
        public string LocalizedGoogle
        {
            get
            {
                return Vernacular.Catalog.GetString("Google");
            }
        }
        public string LocalizedGalvorio
        {
            get
            {
                return Vernacular.Catalog.GetString("Galvorio");
            }
        }
    }
}
