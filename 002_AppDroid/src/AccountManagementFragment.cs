/*
 * Shows the signed-in user's linked identities and lets them link more or log out. Lifecycle
 * callbacks attach and detach the view model's identity-updated event, and each update rebuilds
 * the identity rows and hides or shows the ElvoraId label, the create button and the Facebook and
 * Google link buttons. Link buttons send an explicit LINK_ACCOUNT intent carrying an account type
 * string. Delete icons carry the identity id in their Tag, which is handed to the view model's
 * Disconnect. Logout runs on a background thread and calls back into this fragment through
 * IAccountManagementHandler for the platform-specific cleanup.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Gms.Common;
using Android.Support.V4.View;
using ZXing.Mobile;

using Core;

namespace App.Droid
{
    /// <summary>
    /// The view model's LogOut and Disconnect take this fragment as their handler, so
    /// DisconnectFacebook, PrepareForLogoutAsync and PrepareForLogout below run when the view model
    /// calls them.
    /// </summary>
    public class AccountManagementFragment : ViewModelFragment, AccountManagementViewModel.IAccountManagementHandler, Core.Html.IContextProvider
    {
        private AccountManagementViewModel _ViewModel;

        private LinearLayout _IdentitiesList;
        private TextView _OmletIdView;
        private ViewGroup _AddAccountsSection;

        private View _ConnectPhoneButton;
        private View _ConnectEmailButton;
        private View _ConnectFacebookButton;
        private View _ConnectFacebookSeparator;
        private View _ConnectGoogleButton;
        private View _ConnectGoogleSeparator;

        private Button _CreateOmletIdButton;
        private Button _LogoutButton;

        private TextView _Accountmanagement_Desc;
        private TextView _OmletID_Desc;
        private TextView _AddID_Desc;

        /// <summary>
        /// Request code passed to StartActivityForResult when AddOmletIdActivity is launched, so
        /// that activity's result can be told apart from other requests.
        /// </summary>
        private int RequestCreateOmletId = 24;
        /// <summary>
        /// When set, OnIdentityUpdated completes this with true and clears it, so anything awaiting
        /// its Task resumes on the next identity update.
        /// </summary>
        private TaskCompletionSource<bool> _ProgressDialog;

        public AccountManagementFragment()
            : base()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The view model is created once per fragment instance, and its identities-updated
            // registration here is paired with the unregistration in OnDestroy.
            _ViewModel = new AccountManagementViewModel();
            RegisterViewModel(_ViewModel);

            _ViewModel.RegisterIdentitiesUpdatedHandler();
        }

        public override void OnResume()
        {
            // Subscribing in OnResume and unsubscribing in OnPause means updates only touch the UI
            // while the fragment is in the foreground. The direct call then fills the views right
            // away, so changes missed while paused still show up.
            _ViewModel.IdentityUpdated += OnIdentityUpdated;
            OnIdentityUpdated(null, null);
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
            _ViewModel.IdentityUpdated -= OnIdentityUpdated;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _ViewModel.UnRegisterIdentitiesUpdatedHandler();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Views are inflated with no parent, and every field below is filled here. So
            // OnIdentityUpdated, which runs from OnResume after this, can rely on them being set.
            var view = inflater.Inflate(Resource.Layout.account_management_fragment, null);

            _IdentitiesList = view.FindViewById<LinearLayout>(Resource.Id.linearLayout_identities);
            _OmletIdView = view.FindViewById<TextView>(Resource.Id.textView_omletid);
            _CreateOmletIdButton = view.FindViewById<Button>(Resource.Id.button_create_omlet_id);
            _CreateOmletIdButton.Text = _ViewModel.LocalizedCreateElvoraId;
            _CreateOmletIdButton.Click += OnOmletIdClicked;

            _LogoutButton = view.FindViewById<Button>(Resource.Id.button_logout);
            _LogoutButton.Text = _ViewModel.LocalizedLogOut;
            _LogoutButton.Click += OnLogoutClicked;

            _Accountmanagement_Desc = view.FindViewById<TextView>(Resource.Id.textview_accountmanagement_desc);
            _Accountmanagement_Desc.Text = _ViewModel.LocalizedConnectAccount;

            _OmletID_Desc = view.FindViewById<TextView>(Resource.Id.textView_omletid_desc);
            _OmletID_Desc.Text = _ViewModel.LocalizedElvoraIdDesc;

            _AddID_Desc = view.FindViewById<TextView>(Resource.Id.textview_AddID_desc);
            _AddID_Desc.Text = _ViewModel.LocalizedAddAccount;

            _AddAccountsSection = view.FindViewById<LinearLayout>(Resource.Id.linearLayout_addidentities);

            // The order of the AddView calls sets the on-screen order: phone, separator, Facebook,
            // separator, Google, separator, email, separator.
            _ConnectPhoneButton = CreateAddAccountView(Resource.Drawable.ic_phone_circle_selector, _ViewModel.LocalizedPhoneNumber);
            _AddAccountsSection.AddView(_ConnectPhoneButton);
            _AddAccountsSection.AddView(CreateSeparatorView());
            _ConnectPhoneButton.Click += OnPhoneClicked;

            _ConnectFacebookButton = CreateAddAccountView(Resource.Drawable.ic_facebook_circle_selector, _ViewModel.LocalizedFacebook);
            _AddAccountsSection.AddView(_ConnectFacebookButton);
            _ConnectFacebookButton.Click += OnFacebookClicked;

            // The Facebook and Google separators are kept in fields so UpdateConnectAccountViews
            // can hide each one together with its button. The phone and email separators are never
            // hidden.
            _ConnectFacebookSeparator = CreateSeparatorView();
            _AddAccountsSection.AddView(_ConnectFacebookSeparator);

            _ConnectGoogleButton = CreateAddAccountView(Resource.Drawable.ic_google_circle_selector, _ViewModel.LocalizedGoogle);
            _AddAccountsSection.AddView(_ConnectGoogleButton);
            _ConnectGoogleButton.Click += OnGoogleClicked;

            _ConnectGoogleSeparator = CreateSeparatorView();
            _AddAccountsSection.AddView(_ConnectGoogleSeparator);

            _ConnectEmailButton = CreateAddAccountView(Resource.Drawable.ic_email_circle_selector, _ViewModel.LocalizedEmail);
            _AddAccountsSection.AddView(_ConnectEmailButton);
            _AddAccountsSection.AddView(CreateSeparatorView());
            _ConnectEmailButton.Click += OnEmailClicked;

            return view;
        }

        /// <summary>
        /// Inflates one "add account" row with no parent and sets its icon and label. The caller
        /// adds it to the section and attaches the click handler.
        /// </summary>
        private ViewGroup CreateAddAccountView(int iconResId, string label)
        {
            ViewGroup view = (ViewGroup)Activity.LayoutInflater.Inflate(Resource.Layout.account_management_add_identity, null);
            view.FindViewById<ImageView>(Resource.Id.imageView_icon).SetImageResource(iconResId);
            view.FindViewById<TextView>(Resource.Id.textView_item).Text = label;
            return view;
        }

        private View CreateSeparatorView()
        {
            // Turns 1 dp into whole pixels for the separator height. At a display density of 3.0
            // this gives 3 px.
            int pix = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1.0f, Resources.DisplayMetrics);
            var separator = new View(Activity);
            separator.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, pix);
            separator.SetBackgroundResource(Resource.Drawable.separator_background);
            return separator;
        }

        private void OnLogoutClicked(object sender, EventArgs e)
        {
            // LogOut runs on a thread-pool thread so its work stays off the UI thread. The task is
            // not awaited, so the click handler returns at once.
            Task.Run(() =>
            {
                _ViewModel.LogOut(this);
            });
        }

        private void OnOmletIdClicked(object sender, EventArgs e)
        {
            var intent = new Intent(Activity, typeof(AddOmletIdActivity));
            StartActivityForResult(intent, RequestCreateOmletId);
        }

        private void OnPhoneClicked(object sender, EventArgs e)
        {
            ConnectAccount("phone");
        }

        private void OnEmailClicked(object sender, EventArgs e)
        {
            ChooseEmail();
        }

        private void OnFacebookClicked(object sender, EventArgs e)
        {
            ConnectAccount("facebook");
        }

        private void OnGoogleClicked(object sender, EventArgs e)
        {
            ConnectAccount("google");
        }

        public async void ChooseEmail()
        {
            const string kAccountEmailLibre = "email";

            ConnectAccount(kAccountEmailLibre);
        }

        /// <summary>
        /// Launches an intent with "zaldaria.intent.action.LINK_ACCOUNT"
        /// </summary>
        ///
        /// <param name="accountType">One of "phone", "facebook", "google" or "email"</param>
        private void ConnectAccount(string accountType)
        {
            // The action string is a custom one. SetPackage limits the intent to this app's own
            // components, and ACCOUNT_TYPE tells the handler which of "phone", "facebook",
            // "google" or "email" to link.
            var intent = new Intent("zaldaria.intent.action.LINK_ACCOUNT");
            intent.PutExtra("zaldaria.intent.extra.ACCOUNT_TYPE", accountType);
            intent.SetPackage(Activity.PackageName);
            StartActivity(intent);
            Activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
        }

        private void OnIdentityUpdated(object sender, EventArgs e)
        {
            // Once the fragment is detached, Activity is null and the views may be gone, so the
            // update is skipped.
            if (!IsAdded) return;

            if (_ProgressDialog != null)
            {
                _ProgressDialog.TrySetResult(true);
                _ProgressDialog = null;
            }


            // The existing rows are cleared first so that each update rebuilds the list and rows
            // are not added twice.
            RemoveIdentityRows();

            // A missing ElvoraId shows the create button in place of the id label. When the id is
            // set, the label shows it and the button is hidden.
            if (string.IsNullOrEmpty(_ViewModel.ElvoraId))
            {
                _OmletIdView.Visibility = ViewStates.Gone;
                _CreateOmletIdButton.Visibility = ViewStates.Visible;
            }
            else
            {
                _OmletIdView.Visibility = ViewStates.Visible;
                _OmletIdView.Text = _ViewModel.ElvoraId;
                _CreateOmletIdButton.Visibility = ViewStates.Gone;
            }
            _OmletIdView.RequestLayout();

            UpdateExistingAccountsViews();
            UpdateConnectAccountViews();
        }

        private void UpdateExistingAccountsViews()
        {
            var identitites = _ViewModel.OwnedIdentities;
            // Sorts the list from OwnedIdentities in place with the view model's comparison, so
            // rows appear in that order.
            identitites.Sort(_ViewModel.IdentityComparison);
            bool disallowDelete = false;
            foreach (var id in identitites)
            {
                if (id.Type == RawIdentity.IdentityType.OmletId)
                {
                    disallowDelete = true;
                    break;
                }
            }

            foreach (var id in identitites)
            {
                // Identities of type OmletId get no row here, because the id is shown in
                // _OmletIdView instead.
                if (id.Type == RawIdentity.IdentityType.OmletId)
                {
                    continue;
                }

                // Each row is preceded by a 1 dp separator, so n identities add 2n children to
                // _IdentitiesList.
                var separator = CreateSeparatorView();
                _IdentitiesList.AddView(separator);

                var identityLayout = Activity.LayoutInflater.Inflate(Resource.Layout.account_management_identity, null);
                var icon = identityLayout.FindViewById<ImageView>(Resource.Id.imageView_icon);
                var identityName = identityLayout.FindViewById<TextView>(Resource.Id.textView_identity_name);
                var identityValue = identityLayout.FindViewById<TextView>(Resource.Id.textView_identity_value);
                // A type not handled in this chain keeps the icon and name from the row layout,
                // but its value and delete icon are still set.
                if (id.Type == RawIdentity.IdentityType.Email)
                {
                    icon.SetImageResource(Resource.Drawable.emailacct_selector);
                    identityName.Text = _ViewModel.LocalizedEmail;
                }
                else if (id.Type == RawIdentity.IdentityType.PhoneNumber)
                {
                    icon.SetImageResource(Resource.Drawable.phoneacct_selector);
                    identityName.Text = _ViewModel.LocalizedPhoneNumber;
                }
                else if (id.Type == RawIdentity.IdentityType.Facebook)
                {
                    icon.SetImageResource(Resource.Drawable.fbacct_selector);
                    identityName.Text = _ViewModel.LocalizedFacebook;
                }
                else if (id.Type == RawIdentity.IdentityType.Galvorio)
                {
                    icon.SetImageResource(Resource.Drawable.ic_huaweiid_selector);
                    identityName.Text = _ViewModel.LocalizedGalvorio;
                }

                var holder = new IdentityRowViewHolder() { id = id.IdentityId };
                identityValue.Text = id.Value;
                var deleteIcon = identityLayout.FindViewById<ImageView>(Resource.Id.imageView_kickout);
                holder = new IdentityRowViewHolder() { id = id.IdentityId };
                // Tag needs a Java object, so the identity id is wrapped in IdentityRowViewHolder,
                // a Java.Lang.Object subclass, and read back in OnDeleteSelected.
                deleteIcon.Tag = holder;
                deleteIcon.Click += OnDeleteSelected;
                _IdentitiesList.AddView(identityLayout);
            }
        }

        private void UpdateConnectAccountViews()
        {
            // The Facebook link is hidden when PlatformUtils.IsChina is true or a Facebook
            // identity is already owned. For example, outside China with one Facebook identity,
            // both the button and its separator are Gone.
            if (PlatformUtils.IsChina || IdentityUtils.OwnedIdentitiesOfType(RawIdentity.IdentityType.Facebook).Count != 0)
            {
                _ConnectFacebookButton.Visibility = ViewStates.Gone;
                _ConnectFacebookSeparator.Visibility = ViewStates.Gone;
            }
            else
            {
                _ConnectFacebookButton.Visibility = ViewStates.Visible;
                _ConnectFacebookSeparator.Visibility = ViewStates.Visible;
            }

            // The Google link is shown only outside China and only when Play Services reports
            // ConnectionResult.Success. Any other status hides the button and its separator.
            if (!PlatformUtils.IsChina && (GooglePlayServicesUtil.IsGooglePlayServicesAvailable(Activity) == ConnectionResult.Success))
            {
                _ConnectGoogleButton.Visibility = ViewStates.Visible;
                _ConnectGoogleSeparator.Visibility = ViewStates.Visible;
            }
            else
            {
                _ConnectGoogleButton.Visibility = ViewStates.Gone;
                _ConnectGoogleSeparator.Visibility = ViewStates.Gone;
            }
        }

        private void OnDeleteSelected(object sender, EventArgs e)
        {
            // The sender is the delete ImageView built in UpdateExistingAccountsViews, and its Tag
            // holds the identity id to pass to Disconnect.
            var deleteIcon = sender as ImageView;
            var holder = deleteIcon.Tag as IdentityRowViewHolder;
            long identityId = holder.id;
            _ViewModel.Disconnect(this, identityId);
        }

        private class IdentityRowViewHolder : Java.Lang.Object
        {
            public long id { get; set; }
        }

        private void RemoveIdentityRows()
        {
            // This can run before OnCreateView has set the list, so a null list is skipped.
            if (_IdentitiesList == null) return;

            var childCount = _IdentitiesList.ChildCount;
            for (int i = 0; i < childCount; ++i)
            {
                // Separator rows are plain Views, so the cast gives null and they are skipped.
                // Only two-child LinearLayout rows have the click handler on their second child
                // removed.
                var layout = _IdentitiesList.GetChildAt(i) as LinearLayout;
                if (layout == null) continue;
                if (layout.ChildCount == 2)
                {
                    layout.GetChildAt(1).Click -= OnDeleteSelected;
                }
            }
            _IdentitiesList.RemoveAllViews();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Once the view is destroyed, the row handlers and then the button handlers are
            // detached, so the dropped views no longer refer to this fragment's methods.
            RemoveIdentityRows();

            _CreateOmletIdButton.Click -= OnOmletIdClicked;
            _ConnectPhoneButton.Click -= OnPhoneClicked;
            _ConnectEmailButton.Click -= OnEmailClicked;
            _ConnectFacebookButton.Click -= OnFacebookClicked;
            _ConnectGoogleButton.Click -= OnGoogleClicked;
            _LogoutButton.Click -= OnLogoutClicked;
        }

        public void DisconnectFacebook()
        {
            FacebookUtil.NukeFacebookToken(Activity);
        }

        public async Task PrepareForLogoutAsync()
        {
            // Contacts are deleted before the account, both on a thread-pool thread, and the
            // returned task finishes after both calls.
            await Task.Run(() =>
            {
                ContactSyncAdapter.AuthenticatorActivity.DeletaAllContacts();
                ContactSyncAdapter.AuthenticatorActivity.DeleteAccount();
            });
        }

        public void PrepareForLogout()
        {
            var act = Activity;
            // Sets RequestedOrientation from the current screen orientation. After that, push is
            // unregistered, the Facebook token is cleared and the Galvorio account is logged out,
            // in that order.
            act.RequestedOrientation = PlatformUtils.GetScreenOrientation(Activity);
            PushUtils.TryUnregisterForPush();
            App.Droid.FacebookUtil.NukeFacebookToken(act);
            ContactSyncAdapter.AuthenticatorActivity.LogoutGalvorioAccount(act);
        }
    }
}
