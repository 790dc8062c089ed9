/*
 * Shows one feed post's app object as a bold title, a content block holding a thumbnail and text,
 * and an optional underlined link, and opens that object when tapped. Init builds the view tree
 * once. SetPost registers the child views with the bitmap tracker, stores the cancellation token
 * and calls LayoutView, which picks text, thumbnail size and link visibility from the post's last
 * object and then asks the tracker for the thumbnail. Cancelling the token clears the post and
 * texts, and the bitmap callback then drops late images. OnClick tries a native handler, then a
 * web activity, then a store page, passing a bundle that carries an Rdl built by RdlFromObj.
 */
using System;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;
using static Core.FeedContentViewModel;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Zaldaria.Osm;
using Android.Text.Style;
using Android.Util;
using Android.Text.Method;
using Org.Json;

namespace App.Droid.FeedContentViews
{
	public class AppView : RelativeLayout, IFeedPostView, IClickable
	{
		/// <summary>
		/// Token from the latest SetPost; LayoutView passes it to the bitmap request so that a
		/// pending load is tied to the post currently bound.
		/// </summary>
		private CancellationToken _RecycleCancel;

		/// <summary>
		/// Pixel gaps added to the thumbnail's width and height when FlowText works out how far,
		/// and for how many lines, the text is indented.
		/// </summary>
		readonly int WrapMarginWidth = PlatformUtils.ConvertDipToPix(5);
		readonly int WrapMarginHeight = PlatformUtils.ConvertDipToPix(5);

		// unique identifiers to which we can reference layout attributes
		const int IdTitle = 1;
		const int IdThumbnail = 2;
		const int IdUrl = 3;
		const int IdText = 4;
		const int IdContentWrapper = 5;

		private TextView _Title;
		private ImageView _Thumbnail;
		private TextView _Text;
		private TextView _Url;
		private RelativeLayout _ContentWrapper;

		/// <summary>
		/// Guards RegisterDispose so the child views are handed to a tracker only on the first
		/// call, however many times SetPost runs.
		/// </summary>
		bool _Registered = false;
		public AppView(Context context) : base(context)
		{
			Init();
		}

		public AppView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public AppView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Init();
		}

		public FeedPost Post { get; private set; }

		/// <summary>
		/// Places the title at the top, the content wrapper below it holding thumbnail and text,
		/// and the link view below the wrapper; each view's id is set before any Below or RightOf
		/// rule refers to it.
		/// </summary>
		void Init()
		{
			_Title = new TextView(Context);
			_Title.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
			var titleParams = new RelativeLayout.LayoutParams(
				ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.WrapContent);
			_Title.LayoutParameters=titleParams;
			_Title.Id = IdTitle;
			AddView(_Title);

			_ContentWrapper = new RelativeLayout(Context);
			var wrapParams = new RelativeLayout.LayoutParams(
				ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.WrapContent);
			wrapParams.AddRule(LayoutRules.Below, _Title.Id);
			_ContentWrapper.Id = IdContentWrapper;
			_ContentWrapper.LayoutParameters=wrapParams;
			AddView(_ContentWrapper);

			_Thumbnail = new ImageView(Context);
			_Thumbnail.SetScaleType(ImageView.ScaleType.FitCenter);
			_Thumbnail.Id = IdThumbnail;
			var picParams = new RelativeLayout.LayoutParams(
				ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.WrapContent);
			picParams.AddRule(LayoutRules.AlignParentTop, _ContentWrapper.Id);
			_Thumbnail.LayoutParameters=picParams;

			_ContentWrapper.AddView(_Thumbnail);

			_Text = new TextView(Context);
			var textParams = new RelativeLayout.LayoutParams(
				ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.WrapContent);
			textParams.AddRule(LayoutRules.RightOf, _Thumbnail.Id);
			textParams.AddRule(LayoutRules.AlignParentTop, _ContentWrapper.Id);
			_Text.LayoutParameters=textParams;
			// Body text stops at four lines and the link at two, each ending in an ellipsis.
			_Text.SetMaxLines (4);
			_Text.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
			_Text.Id = IdText;
			_ContentWrapper.AddView(_Text);

			_Url = new TextView(Context);
			var urlParams = new RelativeLayout.LayoutParams(
				ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.WrapContent);
			urlParams.AddRule(LayoutRules.Below, _ContentWrapper.Id);
			_Url.LayoutParameters=urlParams;
			_Url.Id = IdUrl;
			_Url.TextSize = 12f;
			_Url.SetMaxLines (2);
			_Url.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
			AddView(_Url);
		}

		public void RegisterDispose(OmletBitmapTracker tracker)
		{
			if (!_Registered) {
				_Registered = true;
				tracker.RegisterDispose(_Title);
				tracker.RegisterDispose(_Url);
				tracker.RegisterDispose(_Thumbnail);
				tracker.RegisterDispose(_Text);
			}
		}

		/// <summary>
		/// The token is stored before LayoutView runs because LayoutView's bitmap request reads
		/// _RecycleCancel. Setting Post to null on cancel also makes the bitmap callback reject
		/// images that arrive afterwards.
		/// </summary>
		public void SetPost(FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler)
		{
			RegisterDispose(tracker);
			_RecycleCancel = cancel;
			Post = post;
			LayoutView(tracker);
			cancel.Register (() => {
				Post = null;
				_Text.Text = String.Empty;
				_Title.Text = String.Empty;
				_Url.Text = String.Empty;
			});
		}

		/// <summary>
		/// Each of the two callbacks and the JSON is parsed separately; a parse failure is only
		/// logged and leaves that one field unset, while the display fields are still copied.
		/// </summary>
		Zaldaria.Osm.Rdl RdlFromObj(IAppObj obj)
		{
			Zaldaria.Osm.Rdl rdl = new Zaldaria.Osm.Rdl();
			rdl.AppName = obj.AppName;
			if (obj.Callback != null)
			{
				try
				{
					rdl.Callback = Android.Net.Uri.Parse(obj.Callback);
				}
				catch (Exception e)
				{
					Logger.WriteLine("Couldnt load rdl callback uri {0}", e);
				}
			}
			if (obj.WebCallback != null)
			{
				try
				{
					rdl.WebCallback = Android.Net.Uri.Parse(obj.WebCallback);
				}
				catch (Exception e)
				{
					Logger.WriteLine("Couldnt load rdl webcallback uri {0}", e);
				}
			}
			try
			{
                if (obj.Json != null)
				{
                    rdl.Json = new JSONObject(obj.Json);
				}
			}
			catch (Exception e)
			{
				Logger.WriteLine("Couldnt load rdl json {0}", e);
			}
			rdl.DisplayCaption = obj.DisplayCaption;
			rdl.DisplayText = obj.DisplayText;
			rdl.DisplayTitle = obj.DisplayTitle;
			rdl.Noun = obj.Noun;

			return rdl;
		}

		void LaunchBrowser(string urlString)
		{
			if (!urlString.Contains(":"))
			{
				urlString="http://"+urlString;
			}
			var uri1 = Android.Net.Uri.Parse(urlString);
			var builder = uri1.BuildUpon();
			builder.Scheme(uri1.Scheme.ToLower());
			var i = new Intent(Intent.ActionView, builder.Build());
			Context.StartActivity(i);
		}

		/// <summary>
		/// Reads the first object of the post. The bundle with both ids and the Rdl is built before
		/// any check. If neither callback is set, the click does nothing.
		/// </summary>
		public void OnClick(View clicked)
		{
			var appobj = Post.Objects [0];

			Bundle launchExtras = new Bundle();

			launchExtras.PutLong("Obj.Id", appobj.Id);
			launchExtras.PutLong("Feed.Id", appobj.FeedId);
			Rdl rdl = RdlFromObj(appobj);
			launchExtras.PutParcelable("zaldaria.intent.extra.RDL", rdl);

			var nativeCallback = appobj.Callback;
			var webCallback = appobj.WebCallback;

			var appIdentifier = appobj.AppIdentifier;

			if (String.IsNullOrEmpty(nativeCallback) && String.IsNullOrEmpty(webCallback))
			{
				return;
			}
			// A native callback that is itself an http or https URL is first offered to a native
			// handler. If no handler claims it, WebAppActivity opens with the same extras.
			if (!String.IsNullOrEmpty(nativeCallback) && (nativeCallback.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || nativeCallback.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
			{
				// Native handlers are only available for some URLs.
				bool handled = PlatformUtils.LaunchNativeHandlerIfPossible(nativeCallback, Context, false, launchExtras);
				if (handled) return;

				// Web URLs are launched onto the browser page.

				Intent intent = new Intent(Context, typeof(WebAppActivity)); 
				intent.PutExtras(launchExtras);
				Context.StartActivity(intent);
				return;
			}

			// The third argument is true exactly when the object has no web callback.
			bool hasNative = PlatformUtils.LaunchNativeHandlerIfPossible(appobj.Callback, Context, webCallback == null, launchExtras);
			if (hasNative) return;

			// The web page gets its own bundle holding only the title and URL, not launchExtras.
			// The cast requires the view's Context to be an Activity.
			if (!String.IsNullOrEmpty(webCallback))
			{
				Bundle bundle = new Bundle();
				bundle.PutString("simple_web_activity_title_id", appobj.DisplayTitle);
				bundle.PutString("simple_web_activity_url_id", webCallback);
				Intent intent = new Intent(Context, typeof(SimpleWebActivity));
				intent.PutExtras(bundle);
				Context.StartActivity(intent);
				((Activity)Context).OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
			}
			else if (!String.IsNullOrEmpty(appIdentifier) && appIdentifier != Context.PackageName)
			{
				// launch google play if they're not a native client.
				Intent market = new Intent(Intent.ActionView);
				market.SetData(Android.Net.Uri.Parse(String.Format("market://details?id={0}", appIdentifier)));
				try
				{
					Context.StartActivity(market);
				}
				catch (Exception e)
				{
					System.Console.WriteLine("Could not launch market {0}", e);
				}
				return;
			}
				
    	}

		bool IsWebLink(FeedItemParameters obj)
		{
			var callback = obj.Callback;
			var web = obj.WebCallback;
			return String.IsNullOrEmpty(callback) && !String.IsNullOrEmpty(web) && web.StartsWith("http", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Picks one of three modes from the last object: text beside the thumbnail
		/// (putTextInPreview), caption below it (isTinyPreview), or image only (isLargePreview). It
		/// then sizes the thumbnail, requests its bitmap and wraps the text around it.
		/// </summary>
		void LayoutView(OmletBitmapTracker tracker)
		{
			var app = Post.LastObject;
			bool isWebLink = IsWebLink(app);

			bool putTextInPreview = false;

			bool isLargePreview = false, isTinyPreview = false;

			string text = String.Empty;

			// An empty title is hidden so it takes no space above the wrapper.
			if (String.IsNullOrEmpty(app.DisplayTitle))
			{
				_Title.Text = String.Empty;
				_Title.Visibility = ViewStates.Gone;
			}
			else
			{
				_Title.Text = app.DisplayTitle.Trim();
				_Title.Visibility = ViewStates.Visible;
			}

			// Fresh params on every bind keep rules added for an earlier post from carrying over
			// to this one.
			var textParams = new RelativeLayout.LayoutParams(
				ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.WrapContent);
			textParams.AddRule(LayoutRules.RightOf, _Thumbnail.Id);
			textParams.LeftMargin = PlatformUtils.ConvertDipToPix(5);
            // The check uses DisplayText but the text shown is AppDisplayText, placed at the top,
            // to the right of the thumbnail.
            if (!String.IsNullOrEmpty(app.DisplayText))
			{
				text = app.AppDisplayText;
				putTextInPreview=true;
				textParams.AddRule(LayoutRules.AlignParentTop, _ContentWrapper.Id);
				textParams.TopMargin = 0;
			}
            else if (!String.IsNullOrEmpty(app.DisplayCaption))
			{
				// A caption goes below the thumbnail with its RightOf rule cleared, so the
				// thumbnail is laid out as the large image with the caption underneath.
				text = app.AppDisplayCaption;
				isTinyPreview=true;
				textParams.AddRule(LayoutRules.Below, _Thumbnail.Id);
				textParams.AddRule(LayoutRules.RightOf, 0);
				textParams.TopMargin = 3;
			}
			else
			{
				// With no text or caption, a web link without a thumbnail shows its URL as the
				// text. Any other object is shown as an image only, with empty text.
				if (isWebLink)
				{
					if (app.DisplayThumbnailHash == null)
					{
						//We've got no preview, so show the URL
						text = app.WebCallback;
						putTextInPreview=true;
						textParams.AddRule(LayoutRules.AlignParentTop, _ContentWrapper.Id);
					}
					else
					{
						isLargePreview = true;
					}
				}
				else
				{
					//we probably just have a photo?
					isLargePreview = true;
				}
			}
			_Text.Text = text;
			_Text.LayoutParameters = textParams;
					
			var urlParams = new RelativeLayout.LayoutParams(
				ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.WrapContent);

			// Only web links show the link line, drawn blue and underlined over its full length.
			if (isWebLink)
			{
				_Url.Visibility = ViewStates.Visible;
				var content = new SpannableString(app.WebCallback);
				content.SetSpan(new UnderlineSpan(), 0, app.WebCallback.Length, 0);
				_Url.TextFormatted = content;
				_Url.SetTextColor(Color.Blue);
				urlParams.TopMargin = 12;
			}
			else
			{
				_Url.Visibility = ViewStates.Gone;
			}

			urlParams.AddRule(LayoutRules.AlignParentTop, _ContentWrapper.Id);
			_Thumbnail.LayoutParameters=urlParams;

			// The thumbnail is shown only when the object carries a hash to load it from.
			if (app.DisplayThumbnailHash != null) {
				_Thumbnail.Visibility = ViewStates.Visible;

				var thumbnailHash = app.DisplayThumbnailHash;
				var picParams = _Thumbnail.LayoutParameters;

				// "hack" bc there is a bug in rendering the preview thumbnail
				// on large previews -- it doesn't know its own dimensions
				if (isLargePreview || isTinyPreview) {
					// The width is a fraction of the converted screen width and the height keeps
					// the thumbnail's aspect ratio. For example, a converted width of 1000 gives
					// 700, and a 400×200 thumbnail then gives a height of 350.
					float widthPercent = .7f;
					if (OmletApp.IsTablet) {
						widthPercent=.25f;
					}
                    picParams.Width = (int)(PlatformUtils.ConvertDipToPix((int)PlatformUtils.ScreenRect.Width) * widthPercent);
					picParams.Height = (int)(picParams.Width * ((float)app.AppThumbnailDisplayHeight / (float)app.AppThumbnailDisplayWidth));
				}
				else if (putTextInPreview || !isWebLink) {
					// Text-beside-thumbnail previews use the object's own thumbnail size.
					picParams.Width = app.AppThumbnailDisplayWidth;
					picParams.Height = app.AppThumbnailDisplayHeight;
				}
				_Thumbnail.LayoutParameters=picParams;

				// The requested width is floored at 0. The bitmap is applied only while this view
				// still shows the same object; the callback returns false otherwise. The second
				// callback clears the image.
				tracker.GetBitmapFromHash(thumbnailHash, Math.Max(picParams.Width, 0), BlobFilter.LongEdge, _RecycleCancel,
					(b, initial) => {
						if (Post == null || app.Id != Post.LastObject.Id)
							return false;
						_Thumbnail.SetImageBitmap(b);
						return true;
					},
					() => {
						_Thumbnail.SetImageBitmap(null);
					});
		

				// Text beside the thumbnail is wrapped around it, using the thumbnail's size plus
				// the wrap margins.
				if (putTextInPreview) {
					FlowText (text, picParams.Width + WrapMarginWidth,
						picParams.Height + WrapMarginHeight, _Text, ((Activity)Context).WindowManager.DefaultDisplay);
				}

				// When a thumbnail is present, the link spans the full width below the wrapper.
				var urlLayout = new RelativeLayout.LayoutParams(
					ViewGroup.LayoutParams.MatchParent,
					ViewGroup.LayoutParams.WrapContent);
				urlLayout.AddRule(LayoutRules.Below, _ContentWrapper.Id);
				_Url.LayoutParameters=urlLayout;

			}
			else {
				// With no thumbnail hash, the text is still flowed around the space given by the
				// object's stated thumbnail size.
				if (text != null) {
					var picParams = _Thumbnail.LayoutParameters;
					if (putTextInPreview || !isWebLink)
					{
						picParams.Width = app.AppThumbnailDisplayWidth;
						picParams.Height = app.AppThumbnailDisplayHeight;
					}
					_Thumbnail.LayoutParameters = picParams;

					FlowText (text, picParams.Width + WrapMarginWidth, picParams.Height + WrapMarginHeight, _Text, ((Activity)Context).WindowManager.DefaultDisplay);

					if (isWebLink) {
						var urlLayout = new RelativeLayout.LayoutParams(
							ViewGroup.LayoutParams.MatchParent,
							ViewGroup.LayoutParams.WrapContent);
						urlLayout.AddRule(LayoutRules.Below, _ContentWrapper.Id);
						_Url.LayoutParameters=urlLayout;
					}
				}
			}

		}

		// Flows text around an image.  If the image is too small compared to the text, this has no effect.
		// Else, the text will hopefully wrap exactly as well as a floating positioned div in webkit. 
		private static void FlowText(string text, int wrapViewWidth, int wrapViewHeight,  TextView messageView, Display display) {
			Point displaySize = new Point();
			if (Build.VERSION.SdkInt>=BuildVersionCodes.HoneycombMr2) {
				display.GetSize(displaySize);
			} else {
				displaySize.X = display.Width;
				displaySize.Y = display.Height;
			}
			int imgHeight = wrapViewHeight;
			int imageWidth = wrapViewWidth;
			float textSize = messageView.Paint.TextSize;
			// If the text view is shorter than the image area, the text is left unwrapped.
			if (messageView.Height < imgHeight) {
				return;
			}
			// Number of lines to indent is the image height divided by the text size, rounded. For
			// example, 205 px and a 40 px text size give 5.125, so 5 lines.
			int lines = (int) Math.Round((double)(imgHeight/textSize));

			SpannableString notification = new SpannableString(text);
			// One span over the whole text indents its first lines by the image width.
			notification.SetSpan(new MyLeadingMarginSpan2(lines, imageWidth), 0, notification.Length(), SpanTypes.ExclusiveExclusive);
			messageView.SetText(notification, TextView.BufferType.Spannable);

			// The indent replaces placement beside the thumbnail, so the RightOf rule and left
			// margin are cleared and later lines run under the image.
			var textParams = (RelativeLayout.LayoutParams)messageView.LayoutParameters;
			textParams.AddRule(LayoutRules.RightOf, 0);
			textParams.LeftMargin = 0;
		}

		/// <summary>
		/// Leading-margin span that draws nothing. The first LeadingMarginLineCount lines of a
		/// paragraph get Margin, and the remaining lines get 0.
		/// </summary>
		public class MyLeadingMarginSpan2 : Java.Lang.Object, Android.Text.Style.ILeadingMarginSpanLeadingMarginSpan2
		{
			readonly int Margin;
			readonly int Lines;
			public MyLeadingMarginSpan2(int lines, int margin)
			{
				Margin = margin;
				Lines = lines;
			}
			public void DrawLeadingMargin(Canvas c, Paint p, int x, int dir, int top, int baseline, int bottom, Java.Lang.ICharSequence text, int start, int end, bool first, Android.Text.Layout layout)
			{
			}
			public int LeadingMarginLineCount
			{
				get
				{
					return Lines;
				}
			}
			public int GetLeadingMargin(bool first)
			{

				return first ? Margin : 0;
			}

		}
	}
}
