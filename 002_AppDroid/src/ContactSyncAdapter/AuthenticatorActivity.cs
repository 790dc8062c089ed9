/*
 * Creates and manages one fixed device account under which the app's contacts are synced into the
 * Android contacts provider. When the account manager opens this activity, OnCreate checks a
 * stored preference: if it is not set, it hands off to the launch activity and finishes; if it is
 * set, it adds the account and finishes. The instance AddAccount registers the account, turns on
 * automatic syncing for the contacts authority, requests an immediate sync and reports the account
 * name and type back to the caller. The static helpers rebuild the same fixed name and type from
 * the application context, so they can add the account, start or cancel a sync, remove the account
 * or wipe its contact rows without an activity.
 */
using Android.App;
using Android.OS;
using Android.Accounts;
using Android.Util;
using Android.Content;

using System;
using Core;

namespace App.Droid.ContactSyncAdapter {

    [Activity(Label = "Elvora Account")]
    class AuthenticatorActivity : AccountAuthenticatorActivity {
        const string TAG = "AuthenticatorActivity";

        public AuthenticatorActivity () {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var prefs = AppPreferences.Load();
            // The preference defaults to false when it was never written. A fresh install
            // therefore goes to the launch activity, with an extra asking it to quit once the
            // first identity exists, and the null result means no account bundle is returned to
            // the caller.
            if (!prefs.Get<bool>("FirstIdentityRun", false)) {
                var qa = new Intent(this, typeof(OmletLaunchActivity));
                qa.PutExtra("QuitAfterFirstIdentity", true);
                StartActivity(qa);
                Finish();
                SetAccountAuthenticatorResult(null);
            }
            else {
                AddFakeAccount();
            }
        }

        /// <summary>
        /// The name and type here match the ones the static helpers hard-code, so RequestSync,
        /// CancelSync and DeleteAccount all address the account created here.
        /// </summary>
        public void AddFakeAccount() {
            var username = "Elvora";
            var password = "samplepass";
            var accountType = "us.zaldaria.elvora.contacts";
            Log.Debug(TAG, "add fake account");
            AddAccount(username, password, accountType);
            Finish();
        }

        /// <summary>
        /// AddAccountExplicitly returns false when the account cannot be added, for example when it
        /// already exists. In that case only a null result is set. RequestSync always targets the
        /// fixed name and type, so it reaches this account only when username and accountType equal
        /// those values, as they do when called from AddFakeAccount.
        /// </summary>
        public void AddAccount(string username, string password, string accountType)
        {
            Bundle response = null;
            var account = new Account(username, accountType);
            var accountManager = AccountManager.Get(this);
            bool accountAdded = accountManager.AddAccountExplicitly(account, password, null);

            if (accountAdded) {
                // Enqueue periodic sync requests
                // https://developer.android.com/training/sync-adapters/running-sync-adapter.html#MakeSync  says
                // the correct way to do this is ContentResolver.setIsSyncable(account, authority, 1)
                // followed by ContentResolver.setSyncAutomatically(account, authority, true);
                ContentResolver.SetIsSyncable(account, "com.android.contacts", 1);
                // The account is marked syncable and set to sync automatically before the
                // immediate request, so that request is eligible to run.
                ContentResolver.SetSyncAutomatically(account, "com.android.contacts", true);
                RequestSync();

                // Set the account authentication
                response = new Bundle();
                // This bundle is what the requesting caller receives when the activity finishes.
                response.PutString(AccountManager.KeyAccountName, account.Name);
                response.PutString(AccountManager.KeyAccountType, account.Type);
                SetAccountAuthenticatorResult(response);

                Log.Debug(TAG, "Add account: name: {0}, type: {1}",
                    username, accountType);
            }
            else {
                SetAccountAuthenticatorResult(null);
                Log.Debug(TAG, "Fail to add account!");
            }
        }

        /// <summary>
        /// Performs the same registration as the instance method, but from the application context
        /// and without an authenticator result, because no activity is involved.
        /// </summary>
        public static void AddAccount()
        {
            var account = new Account("Elvora", "us.zaldaria.elvora.contacts");
            var password = "samplepass";
            var accountManager = AccountManager.Get(Android.App.Application.Context);
            bool accountAdded = accountManager.AddAccountExplicitly(account, password, null);

            if (accountAdded) {
                // Enqueue periodic sync requests
                // https://developer.android.com/training/sync-adapters/running-sync-adapter.html#MakeSync  says
                // the correct way to do this is ContentResolver.setIsSyncable(account, authority, 1)
                // followed by ContentResolver.setSyncAutomatically(account, authority, true);
                ContentResolver.SetIsSyncable(account, "com.android.contacts", 1);
                ContentResolver.SetSyncAutomatically(account, "com.android.contacts", true);
                RequestSync();
            }
        }

        public static void RequestSync()
        {
            var account = new Account("Elvora", "us.zaldaria.elvora.contacts");
            // An empty Bundle requests a plain sync with no extra flags.
            ContentResolver.RequestSync(account, "com.android.contacts", new Bundle());
        }

        public static void CancelSync()
        {
            var account = new Account("Elvora", "us.zaldaria.elvora.contacts");
            ContentResolver.CancelSync(account, "com.android.contacts");
        }

        public static void DeleteAccount()
        {
            var account = new Account("Elvora", "us.zaldaria.elvora.contacts");
            var accountManager = AccountManager.Get(Android.App.Application.Context);
            // The null callback and handler mean the outcome of the removal is never observed
            // here.
            accountManager.RemoveAccount(account, null, null);
        }

        public static void DeletaAllContacts()
        {
            var cur = Android.App.Application.Context.ContentResolver.Query(Android.Provider.ContactsContract.Data.ContentUri,
                                                     new [] {
                    Android.Provider.ContactsContract.Data.InterfaceConsts.Id
                },
                                                     Android.Provider.ContactsContract.RawContacts.InterfaceConsts.AccountType + "=?",
                                                     new [] { "us.zaldaria.elvora.contacts" }, null);
            try
            {
                // The caller-is-sync-adapter flag makes the provider remove the rows outright
                // instead of only marking them deleted. Data rows are deleted before raw contact
                // rows. Any exception is logged, and if the first delete throws, the second is
                // skipped.
                Android.Net.Uri dataUri = Android.Provider.ContactsContract.Data.ContentUri.BuildUpon()
                    .AppendQueryParameter(Android.Provider.ContactsContract.CallerIsSyncadapter, "true")
                    .Build();
                Android.App.Application.Context.ContentResolver.Delete(dataUri,
                              Android.Provider.ContactsContract.RawContacts.InterfaceConsts.AccountType + "=?",
                              new [] { "us.zaldaria.elvora.contacts" });

                Android.Net.Uri rawUri = Android.Provider.ContactsContract.RawContacts.ContentUri.BuildUpon()
                    .AppendQueryParameter(Android.Provider.ContactsContract.CallerIsSyncadapter, "true")
                    .Build();
                Android.App.Application.Context.ContentResolver.Delete(rawUri,
                              Android.Provider.ContactsContract.RawContacts.InterfaceConsts.AccountType + "=?",
                              new [] { "us.zaldaria.elvora.contacts" });
            }
            catch (Exception ex)
            {
                Logger.WriteLine("failed to delete existing elvora contacts {0}", ex);
            }
        }

        public static void LogoutGalvorioAccount(Context context)
        {
        }
    }
}
