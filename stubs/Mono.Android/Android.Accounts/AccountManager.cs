// Stand-in for Android.Accounts.AccountManager and AccountAuthenticatorActivity: the accounts on
// the device, kept for this process (the stand-in device starts with none).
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

        static readonly AccountManager Shared = new AccountManager();
        readonly Dictionary<Account, string> _Accounts = new Dictionary<Account, string>();

        AccountManager() { }

        public static AccountManager Get(Context context) => Shared;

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

        public bool AddAccountExplicitly(Account account, string password, Bundle userdata)
        {
            if (account == null)
                return false;
            lock (_Accounts)
            {
                if (_Accounts.ContainsKey(account))
                    return false;
                _Accounts[account] = password;
                return true;
            }
        }

        public string GetPassword(Account account)
        {
            lock (_Accounts)
                return account != null && _Accounts.TryGetValue(account, out var p) ? p : null;
        }

        public IAccountManagerFuture RemoveAccount(Account account, IAccountManagerCallback callback, Handler handler)
        {
            bool removed;
            lock (_Accounts)
                removed = account != null && _Accounts.Remove(account);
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

        public void SetAccountAuthenticatorResult(Bundle result) => AccountAuthenticatorResult = result;
    }
}
