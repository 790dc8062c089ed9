// Stand-in for the Facebook SDK's Xamarin.Facebook.Session: the signed-in Facebook session.
// No one signs in to Facebook here: opening a session or asking for more permissions starts
// the login screen (LoginActivity), which ends as if the person backed out, and the session
// the app hands the result to stays closed, with no token. There is no cached session.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Xamarin.Facebook
{
    public enum SessionLoginBehavior
    {
        SsoWithFallback,
        SsoOnly,
        SuppressSso
    }

    public enum SessionDefaultAudience
    {
        None,
        OnlyMe,
        Friends,
        Everyone
    }

    public class Session : Java.Lang.Object
    {
        // The request code of the login screen when the app names none.
        public const int DefaultAuthorizeActivityCode = 0xface;

        static Session _ActiveSession;

        readonly string _ApplicationId;
        readonly List<string> _Permissions = new List<string>();
        int? _PendingRequestCode;

        Session(string applicationId)
        {
            _ApplicationId = applicationId;
        }

        public static Session ActiveSession
        {
            get { lock (typeof(Session)) return _ActiveSession; }
            set { lock (typeof(Session)) _ActiveSession = value; }
        }

        // A session saved by an earlier sign-in; none was ever made here.
        public static Session OpenActiveSessionFromCache(Context context)
        {
            return null;
        }

        public bool IsOpened { get; private set; }

        public string AccessToken { get; private set; }

        public void OpenForRead(OpenRequest openRequest)
        {
            StartLogin(openRequest);
        }

        /// <summary>
        /// The Facebook SDK throws when new permissions are asked for on a session that is not
        /// open. This stub starts the login screen anyway, for read and publish requests alike.
        /// </summary>
        public void RequestNewReadPermissions(NewPermissionsRequest newPermissionsRequest)
        {
            StartLogin(newPermissionsRequest);
        }

        public void RequestNewPublishPermissions(NewPermissionsRequest newPermissionsRequest)
        {
            StartLogin(newPermissionsRequest);
        }

        // Takes the login screen's result; answers whether it was this session's.
        public bool OnActivityResult(Activity currentActivity, int requestCode, int resultCode, Intent data)
        {
            if (_PendingRequestCode != requestCode)
                return false;
            _PendingRequestCode = null;
            if (resultCode != (int)Result.Ok || data == null || data.GetStringExtra(LoginActivity.ExtraAccessToken) == null)
                return true;
            AccessToken = data.GetStringExtra(LoginActivity.ExtraAccessToken);
            IsOpened = true;
            return true;
        }

        public void CloseAndClearTokenInformation()
        {
            // Only the in-memory fields are reset here, while the Facebook SDK also clears its
            // saved token cache.
            IsOpened = false;
            AccessToken = null;
            _Permissions.Clear();
            _PendingRequestCode = null;
        }

        void StartLogin(AuthorizationRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            if (_PendingRequestCode != null)
                throw new InvalidOperationException("Cannot start a login while another one is pending");
            foreach (var permission in request.RequestedPermissions)
            {
                if (!_Permissions.Contains(permission))
                    _Permissions.Add(permission);
            }
            _PendingRequestCode = request.RequestCode;
            var intent = new Intent(request.Activity, typeof(LoginActivity));
            intent.PutExtra(LoginActivity.ExtraApplicationId, _ApplicationId);
            request.Activity.StartActivityForResult(intent, request.RequestCode);
        }

        public sealed class Builder : Java.Lang.Object
        {
            readonly Context _Context;
            string _ApplicationId;

            public Builder(Context context)
            {
                if (context == null)
                    throw new ArgumentNullException("context");
                _Context = context;
            }

            public Builder SetApplicationId(string applicationId)
            {
                _ApplicationId = applicationId;
                return this;
            }

            /// <summary>
            /// A null application id stays null here, unlike the Facebook SDK, which reads the id
            /// from the app's manifest metadata when none is set. The Context is never used.
            /// </summary>
            public Session Build()
            {
                return new Session(_ApplicationId);
            }
        }

        public abstract class AuthorizationRequest : Java.Lang.Object
        {
            internal AuthorizationRequest(Activity activity)
            {
                if (activity == null)
                    throw new ArgumentNullException("activity");
                Activity = activity;
                RequestCode = DefaultAuthorizeActivityCode;
                RequestedPermissions = new List<string>();
            }

            internal Activity Activity { get; private set; }

            internal int RequestCode { get; private set; }

            internal IList<string> RequestedPermissions { get; private set; }

            internal SessionLoginBehavior LoginBehavior { get; private set; }

            internal SessionDefaultAudience DefaultAudience { get; private set; }

            protected void SetRequestCodeCore(int requestCode)
            {
                if (requestCode >= 0)
                    RequestCode = requestCode;
            }

            protected void SetPermissionsCore(IList<string> permissions)
            {
                RequestedPermissions = permissions == null ? new List<string>() : new List<string>(permissions);
            }

            protected void SetLoginBehaviorCore(SessionLoginBehavior loginBehavior)
            {
                LoginBehavior = loginBehavior;
            }

            protected void SetDefaultAudienceCore(SessionDefaultAudience defaultAudience)
            {
                DefaultAudience = defaultAudience;
            }
        }

        public sealed class OpenRequest : AuthorizationRequest
        {
            public OpenRequest(Activity activity)
                : base(activity)
            {
            }

            public OpenRequest SetPermissions(IList<string> permissions)
            {
                SetPermissionsCore(permissions);
                return this;
            }

            public OpenRequest SetLoginBehavior(SessionLoginBehavior loginBehavior)
            {
                SetLoginBehaviorCore(loginBehavior);
                return this;
            }

            public OpenRequest SetRequestCode(int requestCode)
            {
                SetRequestCodeCore(requestCode);
                return this;
            }
        }

        public sealed class NewPermissionsRequest : AuthorizationRequest
        {
            public NewPermissionsRequest(Activity activity, IList<string> permissions)
                : base(activity)
            {
                SetPermissionsCore(permissions);
            }

            public NewPermissionsRequest SetLoginBehavior(SessionLoginBehavior loginBehavior)
            {
                SetLoginBehaviorCore(loginBehavior);
                return this;
            }

            public NewPermissionsRequest SetDefaultAudience(SessionDefaultAudience defaultAudience)
            {
                SetDefaultAudienceCore(defaultAudience);
                return this;
            }

            public NewPermissionsRequest SetRequestCode(int requestCode)
            {
                SetRequestCodeCore(requestCode);
                return this;
            }
        }
    }
}
