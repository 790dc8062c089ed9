/*
 * Test screens that each try one way of talking to an external service in the package set by
 * SetPackage. Some start it with DELIVER_CONTENT intents. Some bind to it with a BIND_SERVICE
 * intent and call IOsmService methods. Others launch pick, delete or sticker requests and read the
 * result. The binding screens share one pattern: the first click binds, OnServiceConnected stores
 * the binder, later clicks use it, and OnDestroy unbinds only when a binding was stored. Feeds
 * come from Core.App.Shared.Storage inside Locked, or from content URIs built on fixed ids. Nine
 * of the eleven screens set Enabled = false, so the generated manifest disables them.
 */
using System;
using Android.Net;
using Android.Runtime;
using A=Android;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;
using Zaldaria.Osm;
using Org.Json;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Uri = Android.Net.Uri;

namespace App.Droid
{

	//
	// Hello RDL?
	//
	[Activity (Label = "Omlet RDL", MainLauncher = false, Enabled = false)]
	class RdlTestActivity : Activity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{

			base.OnCreate (savedInstanceState);

			var button = new Button (this);
			button.Text = "Click This Guy";
			button.Click += delegate {
				// Locked runs the lambda against the shared storage and returns its result, so f
				// is the Feed with id 132 as the lambda returns it. It is read on every click, not
				// once at creation.
				var f = Core.App.Shared.Storage.Locked(
					sc => {
						return sc.GetObjectById<Feed>(132);
					});

				var intent = new Intent ("zaldaria.intent.action.DELIVER_CONTENT");

				// create RDL
				var rdl = new Rdl {
					DisplayTitle = "Im a little teapot",
					DisplayCaption = "Short and stout... here is my handle and here is my caption text that is so long it overflows",
					Noun = "buggaboo",
					DisplayThumbnailUri = Uri.Parse("https://images.example/image?id=20130826/origin/19baa1d83cd8b8ec21debf44f57e8d3df0777073a769a4313f11ad88226182cd--.jpeg&dsn=DEVICE000000"),
				};

				// The Rdl object goes into the intent under the RDL extra key. The feed URI comes
				// from OSMContentProvider.UriForFeed, so the service gets both the content and
				// where to post it.
				intent.PutExtra ("zaldaria.intent.extra.RDL", rdl);
				intent.PutExtra ("zaldaria.intent.extra.FEED_URI", OSMContentProvider.UriForFeed(f));

				// Setting the package limits the DELIVER_CONTENT intent to that one package, and
				// StartService then hands it over there.
				intent.SetPackage ("zaldaria.omlet");
				this.StartService (intent);
			};
			SetContentView (button);
		}
	}


	[Activity (Label = "Omlet File", MainLauncher = false, Enabled = false, Icon = "@drawable/ic_launcher")]
	class SendFileTestActivity : Activity
	{
		/// <summary>
		/// The button is kept in a field so that OnDestroy can detach the same handler that
		/// OnCreate attached.
		/// </summary>
		Button _Button;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_Button = new Button (this);
			_Button.Text = "Click This Guy";
			_Button.Click += OnButtonClicked;
			SetContentView (_Button);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			// This removes the OnButtonClicked subscription made in OnCreate, so the button no
			// longer holds a reference back to this activity.
			_Button.Click -= OnButtonClicked;
		}

		void OnButtonClicked (object sender, EventArgs e)
		{
			var jpg = Uri.Parse ("http://cdnimg.visualizeus.com/thumbs/59/ac/animal,cat,adorable,cute,cutie,kitten-59ac9eb86739284abf7014ae6e2b7729_h.jpg?ts=93246");
			// The JSON string is sent as-is in the JSON extra. Its mimeType, noun and displayText
			// fields go with the OBJECT_TYPE value "+custom" set below.
			var json = "{\"field\":\"value\", \"mimeType\":\"image/jpg\",\"noun\":\"bubby\",\"displayText\":\"aaww yiss\"}";
			var f = Core.App.Shared.Storage.Locked(
				sc => {
					return sc.GetObjectById<Feed>(317);
				});
			var intent = new Intent ("zaldaria.intent.action.DELIVER_CONTENT");
			intent.PutExtra ("zaldaria.intent.extra.FEED_URI", OSMContentProvider.UriForFeed (f));
			intent.PutExtra ("zaldaria.intent.extra.OBJECT_TYPE", "+custom");
			intent.PutExtra ("zaldaria.intent.extra.JSON", json);
			// The image URI goes under the standard Intent.ExtraStream key, next to the custom
			// extras, in the same DELIVER_CONTENT request to feed 317.
			intent.PutExtra (Intent.ExtraStream, jpg);
			intent.SetPackage ("zaldaria.omlet");
			this.StartService (intent);
		}
	}


	// Control Feed
	[Activity (Label = "Omlet Control", MainLauncher = false, Enabled = false, Icon = "@drawable/ic_launcher")]
	class ControlFeedTestActivity : Activity, IServiceConnection
	{
		/// <summary>
		/// This stays null until OnServiceConnected stores a binder that casts to IOsmService. The
		/// click handler uses that null check to choose between binding and sending.
		/// </summary>
		IOsmService _Binding;
		Button _Button;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_Button = new Button (this);
			_Button.Text = "Click This Guy";
			_Button.Click += delegate {
				// First click: no binding yet, so the service is bound with AutoCreate and this
				// activity as the connection. If the binder does not cast to IOsmService, _Binding
				// stays null and the next click binds again.
				if (_Binding == null)
				{
					Logger.WriteLine("Binding service...");
					var intent = new Intent("zaldaria.intent.action.BIND_SERVICE");
					intent.SetPackage("zaldaria.omlet");
					BindService(intent, this, Bind.AutoCreate);
				}
				else
				{
					// The service calls run inside a task from OSMTask.Factory. In order: create a
					// control feed with member 633, add a raw identity, post an rdl object, then
					// check the results.
					OSMTask.Factory.StartNew(() =>
					{
						// The returned uri identifies the new feed. Every later call in this
						// block, and CheckForResults, uses it.
						var uri = _Binding.CreateControlFeedWithMembers(new long[] { 633 });
						_Binding.AddRawIdentitiesToFeed(uri, new [] { "tester+1@mail.example" });

						var json = new JSONObject();
						json.Put("noun", "test");
						json.Put("displayTitle", "Test Post");
						json.Put("displayText", "I am a silent message!");

						_Binding.SendObj(uri, "rdl", json.ToString());

						CheckForResults(uri);
					});
				}
			};
			SetContentView (_Button);
		}

		/// <summary>
		/// async void, so the caller does not wait for it. After a 3000 ms pause it queries the
		/// feed's objects and then its members through ContentResolver, and logs the count and
		/// first column of each row.
		/// </summary>
		async void CheckForResults(Uri feedUri)
		{
			System.Console.WriteLine("Letting the dust settle...");
			await Task.Delay(3000);

			// The projection asks only for "type", so GetString(0) below reads that column for
			// each object in the feed.
			var c = ContentResolver.Query(feedUri, new [] { "type" }, null, null, null);
			System.Console.WriteLine("Feed now has " + c.Count + " objects.");
			while (c.MoveToNext())
			{
				System.Console.WriteLine("  object: " + c.GetString(0));
			}
			c.Close();

			// ParseId reads the last path segment of the feed URI as a long. For example, a URI
			// ending in /feeds/317 gives 317, which then selects the FeedMembersForFeed item URI.
			var feedId = ContentUris.ParseId(feedUri);
			var feedMemberUri = OSMContentProvider.UriForItem(OSMContentProvider.Provided.FeedMembersForFeed, feedId);
			c = ContentResolver.Query(feedMemberUri, new [] { "principal" }, null, null, null);
			System.Console.WriteLine("Feed member count is " + c.Count);
			while (c.MoveToNext())
			{
				System.Console.WriteLine("  member: " + c.GetString(0));
			}
			c.Close();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			// Unbinding happens only when a binding was stored. If the service never connected, or
			// its binder did not cast to IOsmService, UnbindService is not called.
			if (_Binding != null)
			{
				UnbindService(this);
				_Binding = null;
			}
		}

		public void OnServiceConnected (ComponentName name, IBinder service)
		{
			Logger.WriteLine("Service connected!");
			// The as cast gives null, not an exception, when the binder is not an IOsmService.
			// _Binding then stays null.
			_Binding = service as IOsmService;
			// The label change goes through RunOnUiThread, which posts it to the UI thread
			// whichever thread this callback arrives on.
			RunOnUiThread(() =>
			{
				_Button.Text = "Click again!";
			});
		}

		public void OnServiceDisconnected (ComponentName name)
		{
			// This only logs. _Binding keeps the old reference, so a later click still takes the
			// send path.
			Logger.WriteLine("Service disconnected.");
		}
	}

	//
	// Hello Omlet?
	//
	[Activity (Label = "Omlet Sender1", MainLauncher = false, Enabled = false, Icon = "@drawable/ic_launcher")]
	[IntentFilter(new string[] { "zaldaria.intent.action.LAUNCH" }, Categories = new[] { "android.intent.category.DEFAULT" })]
	class DrawerAppTestActivity : Activity, IServiceConnection
	{
		IOsmService _Binding;
		Button _Button;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_Button = new Button (this);
			_Button.Text = "Click This Guy";
			_Button.Click += delegate {
				if (_Binding == null)
				{
					Logger.WriteLine("Binding service...");
					var intent = new Intent("zaldaria.intent.action.BIND_SERVICE");
					intent.SetPackage("zaldaria.omlet");
					BindService(intent, this, Bind.AutoCreate);
				}
				else
				{
					Console.WriteLine("Sending data to chat...");
					var groupFeedUri = Uri.Parse("content://zaldaria.osm/feeds/" + 317);

					Console.WriteLine("Sending text...");
					_Binding.SendText(groupFeedUri, "I am some TEXT");

					// This intent is never started. It only carries the type, the stream URI and
					// the HIDDEN flag into SendContentFromIntent, which gets the content from its
					// extras.
					var intent2 = new Intent("zaldaria.intent.action.DELIVER_CONTENT");
					var uri3 = Uri.Parse ("http://dc346.4shared.com/img/ZHBeUXqv/s3/12c1960b120/soccer_ball.png");
					intent2.SetType ("image/png");
					intent2.PutExtra (Intent.ExtraStream, uri3);
					intent2.PutExtra ("zaldaria.intent.extra.HIDDEN", true);
					Console.WriteLine("Sending a picture...");
					_Binding.SendContentFromIntent(groupFeedUri, intent2);

					JSONObject rdl = new JSONObject();
					rdl.Put("noun", "test");
					rdl.Put("displayTitle", "Test Post");
					rdl.Put("displayText", "I am a silent message!");
					// The silent flag is the only field that sets this rdl apart from the one
					// ControlFeedTestActivity sends.
					rdl.Put("silent", true);
					Console.WriteLine("Sending an rdl...");
					_Binding.SendObj(groupFeedUri, "rdl", rdl.ToString());

					JSONObject like = new JSONObject();
					// The like and the comment both point at object id 594 in the same feed.
					like.Put("objectId", 594);
					Console.WriteLine("Sending a like...");
					_Binding.SendObj(groupFeedUri, "like", like.ToString());

					JSONObject comment = new JSONObject();
					comment.Put("text", "This is a comment!");
					comment.Put("objectId", 594);
					Console.WriteLine("Sending a commment...");
                    _Binding.SendObj(groupFeedUri, "comment", comment.ToString());
				}
			};
			SetContentView (_Button);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if (_Binding != null)
			{
				UnbindService(this);
				_Binding = null;
			}
		}

		public void OnServiceConnected (ComponentName name, IBinder service)
		{
			Logger.WriteLine("Service connected!");
			_Binding = service as IOsmService;
			RunOnUiThread(() =>
			{
				_Button.Text = "Click again!";
			});
		}

		public void OnServiceDisconnected (ComponentName name)
		{
			Logger.WriteLine("Service disconnected.");
		}
	}

	//
	// Hello Omlet Game!
	//
	[Activity (Label = "Omlet Game", MainLauncher = false, Enabled = false, Icon = "@drawable/ic_launcher")]
	[IntentFilter (new string[]{ "zaldaria.intent.action.LAUNCH" }, Categories = new[]{ "android.intent.category.DEFAULT" })]
	class GameAppTestActivity : Activity, IServiceConnection
	{
		IOsmService _Binding;

		RelativeLayout _Layout;
		TextView _Text;
		Button _Button;
		Button _SendScoreButton;

		// Click count shown in _Text. It is also sent as the score, cast to long to match the long
		// GAME_ID extra.
		int _Counter;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_Counter = 0;
			_Text = new TextView (this);
			_Text.Text = $"{_Counter}";
			// Fixed view ids let the RelativeLayout rules refer to views: the button sits below id
			// 1, and the score button below id 2.
			_Text.Id = 1;

			_Button = new Button (this);
			_Button.Text = "Click!";
			_Button.Click += delegate {
				if (_Binding == null)
				{
					Logger.WriteLine("Binding service...");
					var intent = new Intent("zaldaria.intent.action.BIND_SERVICE");
					intent.SetPackage("zaldaria.omlet");
					BindService(intent, this, Bind.AutoCreate);
				}
				// The counter goes up on every click, including the click that starts binding.
				_Counter++;
				_Text.Text = $"{_Counter}";
			};
			_Button.Id = 2;
			var buttonLP = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			buttonLP.AddRule(LayoutRules.Below, _Text.Id);
			_Button.LayoutParameters = buttonLP;

			_SendScoreButton = new Button (this);
			_SendScoreButton.Text = "Send Score!";
			_SendScoreButton.Click += delegate
			{
				var intent = new Intent ("zaldaria.intent.action.HIGH_SCORE");
				intent.PutExtra ("zaldaria.intent.extra.GAME_ID", 2L);
				intent.PutExtra ("zaldaria.intent.extra.GAME_SCORE", (long) _Counter);
				// The score request starts with request code 0. This activity then sets Ok and
				// finishes right away.
				StartActivityForResult (intent, 0);

				SetResult(Result.Ok);
				Finish ();
			};
			_SendScoreButton.Id = 3;
			var scoreButtonLP = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			scoreButtonLP.AddRule (LayoutRules.Below, _Button.Id);
			_SendScoreButton.LayoutParameters = scoreButtonLP;

			_Layout = new RelativeLayout (this);
			_Layout.AddView (_Text);
			_Layout.AddView (_Button);
			_Layout.AddView (_SendScoreButton);
			SetContentView (_Layout);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if (_Binding != null)
			{
				UnbindService(this);
				_Binding = null;
			}
		}

		public void OnServiceConnected (ComponentName name, IBinder service)
		{
			Logger.WriteLine("Service connected!");
			_Binding = service as IOsmService;
			RunOnUiThread(() =>
			{
				// Unlike the other screens, the label set here matches the one from OnCreate, so
				// nothing on screen changes when the service connects.
				_Button.Text = "Click!";
			});
		}

		public void OnServiceDisconnected (ComponentName name)
		{
			Logger.WriteLine("Service disconnected.");
		}
	}


	// Hello Omlet Hotspot
	[Activity (Label = "Omlet Hotspot", MainLauncher = false, Icon = "@drawable/ic_launcher")]
	class HotspotPickerTestActivity : Activity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var button = new Button (this);
			button.Text = "Click This Guy";
			button.Click += (sender, e) => {
				var intent = new Intent ("android.intent.action.PICK");
				intent.SetType ("vnd.zaldaria/hotspot");

				StartActivityForResult (intent, 0);
			};
			SetContentView (button);
		}

	}

	// Hello Omlet Fake app
	[Activity (Label = "Omlet Test", Enabled = false, Icon = "@drawable/ic_launcher")]
	[IntentFilter(new string[] { "zaldaria.intent.action.LAUNCH" }, Categories = new[] { "android.intent.category.DEFAULT" })]
	class DrawerAppTestActivity2 : Activity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var button = new Button (this);
			button.Text = "Click This Guy";
			button.Click += delegate {
				var intent = new Intent ("zaldaria.intent.action.DELIVER_CONTENT");
				var rdl = new Rdl { DisplayTitle = "Im a little teapot",
					DisplayCaption = "Short and sweet... here is my handle and here is my caption text that is so long it overflows",
					Noun = "buggabee",
					DisplayThumbnailUri = Uri.Parse("http://www.gullugag.com/wp-content/uploads/2014/06/cute-kitty-cat-pictures-3-300x224.jpg"),
				};
				intent.PutExtra ("zaldaria.intent.extra.RDL", rdl);

				// The Rdl goes back to whichever activity launched this one through the LAUNCH
				// filter, as the result intent, and the screen then closes.
				SetResult(Result.Ok, intent);
				Finish();
			};
			SetContentView (button);
		}

	}

	// Hello Omlet Contacts
	[Activity (Label = "Omlet Delete", MainLauncher = false, Icon = "@drawable/ic_launcher")]
	class PickGroupAndDeleteTestActivity : Activity
	{
		const int RequestPickGroup = 0;
		const int RequestDeleteGroup = 1;
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var button = new Button (this);
			button.Text = "Click This Guy";
			button.Click += (sender, e) => {
				var intent = new Intent ("android.intent.action.PICK");
				intent.SetType ("vnd.zaldaria/group");

				StartActivityForResult (intent, RequestPickGroup);
			};
			SetContentView (button);
		}

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			// Only a successful group pick is handled. The result of the delete request
			// (RequestDeleteGroup) passes through this method and is ignored.
			if (requestCode == RequestPickGroup && resultCode == Result.Ok) {
				var intent = new Intent("zaldaria.intent.action.DELETE_GROUP");
				// The picked group's URI from the result data becomes the data of the DELETE_GROUP
				// request.
				intent.SetData(data.Data);
				StartActivityForResult(intent, RequestDeleteGroup);
			}
		}
	}


	// Messenger Binding 1
	[Activity (Label = "Omlet Handler 1", MainLauncher = false, Enabled = false, Icon = "@drawable/ic_launcher")]
	class MessengerBinding1Activity : Activity, IServiceConnection
	{

		/// <summary>
		/// Kept as a plain IBinder and used only to tell whether a binding exists. Nothing is
		/// called on it.
		/// </summary>
		IBinder _Binding;
		Messenger _Messenger;

		class LoggingHandler : Handler
		{
			public override void HandleMessage (Message msg)
			{
				// Logs the message code and the OBJECT_TYPE string from the message's Data bundle.
				Logger.WriteLine ("GOT MESSAGE " + msg.What + " (" + msg.Data.GetString ("zaldaria.intent.extra.OBJECT_TYPE") + ")");
			}
		}

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			_Messenger = new Messenger (new LoggingHandler());

			var button = new Button (this);
			button.Text = "Click This Guy";
			button.Click += delegate {
				if (_Binding == null)
				{
					Logger.WriteLine("Binding service...");
					var intent = new Intent("zaldaria.intent.action.BIND_SERVICE");
					intent.SetPackage("zaldaria.omlet");
					// The Messenger wraps LoggingHandler and goes as a parcelable extra on the
					// bind intent, so the service can send messages back to this activity's
					// handler.
					intent.PutExtra("zaldaria.intent.extra.OBJECT_RECEIVER", _Messenger);
					BindService(intent, this, Bind.AutoCreate);
				}
			};
			SetContentView (button);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if (_Binding != null)
			{
				UnbindService(this);
				_Binding = null;
				// The Messenger is cleared only together with the binding. If the service never
				// connected, it stays set.
				_Messenger = null;
			}
		}

		public void OnServiceConnected (ComponentName name, IBinder service)
		{
			Logger.WriteLine("Service connected!");
			_Binding = service;

		}

		public void OnServiceDisconnected (ComponentName name)
		{
			Logger.WriteLine("Service disconnected.");
		}
	}

	// Hello Omlet?
	[Activity (Label = "Omlet MakeFeed", MainLauncher = false, Enabled = false, Icon = "@drawable/ic_launcher")]
	[IntentFilter(new string[] { "zaldaria.intent.action.LAUNCH" }, Categories = new[] { "android.intent.category.DEFAULT" })]
	class FeedCreationServiceActivity : Activity, IServiceConnection
	{
		IOsmService _Binding;
		Button _Button;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_Button = new Button (this);
			_Button.Text = "Click This Guy";
			_Button.Click += delegate {
				if (_Binding == null)
				{
					Logger.WriteLine("Binding service...");
					// This bind intent sets the same package as the other screens that bind.
					var intent = new Intent("zaldaria.intent.action.BIND_SERVICE");
					intent.SetPackage("zaldaria.omlet");
					BindService(intent, this, Bind.AutoCreate);
				}
				else
				{
					Console.WriteLine("Creating feed...");
					// CreateFeed is called with a title and two nulls, and the returned URI is
					// logged.
					var uri = _Binding.CreateFeed ("Test Feed!!", null, null);
					Console.WriteLine("Feed created: " + uri);
				}
			};
			SetContentView (_Button);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if (_Binding != null)
			{
				UnbindService(this);
				_Binding = null;
			}
		}

		public void OnServiceConnected (ComponentName name, IBinder service)
		{
			Logger.WriteLine("Service connected!");
			_Binding = service as IOsmService;
			RunOnUiThread(() =>
				{
					_Button.Text = "Click again!";
				});
		}

		public void OnServiceDisconnected (ComponentName name)
		{
			Logger.WriteLine("Service disconnected.");
		}

		class LoggingHandler : Handler
		{
			public override void HandleMessage (Message msg)
			{
				// Same logging as MessengerBinding1Activity.LoggingHandler: message code plus the
				// OBJECT_TYPE string from Data.
				Logger.WriteLine ("GOT MESSAGE " + msg.What + " (" + msg.Data.GetString ("zaldaria.intent.extra.OBJECT_TYPE") + ")");
			}
		}
	}

	[Activity(Label = "Omlet Stickers", MainLauncher = false, Enabled = false, Icon = "@drawable/ic_launcher")]
	class StickerPickerTestActivity : Activity
	{
		const int RequestSticker = 1;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var button = new Button(this);
			button.Text = "Click This Guy";
			button.Click += (sender, e) =>
			{
				// ACTION_GET_CONTENT with the custom sticker MIME type asks any matching activity
				// to return a sticker.
				var intent = new Intent(Intent.ActionGetContent);

				intent.SetType("vnd.zaldaria/sticker");

				StartActivityForResult(intent, RequestSticker);
			};

			SetContentView(button);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			if (requestCode == RequestSticker)
			{
				// This logs for any result code. When data is null, the concatenation prints just
				// "GOT ".
				Console.WriteLine("GOT " + data);
			}
		}
	}
}
