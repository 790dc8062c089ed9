// Stand-in for Android.Accounts.AccountManager and AccountAuthenticatorActivity: the accounts on
// the device, kept in the data folder (a new folder is a device with none; a start on the same
// folder finds those added before).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Accounts
{
    public class AccountManager : Java.Lang.Object
    {
        public const string KeyAccountName = "authAccount";
        public const string KeyAccountType = "accountType";
        public const string KeyAuthtoken = "authtoken";
        public const string KeyIntent = "intent";
        public const string KeyAccountAuthenticatorResponse = "accountAuthenticatorResponse";

        const string AccountsFile = "accounts.json";
        static readonly Lazy<AccountManager> Shared = new Lazy<AccountManager>(() => new AccountManager());
        readonly Dictionary<Account, string> _Accounts = new Dictionary<Account, string>();

        // The accounts stored, each as its type, name and password.
        AccountManager()
        {
            foreach (var a in AndroidHost.ReadSystemFile<List<string[]>>(AccountsFile) ?? new List<string[]>())
                _Accounts[new Account(a[1], a[0])] = a[2];
        }

        void Save() => AndroidHost.WriteSystemFile(AccountsFile, _Accounts.Select(kv => new[] { kv.Key.Type, kv.Key.Name, kv.Value }).ToList());

        /// <summary>
        /// The context is ignored, and every caller gets the one shared instance.
        /// </summary>
        public static AccountManager Get(Context context) => Shared.Value;

        public Account[] GetAccounts()
        {
            lock (_Accounts)
                return _Accounts.Keys.ToArray();
        }

        public Account[] GetAccountsByType(string type)
        {
            lock (_Accounts)
                return _Accounts.Keys.Where(a => a.Type == type).ToArray();
        }

        /// <summary>
        /// A null account gives false here, where Android throws IllegalArgumentException; userdata
        /// is dropped, and there is no check that the caller owns the account type.
        /// </summary>
        public bool AddAccountExplicitly(Account account, string password, Bundle userdata)
        {
            if (account == null)
                return false;
            lock (_Accounts)
            {
                if (_Accounts.ContainsKey(account))
                    return false;
                _Accounts[account] = password;
                Save();
                return true;
            }
        }

        public string GetPassword(Account account)
        {
            lock (_Accounts)
                return account != null && _Accounts.TryGetValue(account, out var p) ? p : null;
        }

        /// <summary>
        /// The account is removed at once on the calling thread, and the future is already
        /// complete; Android completes it asynchronously and throws on a null account.
        /// </summary>
        public IAccountManagerFuture RemoveAccount(Account account, IAccountManagerCallback callback, Handler handler)
        {
            bool removed;
            lock (_Accounts)
            {
                removed = account != null && _Accounts.Remove(account);
                if (removed)
                    Save();
            }
            var future = new Future(new Java.Lang.Boolean(removed));
            if (callback != null)
                (handler ?? new Handler(Looper.MainLooper)).Post(() => callback.Run(future));
            return future;
        }

        sealed class Future : Java.Lang.Object, IAccountManagerFuture
        {
            readonly Java.Lang.Object _Result;
            public Future(Java.Lang.Object result) { _Result = result; }
            public bool IsDone => true;
            public bool IsCancelled => false;
            public bool Cancel(bool mayInterruptIfRunning) => false;
            public Java.Lang.Object Result => _Result;
        }
    }

    public interface IAccountManagerFuture : IJavaObject
    {
        bool IsDone { get; }
        bool IsCancelled { get; }
        bool Cancel(bool mayInterruptIfRunning);
        Java.Lang.Object Result { get; }
    }

    public interface IAccountManagerCallback : IJavaObject
    {
        void Run(IAccountManagerFuture future);
    }

    // An activity that adds an account for an authenticator and hands its result back.
    public class AccountAuthenticatorActivity : Activity
    {
        public AccountAuthenticatorActivity() { }

        protected AccountAuthenticatorActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Bundle AccountAuthenticatorResult { get; private set; }

        /// <summary>
        /// The bundle is only stored, whereas Android's activity passes it to the authenticator
        /// response from its intent when it finishes.
        /// </summary>
        public void SetAccountAuthenticatorResult(Bundle result) => AccountAuthenticatorResult = result;
    }
}
