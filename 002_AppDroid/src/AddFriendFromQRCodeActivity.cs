/*
 * Handles links whose last path segment carries base64-encoded JSON friend info. It parses the
 * principal into an identity and hands its string form to LookupFriendActivity for a result. On
 * success, the returned identity string is used as a storage key to find the contact and open its
 * profile. Otherwise a localized error toast is shown. The activity shows no UI of its own.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core.Model;

namespace App.Droid
{
    /// <summary>
    /// Four filters cover http and https on the bare and www host, all limited to the same path
    /// prefix, so only those links open this activity.
    /// </summary>
    [IntentFilter(new[] { Android.Content.Intent.ActionView }
        , Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }
        , DataScheme = "http"
        , DataHost = "elvora.me"
        , DataPathPrefix = "/qr/a/")]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }
        , Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }
        , DataScheme = "https"
        , DataHost = "elvora.me"
        , DataPathPrefix = "/qr/a/")]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }
        , Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }
        , DataScheme = "http"
        , DataHost = "www.elvora.me"
        , DataPathPrefix = "/qr/a/")]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }
        , Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }
        , DataScheme = "https"
        , DataHost = "www.elvora.me"
        , DataPathPrefix = "/qr/a/")]
    [Activity( Label = "@string/add_friend")]
    public class AddFriendFromQRCodeActivity : BaseActivity
    {
        // Request code for the lookup; OnActivityResult ignores results carrying any other code.
        const int RequestAddFriend = 9;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Any failure falls to the catch, which logs, toasts, returns Canceled and finishes.
            // Failures include a missing Data URI, malformed base64, unparsable JSON or an
            // unparsable principal.
            try
            {
                var bytes = Core.CommonUtils.FromBase64String(Intent.Data.LastPathSegment);
                var info = Core.JsonUtils.DeserializeObject<Core.AddFriendViewModel.QRFriendInfo>(bytes);

                var identity = Core.RawIdentity.Parse(info.Principal);

                // The identity travels as a string extra, and the same extra key is read back from
                // the result intent.
                var intent = new Intent(this, typeof(LookupFriendActivity));
                intent.PutExtra(LookupFriendActivity.ExtraIdentity, identity.ToString());
                StartActivityForResult(intent, RequestAddFriend);
            }
            catch (Exception e)
            {
                Core.Logger.WriteLine("Error adding friend by QR: {0}", e);
                Core.PlatformTasks.Toast(this, LocalizedContactImportError, false);
                SetResult(Result.Canceled);
                Finish();
            }
        }

        string LocalizedContactImportError
        {
            get
            {
                return Vernacular.Catalog.GetString("Couldn't add this contact.");
            }
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {


            if (requestCode == RequestAddFriend)
            {
                if (resultCode == Result.Ok)
                {
                    var idString = data.GetStringExtra(LookupFriendActivity.ExtraIdentity);
                    // The lookup runs inside the storage lock; a null result, meaning nothing is
                    // stored under that key, takes the toast branch.
                    var contact = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Core.Model.Identity>(idString));

                    if (contact != null)
                    {
                        var intent = new Intent(this, typeof(UserProfileActivity));
                        intent.PutExtra("Contact.Id", contact.Id);

                        StartActivity(intent);

                    }
                    else 
                    {
                        Core.PlatformTasks.Toast(this, LocalizedContactImportError, false);
                    }


                }

                // Finishing here covers both Ok and non-Ok results, so this activity does not
                // remain after the lookup returns.
                Finish();
            }
        }
    }
}
