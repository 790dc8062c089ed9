/*
 * Opens one chat feed from a content URI for a post or group, or from feed and object id extras,
 * and ends early with a toast when it can't be resolved. It wraps the screen in a right-side
 * sliding menu, then adds a feed fragment and a settings fragment in one transaction, both built
 * with the same argument bundle. Back navigation goes first to the feed fragment, then to the open
 * menu, and only then finishes with a side animation. OnDestroy unhooks and disposes the menu that
 * OnCreate built.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Core;
using Core.Model;
using Core.Html;
using Android.Views;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Widget;
using Android.Provider;
using Gartevia;
using LayoutParams = Android.Widget.LinearLayout.LayoutParams;
using Rect = Android.Graphics.Rect;
using Uri = Android.Net.Uri;
using Com.Jeremyfeinstein.Slidingmenu.Lib;
using Vernacular;

namespace App.Droid {
	/// <summary>
	/// OnCreate tells these two content MIME types apart through Intent.Type; any other intent
	/// falls through to the id extras.
	/// </summary>
	[Activity(Label = "@string/Conversation",
	          WindowSoftInputMode=SoftInput.StateUnchanged | SoftInput.AdjustResize)]
	[IntentFilter(new []{Intent.ActionView}, Categories=new[]{Intent.CategoryDefault}, DataScheme=ContentResolver.SchemeContent, DataMimeType="vnd.zaldaria/post")]
	[IntentFilter(new []{Intent.ActionView}, Categories=new[]{Intent.CategoryDefault}, DataScheme=ContentResolver.SchemeContent, DataMimeType="vnd.zaldaria/group")]
	public class FeedActivity : BaseSherlockActivity, ISlidingMenuActivity, IFeedFragmentOwner, StickersFragment.StickerSelectedListener {

		// These tags let a recreated activity find fragments the FragmentManager kept, so they
		// aren't added a second time.
		const string FragmentFeed = "feed";
		const string TagFeedSettings = "feed_settings";

		FeedFragment _FeedFragment;

		public FeedActivity() {
		}

		public FeedFragment FeedFragment {
			get{ return _FeedFragment; }
		}

		public SlidingMenu SlidingMenu{ get; private set; }

		protected override void OnCreate(Bundle bundle) {
			base.OnCreate(bundle);
			System.Console.WriteLine("FeedActivity::OnCreate()");

			Title = Catalog.GetString("Conversation");

			SetContentView(Resource.Layout.FeedActivity);

			// -1 means no id; a group intent leaves objId at -1.
			long feedId = -1;
			long objId = -1;

			var intent = Intent;
			if (intent == null) {
				Logger.WriteLine("FeedActivity intent is null!");
				Finish();
				return;
			}

			if (intent.Type == "vnd.zaldaria/post") {
				DbObj obj = null;
				// A bad last path segment and a failed lookup both leave obj null, which leads to
				// the toast and Finish.
				try {
					objId = long.Parse(intent.Data.LastPathSegment);
					obj = Core.App.Shared.Storage.Locked(o => o.GetObjectById<DbObj>(objId));
				} catch (Exception) {}
				if (obj == null) {
					Toast.MakeText(this, Catalog.GetString("Couldn't find this post"), ToastLength.Short).Show();;
					Finish();
					return;
				}
				feedId = obj.FeedId;
			} else if (Intent.Type == "vnd.zaldaria/group") {
				var groupFeed = OSMContentProvider.FeedForUri(Core.App.Shared.Storage, intent.Data);
				if (groupFeed == null) {
					Toast.MakeText(this, Catalog.GetString("Couldn't find this group"), ToastLength.Short).Show();;
					Finish();
					return;
				}
				feedId = groupFeed.Id;
			} else {
				feedId = intent.GetLongExtra("zaldaria.intent.extra.FEED_ID", -1);
				objId = intent.GetLongExtra("zaldaria.intent.extra.OBJECT_ID", -1);
			}

			var screenInches = PlatformUtils.ScreenRectInches;
			// Example: a screen 4.5 inches wide at 320 dpi gives (4.5 - 2.090625) * 320 = 771
			// pixels, and the int cast truncates any fraction; the next lines keep at least 50
			// dip.
			var pix = (screenInches.Width - 2.090625f) * (int)Application.Context.Resources.DisplayMetrics.DensityDpi;
			var min = PlatformUtils.ConvertDipToPix(50);

			SlidingMenu = new SlidingMenuReseter(this);
			SlidingMenu.BehindOffset = System.Math.Max((int) pix, min);
			SlidingMenu.Mode = SlidingMenu.Right;
			SlidingMenu.TouchModeAbove = SlidingMenu.TouchmodeFullscreen;
            SlidingMenu.Menu = LayoutInflater.Inflate(Resource.Layout.SlidingMenu, null);
			// The keyboard is hidden whenever the secondary menu opens.
			SlidingMenu.SecondaryOnOpe += SlidingMenu_SecondaryOnOpe;
			SlidingMenu.AttachToActivity(this, SlidingMenu.SlidingWindow);

			SlidingMenu.SetBackgroundColor(new Android.Graphics.Color(80, 80, 80));

			// This lookup covers all three branches; when the extras path yields -1 and no feed
			// matches, the activity finishes here.
			var feed = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));

			if (feed == null) {
				Logger.WriteLine("Missing feed in FeedActivity!");
				Toast.MakeText(this, Catalog.GetString("Couldn't find this chat"), ToastLength.Short).Show();;
				Finish();
				return;
			}
			Title = feed.Name;

			var trans = FragmentManager.BeginTransaction();

			// A reused fragment keeps its old arguments; the bundle below only reaches fragments
			// created now.
			_FeedFragment = FragmentManager.FindFragmentByTag(FragmentFeed) as FeedFragment;

			var args = new Bundle();
			args.PutLong("zaldaria.intent.extra.FEED_ID", feedId);
			args.PutLong("zaldaria.intent.extra.OBJECT_ID", objId);
			args.PutInt("PredecessorType", (int) Provenance.ProvenanceClass.ChatsList);

			// If either extra is present, both are copied, and the missing one becomes a null
			// string.
			if (Intent.HasExtra("NewlyAddedItemId") || Intent.HasExtra("NewlyAddedItemMessage"))
			{
				args.PutString("NewlyAddedItemId", Intent.GetStringExtra("NewlyAddedItemId"));
				args.PutString("NewlyAddedItemMessage", Intent.GetStringExtra("NewlyAddedItemMessage"));
			}

			if (_FeedFragment == null) {
				_FeedFragment = new FeedFragment() {
					Arguments = args,
				};

				trans.Add(Resource.Id.content, _FeedFragment, FragmentFeed);
			}

			var settingsFragment = FragmentManager.FindFragmentByTag(TagFeedSettings) as FeedSettingsDetailsFragment;
			if (settingsFragment == null) {
				settingsFragment = new FeedSettingsDetailsFragment() {
					Arguments = args,
				};
				trans.Add(Resource.Id.feedSettings, settingsFragment, TagFeedSettings);
			}

			trans.Commit();

			// This check comes after the commit, so the transaction is already queued when Finish
			// runs.
			if (!AppSupport.Shared.HasIdentifiedUser) {
				Finish();
			}
		}

		public override void OnWindowFocusChanged(bool hasFocus) {
			base.OnWindowFocusChanged(hasFocus);
		}

		protected override void OnPause() {
			base.OnPause();
        }

		void SlidingMenu_SecondaryOnOpe (object sender, EventArgs e) {
			Core.PlatformUtils.HideKeyboard(this);
		}

		// A back press the feed fragment consumes stops here; otherwise an open menu is closed,
		// and only with the menu shut does the activity finish.
		public override void OnBackPressed() {
			if (_FeedFragment.HandleBackPressed()) {
				return;
			}
			if (SlidingMenu.IsMenuShowing) {
				SlidingMenu.ShowContent();
				return;
			}
			Core.PlatformUtils.HideKeyboard(this);
			Finish();
			OverridePendingTransition(Resource.Animation.tp_side_enter, Resource.Animation.tp_side_exit);
		}

		// The fragment's result is ignored, and an open menu is only closed without finishing.
		public void GoBackToFeedList() {
			_FeedFragment.HandleBackPressed();
			if (SlidingMenu.IsMenuShowing) {
				SlidingMenu.ShowContent();
				return;
			}
			Core.PlatformUtils.HideKeyboard(this);
			Finish();
			OverridePendingTransition(Resource.Animation.tp_side_enter, Resource.Animation.tp_side_exit);
		}

		// Unlike GoBackToFeedList, this finishes even when the menu was open.
		public void LeaveChatToFeedList() {
			_FeedFragment.HandleBackPressed();
			if (SlidingMenu.IsMenuShowing) {
				SlidingMenu.ShowContent();
			}
			Core.PlatformUtils.HideKeyboard(this);
			Finish();
			OverridePendingTransition(Resource.Animation.tp_side_enter, Resource.Animation.tp_side_exit);
		}

		//=============== StickersFragment.StickerSelectedListener Impl ===========

		public void StickerSelected (LDSticker image) {
		}

		protected override void OnDestroy() {
			System.Console.WriteLine("FeedActivity::OnDestroy()");
			base.OnDestroy();
			// SlidingMenu is still null when OnCreate returned before building it, such as on a
			// null intent or a missing post or group.
			if (SlidingMenu == null) {
				return;
			}
			SlidingMenu.SecondaryOnOpe -= SlidingMenu_SecondaryOnOpe;
			// The menu is detached from its parent and emptied before Dispose.
			var prnt = SlidingMenu.Parent as ViewGroup;
			prnt.RemoveView(SlidingMenu);
			SlidingMenu.RemoveAllViews();
			SlidingMenu.Dispose();
			GC.Collect();
        }
	}
}
