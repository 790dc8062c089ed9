/*
 * Sets the unread count on the app's home-screen icon. SetBadge clamps the count, finds which
 * package answers the default HOME intent and picks the matching launcher-specific subclass. It
 * then calls that subclass's ExecuteBadge. Each subclass delivers the count in its own way: a
 * broadcast with launcher-specific extras, a write to a launcher content provider, or, for the
 * stock launcher, redrawing the icon bitmap and storing it in the favorites table. The shared
 * Context, ContextPackageName and EntryActivityName give every subclass the app's package and
 * launch activity. Failures reach the caller as ShortcutBadgeException.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.IO;

namespace App.Droid
{
	/// <summary>
	/// ShortcutBadger is a library for applying application notification count
	/// on android home screen icons.
	/// The library support many android launchers such as Sony, Samsung,
	/// LG, Briveria, Nova, ADW, APEX
	/// </summary>
	public abstract class ShortcutBadger
	{
		/// <summary>
		/// Package names of home launchers, compared against the package that resolves the HOME
		/// intent.
		/// </summary>
		private const string HomePackageSony = "com.sonyericsson.home";
		private const string HomePackageSamsung = "com.sec.android.app.launcher";
		private const string HomePackageLG = "com.lge.launcher2";
		private const string HomePackageBRARIBEX = "com.braribex.launcher";
		private const string HomePackageAndroid = "com.android.launcher";
		private const string HomePackageApex = "com.anddoes.launcher";
		private const string HomePackageADW = "org.adw.launcher";
		private const string HomePackageADWEX = "org.adwfreak.launcher";
		private const string HomePackageNova = "com.teslacoilsw.launcher";
        private const string HomePackageGoogle = "com.google.android.googlequicksearchbox";
		private const string HomePackageBriveria = "com.briveria.launcher";
		public const int MinBadgeCount = 0;
		/// <summary>
		/// Upper bound applied by SetBadge; the lower clamp uses 0, equal to MinBadgeCount.
		/// </summary>
		public const int MaxBadgeCount = 99;
		protected Context Context;

        static Dictionary<string, int> amh;
		protected ShortcutBadger(Context context)
		{
			Context = context;
		}
		/// <summary>
		/// Clamps the count first, so -3 becomes 0 and 150 becomes 99. No subclass sees a value
		/// outside 0 to 99.
		/// </summary>
		public static  void SetBadge(Context context, int badgeCount)
		{
			//Badges numbers MUST be from 0 to 99,
			if (badgeCount < 0) 
			{
				badgeCount = 0;
			}
			if (badgeCount > MaxBadgeCount) 
			{
                badgeCount = MaxBadgeCount;
			}
            // A MAIN action with the HOME category resolves to the launcher the user has set as
            // default. Its package name selects the badger below.
            Intent homeIntent = new Intent("android.intent.action.MAIN");
            homeIntent.AddCategory("android.intent.category.HOME");
			ResolveInfo resolveInfo = context.PackageManager.ResolveActivity(homeIntent, PackageInfoFlags.MatchDefaultOnly);
            string currentHomePackage = resolveInfo.ActivityInfo.PackageName;
			ShortcutBadger shortcutBadger = null;
			switch (currentHomePackage) 
			{
			case HomePackageAndroid:
				{
					shortcutBadger= new AndroidHomeBadger(context);
					break;
				}
			case HomePackageBriveria:
				{
					shortcutBadger = new BriveriaHomeBadger(context);
					break;
				}

			case HomePackageADW:
			// Both ADW package names share one badger.
			case HomePackageADWEX:
				{
					shortcutBadger=new AdwHomeBadger(context);
					break;
				}
			case HomePackageApex:
				{
					shortcutBadger=new ApexHomeBadger(context);
					break;
				}
			case HomePackageLG:
				{
					shortcutBadger=new LGHomeBadger(context);
					break;
				}
            
			case HomePackageNova:
				{
					shortcutBadger= new NovaHomeBadger(context);
					break;
				}
			case HomePackageSamsung:
				{
					shortcutBadger= new SamsungHomeBadger(context);
					break;
				}
			case HomePackageSony:
				{
					shortcutBadger= new SonyHomeBadger(context);
					break;
				}
			default:
				{
					
                    // An unrecognised launcher throws before any broadcast or provider write is
                    // attempted.
                    string unknownLauncherMessage = $"ShortcutBadger is currently not support the home launcher package \"{currentHomePackage}\"";
					throw new ShortcutBadgeException(unknownLauncherMessage);
                }
            }

			try 
			{
				// Every failure inside ExecuteBadge is rewrapped, including a
				// ShortcutBadgeException thrown by a subclass. The outer exception then carries
				// the same message with the original as the inner exception.
				shortcutBadger.ExecuteBadge(badgeCount);
			} 
			catch (Exception ex) 
			{
				throw new ShortcutBadgeException(ex);
			}
		}
		protected abstract void ExecuteBadge(int badgeCount);
		/// <summary>
		/// Class name of the component in this package's launch intent, used by launchers to tell
		/// which icon to badge.
		/// </summary>
		protected string EntryActivityName {
			get
			{
				ComponentName componentName = Context.PackageManager.GetLaunchIntentForPackage(Context.PackageName).Component;
				return componentName.ClassName;
			}
		}

		protected string ContextPackageName
		{ 
			get
			{
				return Context.PackageName; 
			}
		}

        #region Launcher Badge classes
		/// <summary>
		/// Broadcasts the count as a string, along with the package and the launch activity.
		/// </summary>
		class SonyHomeBadger : ShortcutBadger {
			private const string IntentAction= "com.sonyericsson.home.action.UPDATE_BADGE";
			private const string IntentExtraPackageName= "com.sonyericsson.home.intent.extra.badge.PACKAGE_NAME";
			private const string IntentExtraActivityName= "com.sonyericsson.home.intent.extra.badge.ACTIVITY_NAME";
			private const string IntentExtraMessage= "com.sonyericsson.home.intent.extra.badge.MESSAGE";
			private const string IntentExtraShowMessage= "com.sonyericsson.home.intent.extra.badge.SHOW_MESSAGE";
			public SonyHomeBadger (Context context) : base (context) {
			}
			
			protected override void ExecuteBadge (int badgeCount)
			{
                Intent intent = new Intent(IntentAction);
				intent.PutExtra (IntentExtraPackageName, ContextPackageName);
                intent.PutExtra (IntentExtraActivityName, EntryActivityName);
				intent.PutExtra (IntentExtraMessage, badgeCount.ToString ());
				// A count of 0 sends false, which asks the launcher to hide the badge instead of
				// showing "0".
				intent.PutExtra (IntentExtraShowMessage, badgeCount > 0);
				Context.SendBroadcast (intent);
			}
		}

		/// <summary>
		/// Broadcasts only the package name and the count as an integer.
		/// </summary>
		class AdwHomeBadger : ShortcutBadger {
			private const string IntentAction= "org.adw.launcher.counter.SEND";
			private const string IntentExtraPackageName= "PNAME";
			private const string IntentExtraCount= "COUNT";
			public AdwHomeBadger (Context context) : base (context) {}

			protected override void ExecuteBadge (int badgeCount)
			{
                Intent intent = new Intent(IntentAction);
				intent.PutExtra (IntentExtraPackageName, ContextPackageName);
                intent.PutExtra (IntentExtraCount, badgeCount);
				Context.SendBroadcast (intent);
			}
		}

		/// <summary>
		/// Broadcasts the package, the count and the launch activity class under short extra keys.
		/// </summary>
		class ApexHomeBadger : ShortcutBadger {
			private const string IntentAction="com.anddoes.launcher.COUNTER_CHANGED";
			private const string PackageName="package";
			private const string Count="count";
			private const string Class="class";
			public ApexHomeBadger (Context context) : base (context) {}

			protected override void ExecuteBadge (int badgeCount)
			{
                Intent intent = new Intent(IntentAction);
                intent.PutExtra (PackageName, ContextPackageName);
                intent.PutExtra (Count, badgeCount);
                intent.PutExtra (Class, EntryActivityName);
				Context.SendBroadcast (intent);
			}
		}

		/// <summary>
		/// Broadcasts the count with the package and activity class.
		/// </summary>
		class BriveriaHomeBadger : ShortcutBadger {
			private const string IntentAction = "android.intent.action.BADGE_COUNT_UPDATE";
			private const string IntentExtraBadgeCount = "badge_count";
			private const string IntentExtraBadgeVipCount = "badge_vip_count";
			private const string IntentExtraPackageName = "badge_count_package_name";
			private const string IntentExtraActivityName = "badge_count_class_name";

			public BriveriaHomeBadger (Context context) : base (context) {

			}

			protected override void ExecuteBadge (int badgeCount)
			{
                Intent intent = new Intent(IntentAction);
				intent.PutExtra (IntentExtraBadgeCount, badgeCount);
				// The VIP count is always sent as 0, so only the regular count is reported.
				intent.PutExtra (IntentExtraBadgeVipCount, 0);
				intent.PutExtra (IntentExtraPackageName, ContextPackageName);
                intent.PutExtra (IntentExtraActivityName, EntryActivityName);
				Context.SendBroadcast (intent);
			}
		}
		/// <summary>
		/// Same action and extras as the Briveria badger, without the VIP count.
		/// </summary>
		class LGHomeBadger : ShortcutBadger {
			private const string IntentAction = "android.intent.action.BADGE_COUNT_UPDATE";
			private const string IntentExtraBadgeCount = "badge_count";
			private const string IntentExtraPackageName = "badge_count_package_name";
			private const string IntentExtraActivityName = "badge_count_class_name";

			public LGHomeBadger (Context context) : base (context) {

			}

			protected override void ExecuteBadge (int badgeCount)
			{
                Intent intent = new Intent(IntentAction);
				intent.PutExtra (IntentExtraBadgeCount, badgeCount);
				intent.PutExtra (IntentExtraPackageName, ContextPackageName);
                intent.PutExtra (IntentExtraActivityName, EntryActivityName);
				Context.SendBroadcast (intent);
			}
		}

		/// <summary>
		/// Sends two broadcasts for the same count: one keyed by the flattened component, one keyed
		/// by package name.
		/// </summary>
		class NewBraribexHomeBadger : ShortcutBadger {
			private const string IntentUpdateShortcut = "com.braribex.launcher.action.UPDATE_SHORTCUT";
			private const string IntentSetNotification = "com.braribex.launcher.action.SET_NOTIFICATION";
			private const string PackageName = "packagename";
			private const string Count = "count";
			private const string ExtraComponent= "com.braribex.launcher.extra.COMPONENT";
			private const string ExtraCount= "com.braribex.launcher.extra.COUNT";

			public NewBraribexHomeBadger (Context context) : base (context)
			{
			}

			protected override void ExecuteBadge (int badgeCount)
			{
                Intent intentNotification = new Intent(IntentSetNotification);
                // FlattenToShortString writes the component as package, slash, class, shortening
                // the class when it starts with the package name.
                ComponentName cn = new ComponentName(ContextPackageName, EntryActivityName);
				intentNotification.PutExtra (ExtraComponent, cn.FlattenToShortString());
				intentNotification.PutExtra (ExtraCount, badgeCount);
				Context.SendBroadcast (intentNotification);

                Intent intentShortcut = new Intent(IntentUpdateShortcut);
				intentShortcut.PutExtra (PackageName, ContextPackageName);
				intentShortcut.PutExtra (Count, badgeCount);
				Context.SendBroadcast (intentShortcut);
			}
		}

		/// <summary>
		/// Inserts a row into the launcher's unread-count provider instead of broadcasting.
		/// </summary>
		class NovaHomeBadger : ShortcutBadger {
			private const string ContentUri = "content://com.teslacoilsw.notifier/unread_count";
			private const string Count="count";
			private const string Tag="tag";

			public NovaHomeBadger (Context context) : base (context) 
			{
			}

			protected override void ExecuteBadge (int badgeCount)
			{
				try 
				{
					ContentValues contentValues = new ContentValues();
					// The tag joins the package and the launch activity with a slash, identifying
					// which icon the count belongs to.
					contentValues.Put (Tag, string.Format ("{0}/{1}", ContextPackageName, EntryActivityName));
					contentValues.Put (Count, badgeCount);
					Context.ContentResolver
						.Insert(Android.Net.Uri.Parse (ContentUri)
									, contentValues);

				} catch (Java.Lang.IllegalArgumentException) {
				} catch(Exception ex) {
					// An IllegalArgumentException from the insert is ignored by the catch above.
					// Any other exception is wrapped.
					throw new ShortcutBadgeException (ex);
				}
			}
		}


		/// <summary>
		/// Keeps one row per package in the launcher's badge provider, updating it if present and
		/// inserting it otherwise.
		/// </summary>
		class SamsungHomeBadger : ShortcutBadger {
			private const string ContentUri = "content://com.sec.badge/apps?notify=true";

			public SamsungHomeBadger (Context context) : base (context)
			{	
			}

			protected override void ExecuteBadge (int badgeCount)
			{
				var contentUri = Android.Net.Uri.Parse (ContentUri);
				var contentResolver = Context.ContentResolver;
                var cursor = contentResolver.Query(contentUri, new String[] { "_id" }, "package=?",
															new String[] { ContextPackageName }, null);

				// MoveToNext returns true when a row with this package exists, and that branch
				// updates it by its _id.
				var isNotExist = cursor.MoveToNext ();

				if (isNotExist) 
				{
					var id = cursor.GetInt(0);
					ContentValues contentValues = new ContentValues();
					contentValues.Put ("badgecount", badgeCount);
					contentResolver.Update (contentUri, contentValues, "_id=?", new string[]{ id.ToString () });
				}
				else
				{
					// No existing row: the insert supplies the package, the activity class and the
					// count.
					ContentValues contentValues = new ContentValues ();
					contentValues.Put ("package", ContextPackageName);
					contentValues.Put ("class", EntryActivityName);
					contentValues.Put ("badgecount", badgeCount);
					contentResolver.Insert (contentUri, contentValues);
				}
			}
		}

		/// <summary>
		/// Draws the count onto the app icon and writes the resulting PNG into the launcher's
		/// favorites table.
		/// </summary>
		class AndroidHomeBadger : ShortcutBadger {
			private const string ContentUri ="content://com.android.launcher2.settings/favorites?notify=true";

			public AndroidHomeBadger (Context context) : base (context)
			{
			}

			protected override void ExecuteBadge (int badgeCount)
			{
                byte[] appIcon = ImageUtil.DrawBadgeOnAppIcon(Context, badgeCount);
				// The row to update is found by title, so this reads the app_name string resource
				// of this package to match the shortcut's title.
				var title = Context.Resources.GetText(
					Context.Resources.GetIdentifier ("app_name", "string", ContextPackageName));
                Android.Net.Uri contentUri = Android.Net.Uri.Parse(ContentUri);
                ContentResolver contentResolver = Context.ContentResolver;

                ContentValues contentValues = new ContentValues();
				contentValues.Put ("iconType", 1);
				contentValues.Put ("itemType", 1);
				contentValues.Put ("icon", appIcon);
				// Updates only favorites whose title equals the app name; if none match, nothing
				// changes and no error is raised here.
				contentResolver.Update (contentUri, contentValues, "title=?", new string[]{title});
			}

			private static class ImageUtil {
				public static Bitmap DrawableToBitmap(Drawable drawable) {
					// An Opacity of -1 selects Rgb565, with no alpha channel; any other value
					// keeps alpha with Argb8888.
					var config = drawable.Opacity != -1 
						? Bitmap.Config.Argb8888
						: Bitmap.Config.Rgb565;
					var bitmap = Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, config);
					var canvas = new Canvas(bitmap);
					// Bounds must be set to the intrinsic size, or the drawable would not fill the
					// new bitmap when drawn.
					drawable.SetBounds(0, 0, drawable.IntrinsicWidth, drawable.IntrinsicHeight);
					drawable.Draw(canvas);
					return bitmap;
				}
                /// <summary>
                /// Encodes as PNG into memory, and those bytes become the icon column value.
                /// </summary>
                public static byte[] BitmapToByteArray(Bitmap bitmap)
                {
                    var stream = new MemoryStream();
                    bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);

                    return stream.ToArray();
                }

				public static byte[] DrawBadgeOnAppIcon(Android.Content.Context context, int badgeCount) {
					Bitmap originalBitmap = null;
                    var countString = badgeCount.ToString();

					// Load application icon from PackageManager
					var packages = context.PackageManager.GetInstalledPackages(0);
					// Scans every installed package for this app's own entry and keeps its icon;
					// with no match, the method throws below.
					foreach (var packageInfo in packages) {
						if (context.PackageName == packageInfo.PackageName) 
						{
							var original = packageInfo.ApplicationInfo.LoadIcon(context.PackageManager);
							originalBitmap = DrawableToBitmap(original);
						}
					}
					if (originalBitmap == null) {
						throw new ShortcutBadgeException ("count not load the app Icon");
					}
                    // A zero count returns the plain icon, so clearing the badge restores the
                    // original image.
                    if (badgeCount == 0)
					{
                        return BitmapToByteArray(originalBitmap);
					}
					float density = context.Resources.DisplayMetrics.Density;

					// Create a new bitmap and copy original bitmap image to new one.
					var bitmap = originalBitmap.GetConfig() != null
						? originalBitmap.GetConfig ()
						: Bitmap.Config.Argb8888;

					// A mutable copy is needed because a Canvas can only draw into a mutable
					// bitmap.
					originalBitmap = originalBitmap.Copy (bitmap, true);

					// Draw badge

					float bmWidth = originalBitmap.Width;
					float bmHeight = originalBitmap.Height;
					// The badge radius is a quarter of the icon's longer edge, centred one radius
					// in from the top-right corner. A 192 by 144 icon gives radius 48 and centre
					// (144, 48).
					float maxBadgeWidth = (bmWidth > bmHeight ? bmWidth : bmHeight) / 4;
					float badgeOriginX = originalBitmap.Width - maxBadgeWidth ;
					float badgeOriginY = maxBadgeWidth;

					var badgePaint = new Paint();
					badgePaint.Color = Color.Red;
					var backgroundPaint = new Paint();
					backgroundPaint.Color = Color.White;

					var canvas = new Canvas(originalBitmap);
					canvas.DrawCircle (badgeOriginX, badgeOriginY, maxBadgeWidth, backgroundPaint) ;
					// A white disc of the full radius sits under a red disc at 6/7 of it, leaving
					// a white ring. At radius 48 the red disc is about 41.1.
					canvas.DrawCircle (badgeOriginX, badgeOriginY, maxBadgeWidth * (float)6 / 7, badgePaint);

					var textPaint = new Paint(PaintFlags.AntiAlias){
						Color = Color.White
					};
                                        // One digit uses 0.7 of the radius and two digits 0.5,
                                        // in bitmap pixels. Example: radius 48
                                        // gives 33 px for one digit and 24
                                        // px for two.
                                        var countFontSize = (int)(maxBadgeWidth * 0.7);
                                        if (countString.Length > 1)
                                        {
                                            countFontSize = (int) (maxBadgeWidth * 0.5);
                                        }
					textPaint.TextSize =  countFontSize;
					textPaint.FakeBoldText = true;

					Rect r = new Rect();
					textPaint.GetTextBounds(countString, 0, countString.Length, r);
					// Width() is an int, so the halving truncates: 21 px of text gives 10.
					float numberWidth =  r.Width() /2;
					// Text ending in "1" is shifted further left by a quarter, so 10 becomes 12.5.
					if (countString.EndsWith ("1", StringComparison.Ordinal)) {
						numberWidth *= 1.25f;
					}
					float numberHeight = r.Height() / 2;

					// The text starts half its width left of the centre. Its baseline sits half
					// its height below the centre, so the digits appear roughly centred in the
					// circle.
					canvas.DrawText(countString, badgeOriginX - numberWidth, badgeOriginY + numberHeight, textPaint);

					return BitmapToByteArray (originalBitmap);
				}
			}
		}
    }
    #endregion
}
