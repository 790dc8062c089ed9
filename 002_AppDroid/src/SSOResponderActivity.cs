/*
 * Answers a single sign-on request delivered by intent. It reads the token, asks the identity
 * client for the requesting app's name, icon and scopes, and shows them with the signed-in
 * identity. It then returns either the confirmed account details or a canceled result. Both
 * network calls go through a retry loop that shows a dialog on failure, and a cancellation source
 * tied to OnStart and OnStop stops retries and the icon load once the activity is stopped.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using Org.Json;
using System;
using System.Threading;
using Core;
using Core.Messaging;
using Gartevia;
using System.Threading.Tasks;
using Android.Text;
using System.Text;
using Android.Graphics;
using Android.Views;
using Android.Content;

namespace App.Droid
{
    /// <summary>
    /// Other apps start this screen with the action below in the default category and pass the
    /// token in the "sso_token" extra.
    /// </summary>
    [Activity(Label = "@string/app_name")]
	[IntentFilter(new[] { "com.zaldaria.ssoconfirm" }, Categories = new [] { Android.Content.Intent.CategoryDefault })]
    public class SSOResponderActivity : BaseSherlockActivity
    {
        private TextView appName;
        private TextView scopes;
        private TextView omletId;
        private ImageView appIcon;
        private Button allow;
        private Button deny;
        private ProgressBar loading;

        // Token from the launching intent, sent unchanged in both the check and confirm requests.
        string ssoToken;

        View contentLayout;
        // Replaced on every OnStart and cancelled in OnStop; read by the retry loop and the icon
        // load.
        CancellationTokenSource _CancellationSource;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.sso_responder);

            contentLayout = FindViewById(Resource.Id.content_layout);
            appName = FindViewById<TextView>(Resource.Id.app_name);
            appIcon = FindViewById<ImageView>(Resource.Id.app_icon);
            scopes = FindViewById<TextView>(Resource.Id.scopes);
            omletId = FindViewById<TextView>(Resource.Id.omletid);
            loading = FindViewById<ProgressBar>(Resource.Id.loading);
            allow = FindViewById<Button>(Resource.Id.allowButton);
            deny = FindViewById<Button>(Resource.Id.denyButton);

            ssoToken = Intent.GetStringExtra("sso_token");

            // Runs with no success callback; if the retry is declined, OnSsoFailed closes the
            // screen.
            PerformActionWithRetry(LoadSsoDetails, null, OnSsoFailed);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Removed again in OnPause, so the buttons respond only in the foreground and repeated
            // resumes never stack duplicate handlers.
            allow.Click += OnClickAllow;
            deny.Click += OnClickDeny;
        }

        protected override void OnPause()
        {
            base.OnPause();
            allow.Click -= OnClickAllow;
            deny.Click -= OnClickDeny;
        }

        protected override void OnStart()
        {
            base.OnStart();
            _CancellationSource = new CancellationTokenSource();
        }

        protected override void OnStop()
        {
            base.OnStop();
            _CancellationSource.Cancel();
        }

        private void OnClickAllow(object sender, EventArgs e)
        {
            // ConfirmSSo sets the result and finishes itself; declining a retry returns a canceled
            // result.
            PerformActionWithRetry(ConfirmSSo, null, () =>
            {
                SetResult(Result.Canceled);
                Finish();
            });
        }

        private void OnClickDeny(object sender, EventArgs e)
        {
            SetResult(Result.Canceled);
            Finish();
        }

        // Finishes without SetResult, so the caller gets Android's default canceled result.
        private void OnSsoFailed()
        {
            Logger.WriteLine("Omlet SSO: failed to authenticate");
            Finish();
        }

        // Repeats action until it succeeds, the user declines a retry, or the activity stops. For
        // example, if the first attempt throws and the dialog returns true, the loop repeats; if
        // the second attempt succeeds, success runs and the loop breaks. If the dialog returns
        // false or throws, failure runs once.
        private async void PerformActionWithRetry(
            Func<Task> action, 
            Action success, 
            Action failure)
        {
            var ok = true;
            do
            {
                try
                {
                    await action();

                    if (success != null)
                        success();
                    break;
                }
                catch (Exception e)
                {
                    Console.WriteLine("SSO failed {0}", e);
                    // Once stopped, the loop ends with no dialog and no failure call.
                    if (_CancellationSource.IsCancellationRequested)
                        break;

                    try
                    {
                        // A true answer keeps ok set, so the loop repeats the action.
                        ok = await PlatformTasks.ConfirmationDialog(
                                        this, 
                                        Vernacular.Catalog.GetString ("Network Unavailable"),
                                        Vernacular.Catalog.GetString ("Please check your internet connection and try again."),
                                        Vernacular.Catalog.GetString ("Cancel"),
                                        Vernacular.Catalog.GetString ("Retry"));
                    }
                    catch(Exception)
                    {
                        // A dialog that cannot be shown counts as declining the retry.
                        ok = false;
                    }
                }

                if(!ok && failure != null)
                {
                    failure();
                }

            } while (ok && !_CancellationSource.IsCancellationRequested);
        }

        // Views change only after the call returns, so a thrown error leaves the spinner showing
        // and goes to the retry loop.
        private async Task LoadSsoDetails()
        {
            var req = new LDCheckSSOTokenRequest
            {
                Account = AppSupport.Shared.MyAccount,
                Token = ssoToken,
            };

            var idp = await Pipeline.SharedInstance.Client.IdpClient;
            var resp = await idp.Call<LDCheckSSOTokenResponse>(req);

            loading.Visibility = ViewStates.Gone;
            appIcon.Visibility = ViewStates.Visible;
            contentLayout.Visibility = ViewStates.Visible;

            appName.Text = resp.AppName;
            // Not awaited, so the text appears without waiting for the icon download.
            LoadAppIcon(resp.AppIconDirectLink);

            // Three known scope names map to localized bullet lines; any other scope is shown by
            // its raw name.
            var sb = new StringBuilder();
            foreach (var scope in resp.Scopes)
            {
                switch (scope)
                {
                    case "Arcade":
                        sb.Append("&#8226;").Append(Vernacular.Catalog.GetString("Access your game activities")).Append("<br/>\n");
                        break;
                    case "OmletChat":
                        sb.Append("&#8226;").Append(Vernacular.Catalog.GetString("Access your Omlet Chat data")).Append("<br/>\n");
                        break;
                    case "PublicProfile":
                        sb.Append("&#8226;").Append(Vernacular.Catalog.GetString("Access your public profile")).Append("<br/>\n");
                        break;
                    default:
                        sb.Append("&#8226;").Append(scope).Append("<br/>\n");
                        break;
                }
            }
			// This removes only the newline after the last <br/>. For example, the scopes Arcade
			// and X give "&#8226;Access your game activities<br/>\n&#8226;X<br/>".
			if (sb.Length > 0)
				sb.Length -= 1;
            scopes.TextFormatted = Html.FromHtml(sb.ToString());

            omletId.Text = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Sign in as {0}"), resp.Identity.Principal);
        }

        // On success it puts the response as JSON in the "account_details_resp" extra, returns OK
        // and closes; errors go to the retry loop.
        private async Task ConfirmSSo()
        {
            var req = new LDConfirmSSOTokenRequest
            {
                Account = AppSupport.Shared.MyAccount,
                Token = ssoToken,
            };

            var idp = await Pipeline.SharedInstance.Client.IdpClient;
            var resp = await idp.Call<LDAccountDetailsResponse>(req);

            var intent = new Intent();
            intent.PutExtra("account_details_resp", JsonUtils.SerializeObject(resp));

            SetResult(Result.Ok, intent);
            Finish();
        }

        // Reads the stream on a worker thread and decodes after the await, on the calling context.
        // The token is captured first, so checks before and after the download skip the update
        // once stopped. Any error is swallowed, and the icon then stays unchanged.
        private async void LoadAppIcon(string remoteUrl)
        {
            try
            {
                var ct = _CancellationSource.Token;
                var s = await Task.Run<System.IO.Stream>(() =>
                    {
                        ct.ThrowIfCancellationRequested();
                        return PlatformUtils.GetReadableStream(new Uri(remoteUrl));
                    });
                ct.ThrowIfCancellationRequested();
                appIcon.SetImageBitmap(BitmapFactory.DecodeStream(s));
            }
            catch (Exception)
            {
            }
        }
    }
}
