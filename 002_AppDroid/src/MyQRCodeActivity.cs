/*
 * Shows the signed-in user's QR code in a dialog-styled activity. OnCreate stops early when signup
 * is required. Otherwise it reads the default identity under a lock on storage, puts the name in
 * the title and adds the QR fragment under the "qr" tag unless it was restored. The fragment
 * returns a white, centred container at once and fills it asynchronously: it shows a progress
 * dialog, fetches the add-me link and encodes it with ZXing. An empty link ends the activity after
 * a no-network dialog, and cancelling the progress dialog sends a back press.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Text;
using Android.Widget;
using Android.Graphics;
using Android.App;

using System.Threading.Tasks;
using System.Net.Http;

using Core;

using ZXing;
using ZXing.Common;

using Core.Model;
using Core.Nearby;
using Core.Html;


namespace App.Droid
{
    [Activity(Label = "@string/Profile", 
        Theme = "@style/Theme.AppCompat.Dialog.Light.FixedSize")]
    public class MyQRCodeActivity : BaseActivity
    {
        const string TagQR = "qr";

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            if (UserSignupRequired ()) {
                return;
            } 

            Identity profile;
            // Storage is shared, so the identity is read while holding its lock.
            lock (Core.App.Shared.Storage) {
                profile = Core.App.Shared.Storage.App.DefaultIdentity;
            }

            this.Title = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("QR code for {0}"), profile.Name);

            SetContentView (Resource.Layout.GenericFragmentWithActionBarLayout);

            //Dirty hack to truncate actionbar text
            var title = FindViewById<TextView> (Android.Resource.Id.Title);
            // Long names end in an ellipsis on one line instead of wrapping the title.
            title.Ellipsize = TextUtils.TruncateAt.End;
            title.SetSingleLine (true);

            // After recreation the fragment has already been restored under this tag, so a second
            // one is added only when none is found.
            var fragment = FragmentManager.FindFragmentByTag (TagQR);

            if (fragment == null) {
                var args = new Bundle ();
                fragment = new MyQRCodeFragment ();
                FragmentManager.BeginTransaction ().Add (Resource.Id.content_frame, fragment, TagQR).Commit ();
            }
        }

        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            switch (item.ItemId) {
            case Android.Resource.Id.Home:
                Finish ();
                return true;
            }

            return base.OnOptionsItemSelected (item);
        }

        class MyQRCodeFragment : ViewModelFragment
        {
            public const string ArgumentContent = "content";

            ImageView _QRImageView;
            TaskCompletionSource<bool> _LoadingDialog;

            public MyQRCodeFragment () : base ()
            {
            }

            public override void OnCreate (Bundle savedInstanceState)
            {
                base.OnCreate (savedInstanceState);
            }

            public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                _QRImageView = new ImageView (Activity);

                var imageViewContainer = new LinearLayout (Activity);
                imageViewContainer.SetBackgroundColor (Color.White);
                imageViewContainer.SetGravity (GravityFlags.Center);
                imageViewContainer.AddView (_QRImageView);

                UpdateQR ();

                return imageViewContainer;
            }

            /// <summary>
            /// async void, so OnCreateView returns the empty container straight away and the image
            /// is set when encoding finishes.
            /// </summary>
            public async void UpdateQR ()
            {
                _LoadingDialog = PlatformTasks.ProgressDialog (this, Vernacular.Catalog.GetString ("Please wait"), Vernacular.Catalog.GetString ("Generating QR code..."));
                // ContinueWith is given no scheduler, so the back press is posted through
                // DispatchAdapter; it runs only when the dialog task was cancelled.
                _LoadingDialog.Task.ContinueWith (task =>
                {
                    if (task.IsCanceled) {
                        new DispatchAdapter().Invoke (()=>{ this.Activity.OnBackPressed(); });
                    }
                });

                // 1. QR Code
                string addMeLink = await ActionUtility.GetAddMeLinkAsync ();
                if (string.IsNullOrEmpty (addMeLink)) {
                    await PlatformTasks.ShowNoNetworkDialog (this, null, null, "Shared/Dialog/chat_not_available.png");
                    this.Activity.Finish ();
                    return;
                }

                var pancakeRect = PlatformUtils.ScreenRect;
                var minimumSide = Math.Min (pancakeRect.Width, pancakeRect.Height);

                // The code sizes the QR code as a square at three quarters of the screen's shorter
                // side. For example, 1080 by 1920 gives 810, which is then converted from dip to
                // pixels.
                var WIDTH = PlatformUtils.ConvertDipToPix ((int)(minimumSide * 0.75f));
                BarcodeWriter qrCodeWriter = new BarcodeWriter
                {
                    Format = BarcodeFormat.QR_CODE,
                    Options = new EncodingOptions
                    {
                        Height = WIDTH,
                        Width = WIDTH
                    }
                };

                Bitmap qrCodeBitmap = qrCodeWriter.Write (addMeLink);
                _QRImageView.SetImageBitmap (qrCodeBitmap);

                // TrySetResult is used because the dialog task may already be cancelled, and a
                // second completion would otherwise throw.
                _LoadingDialog.TrySetResult (true);

            }
        }
    }
}
