/*
 * Shows a dialog in which the user links an Omlet ID. When the activity is dismissed, it closes
 * with Ok if an owned identity of that type exists and Canceled otherwise. The confirm handler
 * links the typed ID through the view model, then shows a progress dialog while AppSupport waits
 * for the identity to be confirmed. Dismiss is reached from three places: the end of that wait, an
 * IdentityChanged event carrying an owned Omlet ID, or an Omlet ID already present at start.
 * OnResume and OnPause pair the event subscription with a fresh cancellation source, which the
 * wait and OnPause share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using Core;
using Core.Html;
using Core.Model;

namespace App.Droid
{
	[Activity(Label = "@string/Dialog", Theme = "@style/Theme.AppCompat.Light.Translucent.NoTitleBar", Exported = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	[IntentFilter(new string[]{"zaldaria.intent.action.CREATE_OMLET_ID"}, 
		Categories = new string[]{"android.intent.category.DEFAULT"})]
    public class AddOmletIdActivity : BaseHtmlProviderActivity
    {
        private AddOmletIdViewModel _ViewModel;
        // Recreated in every OnResume because OnPause cancels it and a cancelled source cannot be
        // reset. The pending identity wait receives its token.
        private CancellationTokenSource _IdentityUpdateCancellationSource;
        // Stays null until a link succeeds. OnIdentityUpdateTaskCompleted relies on that to tell
        // whether progress was shown.
        private TaskCompletionSource<bool> _IdentityProgress;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Dialog");

            _ViewModel = new AddOmletIdViewModel();
            // An Omlet ID that is already owned skips the dialog entirely, and Dismiss then
            // reports Ok.
            if (HasOmletId) {
                Dismiss();
                return;
            }

            var view = LayoutInflater.Inflate(Resource.Layout.signup_omletId, null);
            var input = view.FindViewById<EditText>(Resource.Id.omletIdText);
            input.Hint = _ViewModel.LocalizedInputPlaceholder;
            var result = view.FindViewById<TextView>(Resource.Id.message);
            result.Visibility = ViewStates.Gone;
            var explanatoryMessage = view.FindViewById<TextView>(Resource.Id.explanatoryMessage);
            explanatoryMessage.Text = _ViewModel.LocalizedInputOmletIdMessage;

            var omletId = view.FindViewById<TextView>(Resource.Id.omletid);
            omletId.Text = _ViewModel.LocalizedOmletIdLabel + ":";

            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(_ViewModel.LocalizedOmletIdHeader);
            alert.SetView(view);
            // The listeners are null here, and Click handlers are attached after Show, so pressing
            // confirm does not close the dialog and an error can be shown in place. GetButton only
            // returns the buttons once the dialog is shown.
            alert.SetPositiveButton(_ViewModel.LocalizedConfirmInput, (EventHandler<DialogClickEventArgs>) null);
            alert.SetNegativeButton(_ViewModel.LocalizedCancelInput, (EventHandler<DialogClickEventArgs>) null);
            var dialog = alert.Create();

            input.RequestFocus();
            dialog.Window.SetSoftInputMode(SoftInput.StateVisible);
            dialog.Show();

            Button positive = dialog.GetButton((int) Android.Content.DialogButtonType.Positive);
            Button negative = dialog.GetButton((int) Android.Content.DialogButtonType.Negative);
            positive.Click += async delegate {
                //if setting omletid fails, set omletresult text label to error msg. Otherwise you're done.
                string omletIdInput = input.Text;
                // The owned-identity count is read under the storage lock before linking and
                // passed to the confirmation wait.
                int ownedIdentityCount = Core.App.Shared.Storage.Locked(sc => sc.Messaging.Device.OwnedIdentities.Count);
                AddOmletIdViewModel.OmletIdResult omletResult = await _ViewModel.LinkOmletId(this, omletIdInput);
                if (omletResult.IsSuccess) {
                    dialog.Dismiss();
                    _IdentityProgress = PlatformTasks.ProgressDialog(this, String.Empty, _ViewModel.LocalizedUpdateAccount);
                    // The token comes from the source created in OnResume, so pausing the activity
                    // cancels this wait's token.
                    var task = AppSupport.Shared.IdentityConfirmedAsync(_IdentityUpdateCancellationSource.Token, ownedIdentityCount);
                    task.ContinueWith(OnIdentityUpdateTaskCompleted).IgnoreExceptions();
                    // If the Omlet ID is already owned, the wait's token is cancelled.
                    // ContinueWith with default options runs the continuation however the task
                    // ends.
                    if (HasOmletId)
                        _IdentityUpdateCancellationSource.Cancel();
                } else {
                    // On failure the dialog stays open and the message view shows the view model's
                    // error text.
                    result.Text = omletResult.Msg;
                    result.Visibility = ViewStates.Visible;
                }
            };
            negative.Click += delegate {
                dialog.Dismiss();
                Finish();
            };
            // Cancelling the dialog finishes the activity without setting a result here.
            dialog.CancelEvent += (object sender, EventArgs args) => Finish();
        }

        // Runs when the identity wait ends, whether completed, cancelled or failed; once progress
        // was shown it closes the progress and dismisses, with the result set by Dismiss.
        private void OnIdentityUpdateTaskCompleted(Task<List<Identity>> states)
        {
            if (_IdentityProgress != null) {
                // TrySetCanceled returns false rather than throwing if the progress source was
                // already completed.
                _IdentityProgress.TrySetCanceled();
                Dismiss();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            Core.App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += OnIdentitiesChanged;
            _IdentityUpdateCancellationSource = new CancellationTokenSource();
        }

        protected override void OnPause()
        {
            base.OnPause();
            Core.App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= OnIdentitiesChanged;
            // Cancels the token of any pending confirmation wait. OnResume supplies a new source
            // before the next use.
            _IdentityUpdateCancellationSource.Cancel();
        }

        private bool HasOmletId
        {
            get { return IdentityUtils.OwnedIdentitiesOfType(RawIdentity.IdentityType.OmletId).Count != 0; }
        }

        private void OnIdentitiesChanged(object sender, Core.App.EventCoordinator.IdentityChangedEventArgs e)
        {
            // Any owned Omlet ID among the changed identities ends the activity. All other changes
            // are ignored.
            foreach (var identity in e.Identities) {
                if (identity.Owned && identity.ParsedPrincipal.Type == RawIdentity.IdentityType.OmletId) {
                    Dismiss();
                    return;
                }
            }
        }

        public void Dismiss()
        {
            // The result is chosen when the dispatched action runs, because HasOmletId is read
            // inside it rather than at the call.
            var dispatcher = new DispatchAdapter();
            dispatcher.Invoke(() =>
            {
                if (HasOmletId) {
                    SetResult(Result.Ok);
                } else {
                    SetResult(Result.Canceled);
                }
                Finish();
            });
        }
    }
}
