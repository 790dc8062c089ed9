/*
 * Shows a downloaded banner image inside a LinearLayout and turns a click into creating a chat of
 * the banner's type. The constructor decodes the image only when banner data is given, and
 * OnSizeChanged fits it to the view height and shifts it by the banner's position. A click either
 * opens the EPL dialog first, for the "epl" type, or goes straight to StartAutomaticChatOfType,
 * which asks the server for a playground feed and hands it to the feed list handler. Clicked, also
 * set by Dismiss, hides the banner through ShouldBeVisible.
 */
using Android.Graphics;
using Android.Widget;
using System;
using Core;
using Android.Content;
using Core.Messaging;
using Core.Model;
using System.Threading.Tasks;
using Android.OS;
using Gartevia;
using FragmentManager = Android.App.FragmentManager;

namespace App.Droid
{
	public class BannerContent : LinearLayout
	{
		ImageView ImageView;
		Context context;
		Core.Html.IContextProvider ContextProvider = null;
		public Core.BannerData Data;
        protected bool Clicked = false;
        /// <summary>
        /// Starts at Int64.MaxValue, so content built without banner data never expires by time.
        /// </summary>
        long ExpirationTimestamp = Int64.MaxValue;

        public BannerContent(Context context, Core.Html.IContextProvider contextProvider = null, BannerData bannerData = null) : base(context)
        {
            // Without banner data no image view is created and Data stays null, so layout-inflated
            // subclasses skip the image setup entirely.
            if (bannerData != null)
            {
                Data = bannerData;
                ExpirationTimestamp = bannerData.ExpirationTimestamp;
                ContextProvider = contextProvider;
                this.context = context;
                ImageView = new ImageView(context);
                var bitmap = BitmapFactory.DecodeByteArray(bannerData.ImageData, 0, bannerData.ImageData.Length);
                ImageView.SetImageBitmap(bitmap);
                ImageView.SetScaleType(ImageView.ScaleType.Matrix);
                AddView(ImageView, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
            }
        }

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);
			if (ImageView == null)
				return;

			var matrix = ImageView.ImageMatrix;

			// The scale comes from the height alone, which keeps the aspect ratio: a 200x100 image
			// in a 300x50 view gets scale 0.5 and a scaled width of 100.
			var scale = h / (float)ImageView.Drawable.IntrinsicHeight;
			var scaleWidth = (ImageView.Drawable.IntrinsicWidth * scale);

			RectF drawableRect = new RectF(0, 0, ImageView.Drawable.IntrinsicWidth, ImageView.Drawable.IntrinsicHeight);
			RectF viewRect = new RectF(0, 0, scaleWidth, h);
			matrix.SetRectToRect(drawableRect, viewRect, Matrix.ScaleToFit.Fill);

			switch (Data.Position)
			{
				case BannerPosition.Left:
					matrix.PostTranslate(0, 0);
					break;
				case BannerPosition.Center:
					// Center shifts left by half the overflow: with a scaled width of 600 and a
					// view width of 400, the image moves by -100, cropping 100 pixels on each
					// side.
					matrix.PostTranslate(-(scaleWidth - w) / 2, 0);
					break;
				case BannerPosition.Right:
					matrix.PostTranslate(-(scaleWidth - w), 0);
					break;
			}
			ImageView.ImageMatrix = matrix;
        }

        public virtual bool ShouldBeVisible()
        {
            // Compares the stored expiration against JavaMilliTime.Now; the image must be decoded
            // and the banner neither clicked nor dismissed.
            return ImageView.Drawable != null && JavaMilliTime.Now < ExpirationTimestamp && !Clicked;
        }

        public virtual void OnClick(FeedListFragment.IFeedListHandler feedListHandler)
        {
            if (!Clicked && Data != null && Data.ChatType != null &&  Data.ChatType.Length > 0)
            {
                if (Data.ChatType.Equals("epl"))
                {
                    // The dialog is shown from a callback posted to the view, and the context must
                    // be an Activity for the FragmentManager cast.
                    this.Post(() =>
                    {
                        FragmentManager ft = ((Android.App.Activity)context).FragmentManager;
                        var frag = new EPLDialogFragment();
                        frag.SetStyle(Android.App.DialogFragmentStyle.NoTitle, Resource.Style.EPLDialogTheme);
                        frag.Finished += (object o, Core.EPLViewModel.EPLEventArgs args ) =>
                        {
                            // Only when the user chooses to join is the banner dismissed and the
                            // chat created; otherwise the banner stays.
                            if (args.IsGoingToJoin)
                            {
                                Dismiss();
                                StartAutomaticChatOfType(Data.ChatType, this.Context, feedListHandler);
                            }

                        };
                        frag.Show(ft, "EPLDialogFragment");
                    });
                }
                else
                {
                    StartAutomaticChatOfType(Data.ChatType, this.Context, feedListHandler);
                }
            }
        }

		public virtual void Dismiss()
		{
			Clicked = true;
			if (Data != null)
			{
				// The banner id is saved under DismissedBannerVersion in the synchronized
				// preferences, while Clicked hides it in this view.
				var synchronizedPreferences = Core.AppPreferences.Load("SynchronizedPreferences");
				synchronizedPreferences.Edit().Set("DismissedBannerVersion", Data.BannerId.ToString()).Save();
			}
		}

        /// <summary>
        /// async void: failures are logged and toasted, and the caller cannot await completion.
        /// </summary>
        async void StartAutomaticChatOfType(string chatType, Context context, FeedListFragment.IFeedListHandler feedListHandler)
        {
            // The spinner stays null when no context provider was given, so no progress dialog is
            // shown.
            TaskCompletionSource<bool> spinner = null;
            if (ContextProvider != null)
            {
                spinner = PlatformTasks.ProgressDialog(ContextProvider, Vernacular.Catalog.GetString("Please wait"), Vernacular.Catalog.GetString("Creating chat ..."));
            }
            WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> client = await Pipeline.SharedInstance.Client.MsgClient;
            try
            {
                var request = new LDCreatePlaygroundRequest();
                request.Type = chatType;
                var response = await client.Call<LDCreatePlaygroundResponse>(request);
                Feed feed = await ActionUtility.CreateFeedWithKeyAsync(response.Feed);

                this.Post(() =>
                {
                    if (ContextProvider != null)
                    {
                        spinner.TrySetResult(true);
                    }
                    if (feed != null)
                    {
                        Bundle bundle = null;
                        // Only the first added item id and the server message are passed on, in a
                        // bundle for FeedSelected; with no added items the bundle is null.
                        if (response.AddedItems != null && response.AddedItems.Count > 0)
                        {
                            bundle = new Bundle();
                            bundle.PutString("NewlyAddedItemId", response.AddedItems[0].ToString());
                            bundle.PutString("NewlyAddedItemMessage", response.Message);
                        }
                        feedListHandler.FeedSelected(feed.Id, -1, bundle);
                    }
                });
            }
            catch(Exception)
            {
                // Errors from the create request or from feed creation end here: the spinner is
                // released and a short toast is shown.
                Logger.WriteLine("Could not create chat type " + chatType);
                this.Post(() =>
                {
                    if (spinner != null)
                    {
                        spinner.TrySetResult(true);
                    }
                    Toast.MakeText(context, Vernacular.Catalog.GetString("Could not create chat"), ToastLength.Short).Show();
                });
            }
        }
	}
}
