/*
 * Manual test screens for a bound service, a content provider and chat intents, plus a service
 * that listens to incoming SMS for a verification PIN. Each activity shows one button whose click
 * drives one scenario: binding the service and then opening or requesting blobs, querying a feed
 * URI, launching chat or profile intents, or starting and later delisting a hotspot. The blob
 * tests pick up to ten random MBlob rows from local storage and turn each hash into a local-only
 * content URI. In the SMS flow, OnStartCommand registers SmsVerificationReceiver, which parses
 * each PDU, extracts a four-digit PIN and hands it to OnPinReceived, which waits for a PinReceived
 * subscriber, raises the event and stops the service.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Widget;

using Core;
using Core.App;
using Core.Model;
using Zaldaria.Osm;
using System.Collections.Generic;
using System.IO;
using Uri = Android.Net.Uri;

namespace App.Droid
{
    [Activity(Label = "Omlet Service Tests", MainLauncher = false, Icon = "@drawable/ic_launcher", Enabled = false)]
    [IntentFilter(new string[] { "zaldaria.intent.action.LAUNCH" },Categories=new string[]{"android.intent.category.DEFAULT"})]
    class ServiceTestsActivity : Activity, IServiceConnection
    {

        // Null until OnServiceConnected casts the binder. The click handler uses null to choose
        // between binding and running the test, and OnDestroy uses it to decide whether to unbind.
        private IOsmService _Binding;
        private Button _Button;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _Button = new Button(this);
            _Button.Text = "Click This Guy";
            _Button.Click += (sender, e) =>
            {
                if (_Binding == null)
                {
                    Logger.WriteLine("Binding service...");
                    Intent intent = new Intent("zaldaria.intent.action.BIND_SERVICE");
                    // AutoCreate starts the service if needed. The binder arrives later in
                    // OnServiceConnected, so this click only binds and a later click runs the
                    // test.
                    BindService(intent, this, Bind.AutoCreate);
                }
                else
                {
                    // Runs the test off the UI thread, since it queries the database and opens
                    // content streams.
                    OSMTask.Factory.StartNew(()=> TestServiceBinding());
                }
            };

            SetContentView(_Button);
        }

        private void TestServiceBinding()
        {
            // Returns early when the service reports no signed-in user, so no blobs are opened.
            if (!_Binding.IsLoggedIn)
            {
                Console.WriteLine("Not logged in!");
                return;
            }
            using (Core.AppModel.AppStorageContext database = AppPipelineProvider.Instance.CreateStorageContext(null))
            {
                // Picks a random start point below the largest id and takes up to ten rows from
                // there. For example, with max(id) 50 and a remainder of 37, rows with id 37 to 50
                // qualify, ten at most. On an empty table max(id) is NULL and no rows come back.
                List<MBlob> h = database.DatabaseConnection.Query<MBlob>("SELECT * FROM MBlob WHERE id >= (abs(random()) % (SELECT max(id) FROM MBlob)) LIMIT 10");
                int blobNumber = 0;
                foreach(MBlob blob in h)
                {
                    Android.Net.Uri uri = OSMContentProvider.UriForBlob(blob.BlobHash);
                    // Each blob URI gets localOnly=true as a query parameter for the provider.
                    uri = uri.BuildUpon().AppendQueryParameter("localOnly", "true").Build();
                    Console.WriteLine("Blob attempt...");
                    try
                    {
                        using(Stream stream = ContentResolver.OpenInputStream(uri))
                        {
                            // A null stream is turned into an exception so it is reported through
                            // the same "not available" path as a failed open.
                            if (stream == null) {
                                throw new Java.IO.FileNotFoundException("Yay");
                            }
                            // blobNumber is incremented on both success and failure, so each line
                            // gives the attempt's position, for example "3 of 10".
                            Console.WriteLine("Opened blob {0} of {1}",++blobNumber,h.Count);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Blob not available: {0} of {1}",++blobNumber, h.Count);
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unbinding happens only once OnServiceConnected has delivered a binder.
            if (_Binding != null)
            {
                UnbindService(this);
                _Binding = null;
            }
        }

        class LoggingHandler : global::Android.OS.Handler
        {
            public override void HandleMessage(Message msg)
            {
                // Logs the message code together with the object type string from its data bundle.
                Logger.WriteLine("GOT MESSAGE " + msg.What + " (" + msg.Data.GetString("zaldaria.intent.extra.OBJECT_TYPE") + ")");
            }
        }

        public void OnServiceConnected(global::Android.Content.ComponentName name, global::Android.OS.IBinder service)
        {
            Logger.WriteLine("Service connected!");
            // The as-cast leaves _Binding null when the binder is not an IOsmService. In that case
            // later clicks try to bind again.
            _Binding = service as IOsmService;
            RunOnUiThread(()=>{
                // The new label only signals that the next click will run the test.
                _Button.Text = "Click again!";
            });
        }

        public void OnServiceDisconnected(global::Android.Content.ComponentName name)
        {
            Logger.WriteLine("Service disconnected.");
        }
    }





    [Activity(Label = "Omlet Boot", MainLauncher = false, Icon = "@drawable/ic_launcher", Enabled = false)]
    class BootupTestActivity : Activity
    {
        
        /// <summary>
        /// Static, so the counter survives across instances of this activity in the same process.
        /// Each click queries the next id: 0, then 1, and so on.
        /// </summary>
        static long ContactId = 0;
        
        const int RequestSticker = 1;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


            Button button = new Button(this);
            button.Text = "Click This Guy";
            button.Click += (sender, e) =>
            {
                button.Text = "Loading...";
                // The timing covers the synchronous provider query and cursor loop in
                // TestSomeFeature, all run on the UI thread.
                System.Diagnostics.Stopwatch w = new System.Diagnostics.Stopwatch();
                w.Start();
                TestSomeFeature();
                button.Text = "DONE in " + w.ElapsedMilliseconds;
            };

            SetContentView(button);
        }

        
        void TestSomeFeature()
        {
            // The post-increment puts the current id into the URI before advancing it.
            Uri u = Uri.Parse("content://zaldaria.osm/feeds_having_contact/" + ContactId++);
            string[] projection = new string[]{
                "Name"
            };
            // Only the single projected column is read, hence index 0 below.
            ICursor c = ContentResolver.Query(u,projection,null,null,null);
            while(c.MoveToNext())
            {
                Console.WriteLine("GOT FRIEND FEED " + c.GetString(0));
            }
        }
    }





    [Activity(Label = "Omlet StartChat", MainLauncher = false, Icon = "@drawable/ic_launcher", Enabled = false)]
    class ChatNowActivity : Activity
    {
        private Button _Button;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _Button = new Button(this);
            _Button.Text = "Click This Guy";
            _Button.Click += (sender, e) =>
            {
                Intent startIntent = new Intent("zaldaria.intent.action.CHAT");

                string[] recipients = new string[] { "alice@mail.example", "bob@mail.example", "carol@mail.example", "dave@mail.example" };
                
                // The recipients travel as a string array extra on the chat action. Whatever
                // handles that action resolves them.
                startIntent.PutExtra("zaldaria.intent.extra.RECIPIENTS", recipients);
                StartActivity(startIntent);
            };

            SetContentView(_Button);
        }
    }





    [Activity(Label = "Omlet AppChat", MainLauncher = false, Icon = "@drawable/ic_launcher", Enabled = false)]
    class ChatNowWithAppFeedActivity : Activity
    {
        private Button _Button;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _Button = new Button(this);
            _Button.Text = "Click This Guy";
            _Button.Click += (sender, e) =>
            {
                Intent startIntent = new Intent("zaldaria.intent.action.CHAT");
                
                string[] recipients = new string[] { "alice@mail.example", "bob@mail.example"};
                startIntent.PutExtra("zaldaria.intent.extra.RECIPIENTS", recipients);
                // Same as the plain chat test, plus a feed identifier extra that names the target
                // feed.
                startIntent.PutExtra("zaldaria.intent.extra.FEED_IDENTIFIER", "rockfeedOne");
                StartActivity(startIntent);
            };

            SetContentView(_Button);
        }
    }



    [Activity(Label = "Omlet Blob Tests", MainLauncher = false, Icon = "@drawable/ic_launcher", Enabled = false)]
    [IntentFilter(new string[] { "zaldaria.intent.action.LAUNCH" },Categories=new string[]{"android.intent.category.DEFAULT"})]
    public class BlobFetchActivity : Activity, IServiceConnection
    {

        private IOsmService _Binding;
        private Button _Button;
        // Wraps a BlobHandler so the service can post results back to this activity. It is created
        // in OnCreate, so the handler is bound to the UI thread's looper.
        Messenger _Messenger;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _Messenger = new Messenger(new BlobHandler());
            _Button = new Button(this);
            _Button.Text = "Click This Guy";
            _Button.Click += (sender, e) =>
            {
                if (_Binding == null)
                {
                    Logger.WriteLine("Binding service...");
                    Intent intent = new Intent("zaldaria.intent.action.BIND_SERVICE");
                    BindService(intent, this, Bind.AutoCreate);
                }
                else
                {
                    // Here the request is issued directly on the click thread. Replies come back
                    // asynchronously through _Messenger.
                    TestServiceBinding();
                }
            };

            SetContentView(_Button);
        }

        private void TestServiceBinding()
        {
            using (Core.AppModel.AppStorageContext database = AppPipelineProvider.Instance.CreateStorageContext(null))
            {
                // Same random-window query as above: up to ten rows from a random id onward.
                List<MBlob> h = database.DatabaseConnection.Query<MBlob>("SELECT * FROM MBlob WHERE id >= (abs(random()) % (SELECT max(id) FROM MBlob)) LIMIT 10");
                int i = 0;
                // uris and bundles are parallel arrays indexed by i. Each bundle carries its own
                // index so replies can be matched back to their request position.
                Uri[] uris = new Uri[h.Count];
                Bundle[] bundles = new Bundle[h.Count];
                foreach(MBlob blob in h)
                {
                    Bundle bundle = new Bundle();
                    bundle.PutInt("i",i);
                    bundles[i] = bundle;
                    uris[i] = OSMContentProvider.UriForBlob(blob.BlobHash).BuildUpon().AppendQueryParameter("localOnly", "true").Build();
                    i++;
                }
                Console.WriteLine("Requesting {0} blobs...",i);
                // Hands the service all URIs at once, together with the messenger and the per-URI
                // bundles.
                _Binding.RequestBlobs(uris,_Messenger,bundles);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_Binding != null)
            {
                UnbindService(this);
                _Binding = null;
            }
        }

        class BlobHandler : global::Android.OS.Handler
        {
            public override void HandleMessage(Message msg)
            {
                // Code 2 is logged as a delivered blob and code 3 as unavailable. "i" is the index
                // placed in the request bundle, so each log line names which URI the reply is for.
                if (msg.What == 2)
                {
                    Console.WriteLine("GOT BLOB RESPONSE #" + msg.Data.GetInt("i")+".");
                }
                else if (msg.What == 3)
                {
                    Console.WriteLine("BLOB NOT AVAILABLE #" + msg.Data.GetInt("i")+".");
                }
                else
                {
                    Console.WriteLine("UNKNOWN MESSAGE RECEIVED!!!");
                }
            }
        }

        public void OnServiceConnected(global::Android.Content.ComponentName name, global::Android.OS.IBinder service)
        {
            Logger.WriteLine("Service connected!");
            _Binding = service as IOsmService;
            RunOnUiThread(() =>
            {
                _Button.Text = "Click again!";
            });
        }

        public void OnServiceDisconnected(global::Android.Content.ComponentName name)
        {
            Logger.WriteLine("Service disconnected.");
        }
    }



    [Activity(Label = "Omlet CP", MainLauncher = false, Icon = "@drawable/ic_launcher", Enabled = false)]
    class ContentListenerActivity : Activity
    {
        ContentObserver _Observer;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _Observer = new TestContentObserver(new Handler());

            // Passing true for descendants means changes to any URI below this root also trigger
            // OnChange. The Handler is created on the UI thread, so callbacks run there.
            ContentResolver.RegisterContentObserver(Uri.Parse("content://zaldaria.osm/objects"), true, _Observer);
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            // Pairs with the registration in OnCreate, so the observer does not outlive the
            // activity.
            ContentResolver.UnregisterContentObserver(_Observer);
            _Observer = null;
        }

        class TestContentObserver : ContentObserver {
            public TestContentObserver(Handler handler) : base(handler) {}
            public override void OnChange(bool selfChange, global::Android.Net.Uri uri) {
                Console.WriteLine("GOT NOTIFIED");
            }
        }
    }




    [Activity(Label = "Omlet Profile", MainLauncher = false, Icon = "@drawable/ic_launcher", Enabled = false)]
    class ViewProfileActivity : Activity
    {
        const int RequestPickGroup = 0;
        const int RequestDeleteGroup = 1;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Button button = new Button(this);
            button.Text = "Click This Guy";
            button.Click += (sender, e) =>
            {
                Intent intent = new Intent(Intent.ActionView);
                // Sets the data URI and the MIME type in one call, because separate SetData and
                // SetType calls would each clear the other.
                intent.SetDataAndType(Uri.Parse("content://zaldaria.osm/identity/3"),"vnd.zaldaria/identity");
                // SetClass makes the intent explicit, so ContactProfileActivity receives it
                // regardless of intent filters.
                intent.SetClass(this,typeof(ContactProfileActivity));
                StartActivity(intent);
            };

            SetContentView(button);
        }
    }







    [Activity(Label = "Omlet HotSwap", MainLauncher = false, Icon = "@drawable/ic_launcher", Enabled = false)]
    class HotspotCreateAndRemoveActivity : Activity
    {
        const int RequestPickGroup = 0;
        const int RequestDeleteGroup = 1;
        const int RequestCreateHotspot = 2;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Button button = new Button(this);
            button.Text = "Click This Guy";
            button.Click += (sender, e) =>
            {
                Intent intent = new Intent("zaldaria.intent.action.START_HOTSPOT");
                // The request code comes back to OnActivityResult, which does not check it.
                StartActivityForResult(intent,RequestCreateHotspot);
            };

            SetContentView(button);
        }

        protected async override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Only the result code is checked, so any OK result leads to a delist after a delay.
            if (resultCode == Result.Ok)
            {
                // The await frees the UI thread for 5 seconds. The rest of the method resumes on
                // the UI thread, where the Toast is shown.
                await Task.Delay(5000);
                Toast.MakeText(this,"Delisting...",ToastLength.Short).Show();
                Intent intent = new Intent("zaldaria.intent.action.DELIST_HOTSPOT");
                // SetPackage limits the service intent to this app's own package. The URI returned
                // by the started activity is passed on as the intent's data.
                intent.SetPackage(PackageName);
                intent.SetData(data.Data);
                StartService(intent);
            }
        }
    }



    [Service(Label="@string/app_name",Icon="@drawable/ic_launcher",Enabled=true,Exported=false)]
    [IntentFilter(new string[] { ActionSmsVerification }, Categories = new string[] { "android.intent.category.DEFAULT" })]
    public class SmsVerificationService : Service
    {
        // Also used in the class's IntentFilter, so starts with this action reach OnStartCommand.
        public const string ActionSmsVerification = "zaldaria.intent.action.SMS_VERIFY";
        public const string ExtraPin = "pin";

        // Prevents a second receiver from being registered when the service is started again while
        // it is already listening.
        bool _IsRunning = false;
        SmsVerificationReceiver _SmsVerificationReceiver;

        // Static, so callers can subscribe without a service reference. OnPinReceived clears it,
        // so each subscription fires for at most one PIN.
        public static event PinReceivedHandler PinReceived;
        // Holds the latest parsed PIN. OnPinReceived compares against it to tell whether a newer
        // PIN arrived during its wait.
        public static string PinValue { get; private set; }

        // With the 200 ms delay, 1000 tries bound the wait to about 200 seconds.
        const int MaxTries = 1000;

        // Stores the PIN, clears the event, then polls every 200 ms until this PIN is still the
        // newest and some handler has subscribed to PinReceived, giving up after MaxTries. If a
        // later PIN replaces PinValue during the wait, the loop runs out and this call raises
        // nothing. The service stops itself in every case.
        async public void OnPinReceived(string pin)
        {
            SmsVerificationService.PinValue = pin;
            var handler = PinReceived;
            PinReceived = null;
            int tries = 0;
            // Short-circuit: while a newer PIN is stored, the handler is not read again. Otherwise
            // each pass copies the current subscribers into handler.
            while(pin != SmsVerificationService.PinValue ||
                (handler = PinReceived) == null)
            {
                await Task.Delay(200);
                if (++tries == MaxTries)
                {
                    break;
                }
            }

            if (handler != null && pin == SmsVerificationService.PinValue)
            {
                handler(this, new PinReceivedEventArgs() { Pin = pin });
            }
            // Stopping leads to OnDestroy, which unregisters the SMS receiver.
            StopSelf();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent.Action == ActionSmsVerification)
            {
                if (!_IsRunning)
                {
                    _IsRunning = true;
                    _SmsVerificationReceiver = new SmsVerificationReceiver();
                    IntentFilter filter = new IntentFilter("android.provider.Telephony.SMS_RECEIVED");
                    // The priority orders this receiver among receivers of the ordered SMS
                    // broadcast, and higher values are delivered first.
                    filter.Priority = 2020;
                    RegisterReceiver(_SmsVerificationReceiver, filter);
                }
                // RedeliverIntent asks the system to restart the service with this intent if its
                // process is killed before the service stops itself.
                return StartCommandResult.RedeliverIntent;
            }
            else
            {
                // Any other action is rejected with an exception.
                throw new ArgumentException("Unsupported service action");
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Drops the receiver registered in OnStartCommand and resets the guard, so a later
            // start registers afresh.
            UnregisterReceiver(_SmsVerificationReceiver);
            _SmsVerificationReceiver = null;
            _IsRunning = false;
        }

        public override global::Android.OS.IBinder OnBind(Intent intent)
        {
            // Returning null means the service cannot be bound. It is driven only through start
            // intents.
            return null;
        }

        public class PinReceivedEventArgs : EventArgs
        {
            public string Pin { get; set; }
        }

        public delegate void PinReceivedHandler(object sender, PinReceivedEventArgs args);
    }

    class SmsVerificationReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Bundle extras = intent.Extras;
            if (extras != null)
            {
                // The SMS broadcast carries its PDUs as a Java object array. JNIEnv reads the
                // array's length and reads each element as a byte array.
                var pdus = extras.Get("pdus");
                int arraySize = global::Android.Runtime.JNIEnv.GetArrayLength(pdus.Handle);
                for (int i = 0; i < arraySize; ++i)
                {
                    // Each PDU is handled on its own. A failure on one is logged and the remaining
                    // PDUs are still processed.
                    try {
                    byte[] pdu = global::Android.Runtime.JNIEnv.GetArrayItem<byte[]>(pdus.Handle, i);
                    Android.Telephony.SmsMessage message = Android.Telephony.SmsMessage.CreateFromPdu(pdu);

                    string text = message.MessageBody.ToString();
                    string pin = ParsePin(text);
                    // The cast assumes the receiver was registered by SmsVerificationService, so
                    // the context passed in is that service.
                    if (pin != null)
                    {
                        ((SmsVerificationService)context).OnPinReceived(pin);
                    }
                    } catch (Exception e) {
                        Logger.WriteLine("Bad pdu {0}", e);
                    }
                }
            }
        }

        string ParsePin(string text) {
            // Text that lacks the required marker word, or that contains "http", yields no PIN.
            if (!text.Contains("Omlet") || text.Contains("http")) return null;
            // The pattern is unanchored, so the first four consecutive digits anywhere in the text
            // win: "code 123456" gives "1234", while "12 34" gives nothing.
            var pat = new System.Text.RegularExpressions.Regex("(\\d{4})");
            var match = pat.Match(text);
            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            return null;
        }
    }
}
