/*
 * Shared static lifecycle logic that the activity base classes call from their own Android
 * callbacks, passing themselves in. Process-wide setup runs once, on the first create: it waits
 * for the database, installs the crash hooks and uploads crash reports. Every create also records
 * an analytics screen view and sets up NFC pushing. The start/stop and resume/pause pairs keep
 * static counters of started and resumed screens, bind and unbind the network service, and add or
 * remove the badge subscription, so each pause or stop must match an earlier resume or start.
 * KillDialog shows or clears the single update-required dialog and tracks it with the shared
 * KillSwitch.PresentingKillDialog flag.
 */
namespace App.Droid
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.Threading.Tasks;

  using Android.App;
  using Android.Content;
  using Android.Content.PM;
  using Android.Gms.Analytics.HitBuilders;
  using Android.Nfc;
  using Android.OS;
  using Android.Runtime;
  using Android.Util;
  using Android.Views;
  using Android.Widget;

  using Core;
  using Core.App;
  using Core.Model;

  using Net.Hockeyapp.Android;

  public static class BaseActivityCore
  {
    /// <summary>
    /// Incremented in OnResume and decremented in OnPause, so it counts the activities currently
    /// resumed across the process.
    /// </summary>
    private static int _ResumedScreens;
    private static bool _CrashHandlerRegistered;

    public static int ResumedScreens
    {
      get { return _ResumedScreens; }
    }

    /// <summary>Nfc callback used to push accounts over nfc.</summary>
    private static OmletAccountNdefPushCallback mNdefCallback =
      new OmletAccountNdefPushCallback();

    /// <summary>Hacky hack to do "once per instance" as Activity.onCreate can get called multiple times.</summary>
    private static bool _InstalledActivityBasics = false;

    private static bool _DidNetworkBringup;

    /// <summary>
    /// Returns false when a user is already identified. Otherwise it launches the signup activity
    /// with the quick-signup and quit-after-first-identity extras and returns true, so the caller
    /// knows signup is underway.
    /// </summary>
    public static bool UserSignupRequired(Activity activity)
    {
      if (AppSupport.Shared.HasIdentifiedUser)
        return false;
      
      Core.Logger.WriteLine("-- No account registered, launching signup flow");
      var i = new Intent(activity, typeof(OmletLaunchActivity));

      i.PutExtra("QuickSignup", true);
      i.PutExtra("QuitAfterFirstIdentity", true);

      activity.StartActivity(i);
      return true;
    }

    public static void OnCreate(Activity activity)
    {
      // Runs on the first create in the process only. The static flag stays set afterwards, so
      // later activities skip this block.
      if (!_InstalledActivityBasics)
      {
        // Do a blocking wait for the database creation task to complete
        // since using it before it's created can cause problems.
        DatabaseHelpers.DatabaseCreationTask.Wait();

        RegisterCrashHandlerIfNecessary(activity);

        // Report submission runs off the UI thread and uses the application context rather than
        // this activity.
        Task.Run(() => SubmitCrashReports(Android.App.Application.Context));
        
        _InstalledActivityBasics = true;
      }

      // Set the screen's name to be the activity class name minus "activity" from the end
      // Have to do this for each Activity b/c multiple can map to the same screen
      string className = GetTrimmedName(activity);
      // Screen name example: MainActivity gives Main. An activity whose trimmed name is WebApp
      // sends no screen view.
      if (className != "WebApp")
      {
        // The tracker is created lazily on the first tracked screen and stored in GA.Tracker, so
        // later screens reuse it.
        var tracker = (Android.Gms.Analytics.Tracker)Core.GA.Tracker;
        // If CTA is complete, turn off dryrun.
        if (CTAUtil.CTAComplete)
        {
          // Dry run is cleared only once CTA is complete. Before that, this code leaves the
          // analytics instance's dry-run setting untouched.
          Android.Gms.Analytics.GoogleAnalytics gai = Android.Gms.Analytics.GoogleAnalytics.GetInstance(activity);
          if (gai.IsDryRunEnabled)
          {
            gai.SetDryRun(false);
          }
        }
      
        if (tracker == null)
        {
          tracker = Android.Gms.Analytics.GoogleAnalytics.GetInstance(activity).NewTracker("UA-XXXXXXXX-X");
          GA.Tracker = tracker;
        }

        tracker.SetScreenName(className);

        var builder = new ScreenViewBuilder();
        tracker.Send(builder.Build() as IDictionary<string, string>);
      }

      // With an identified user, create blocks until the startup task finishes, so whatever the
      // activity does after this call sees a started application.
      if (AppSupport.Shared.HasIdentifiedUser)
      {
        AppSupport.StartupApplicationTask.Wait();
      }
      
      var nfc = (NfcManager)activity.GetSystemService("nfc");
      NfcAdapter adapter = nfc.DefaultAdapter;
      // A device without NFC reports no default adapter, and then no push callback is registered.
      if (adapter != null)
      {
        adapter.SetNdefPushMessageCallback(mNdefCallback, activity);
      }
    }

    /// <summary>
    /// Strips a trailing activity suffix, matched without regard to case, by cutting its 8
    /// characters. ChatACTIVITY becomes Chat, and a class named just Activity becomes an empty
    /// string.
    /// </summary>
    private static string GetTrimmedName(Activity activity)
    {
      string className = activity.GetType().Name;
      if (className.EndsWith("activity", StringComparison.OrdinalIgnoreCase))
      {
        className = className.Substring(0, className.Length - 8);
      }
      return className;
    }
    
    public static void OnStart(Activity activity)
    {
      _StartedScreens++;
      Core.PlatformUtils.InvalidateScreenRect();
    }

    /// <summary>
    /// The activity is its own service connection, which the generic constraint requires. The bind
    /// here and the unbind in OnPause therefore use the same connection object.
    /// </summary>
    public static void OnResume<T>(T activity) where T:Activity, IServiceConnection
    {
      _ResumedScreens++;

      Core.Messaging.Pipeline.ScreenChanged();
      ContactSyncAdapter.ContactContentObserver.Instance.TriggerIfNecessary();

      activity.BindService(new Intent(activity, typeof(NetworkService)), activity, Bind.AutoCreate);
      
      // Subscribed on each resume and removed in OnPause, so only while a screen is resumed are
      // badges marked viewed.
      AppPipelineProvider.Instance.EventCoordinator.BadgeAccomplished += BadgeAccomplished;
      // A badge achieved while no screen was listening is replayed through the same handler, which
      // marks it viewed.
      var pending = BadgeManager.Instance.GetPendingBadgeAchievement();
      if (pending.HasValue)
      {
        var e = new EventCoordinator.BadgeAccomplishedEventArgs();
        e.BadgeType = pending.Value;
        BadgeAccomplished(null, e);
      }
    }
    

    public static async void OnPostResume<T>(T activity) 
      where T:Activity, IServiceConnection
    {
    }

    private static void BadgeAccomplished(object sender, EventCoordinator.BadgeAccomplishedEventArgs e)
    {
      BadgeManager.Instance.MarkBadgeViewed(e.BadgeType);
    }

    /// <summary>
    /// The log lines are wrapped in a try block so that a failing logger cannot stop the exception
    /// from reaching TraceWriter.
    /// </summary>
    public static void WriteTraceInReleaseOnly (object o)
    {
      try {
        Core.Logger.WriteLine("===== TERMINATED DUE TO UNHANDLED EXCEPTION =====");
        Core.Logger.WriteLine("You must add .IgnoreExceptions() to your task if it is error-tolerant.");
        Core.Logger.WriteLine(o);
        Core.Logger.WriteLine("===== BACK TO THE REGULARLY SCHEDULED HOME SCREEN =====");
      } catch(Exception){/*  nevermind */ }
      TraceWriter.WriteTrace(o);
    }

    public static void RegisterCrashHandlerIfNecessary(Android.Content.Context activity)
    {
      if (!_CrashHandlerRegistered)
      {
        // The flag is set before initialising, so the handlers below are added once per process
        // even though every first-time create path may call this.
        _CrashHandlerRegistered = true;
        CrashManager.Initialize(activity, PlatformUtils.HockeyApplicationId, null);
        TraceWriter.Initialize(CrashConfiguration.Instance);

        // Of the three hooks, only this one sets Handled. An Android unhandled exception is
        // logged, traced and then marked handled.
        AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
        {
          Console.WriteLine(args.Exception);
          
          WriteTraceInReleaseOnly(args.Exception);
          
          args.Handled = true;
        };
        AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
        {
          Console.WriteLine(args.ExceptionObject);
          WriteTraceInReleaseOnly(args.ExceptionObject);
        };
        TaskScheduler.UnobservedTaskException += (sender, args) =>
        {
          Console.WriteLine(args.Exception);
          WriteTraceInReleaseOnly(args.Exception);
        };
        Core.ExceptionSupport.UncaughtTaskExceptionHandler = WriteTraceInReleaseOnly;

      }
    }
    
    /// <summary>
    /// Crash listener passed both to TraceWriter and to CrashManager.Execute. Crashes upload
    /// without asking, include device data, and carry the current Logger.LogText as their
    /// description.
    /// </summary>
    public class CrashConfiguration : CrashManagerListener
    {
      private static CrashConfiguration _Instance;

      public override bool ShouldAutoUploadCrashes()
      {
        return true;
      }

      public override bool IncludeDeviceData()
      {
        return true;
      }

      public override string Description
      {
        get
        {
          return Logger.LogText;
        }
      }
      public static CrashConfiguration Instance
      {
        get
        {
          // Lazily created singleton. The lock keeps concurrent first calls from creating two
          // instances.
          lock (typeof(CrashConfiguration))
          {
            if (_Instance == null)
            {
              _Instance = new CrashConfiguration();
            }
          }
          return _Instance;
        }
      }
      public override void OnNewCrashesFound()
      {
        Console.WriteLine("Crashes found, attempting crash recovery...");
        // The application's crash recovery runs before the base handling of newly found crashes.
        AppSupport.Shared.CrashRecovery();
        base.OnNewCrashesFound();
      }
    }

    /// <summary>This count is important because we don't want multiple
    /// activities to execute OnStop() and go off to do things like upload
    /// logs when there is some other visible activity, even if there is
    /// some other invisible activity that is at the top of the stack.</summary>
    private static int _StartedScreens;

    /// <summary>
    /// Worked example: A starts (count 1), B starts (2), A stops (1), B stops (0). Only B's stop
    /// then updates the unread badge.
    /// </summary>
    public static int StartedScreens
    {
      get { return _StartedScreens; }
    }

    private static bool SubmittedReports = false;
    public static void SubmitCrashReports(Android.Content.Context activity)
    {
      // Guarded so that crash reports are submitted at most once per process.
      if (SubmittedReports)
      {
        return;
      }
      SubmittedReports = true;
        
      CrashManager.Execute(activity, CrashConfiguration.Instance);
    }
    
    /// <summary>
    /// Shared across activities: a later non-update KillDialog call cancels the dialog that an
    /// earlier call showed, whichever activity showed it.
    /// </summary>
    private static Android.App.AlertDialog alertDialog;

    public static void OnPause<T>(T activity) where T:Activity, IServiceConnection
    {
      // Mirror of OnResume: each step here undoes one made there.
      _ResumedScreens--;
      activity.UnbindService(activity);

      AppSupport.Shared.ClearRecentlyLoadedBlobs(false);
      
      AppPipelineProvider.Instance.EventCoordinator.BadgeAccomplished -= BadgeAccomplished;
    }

    public static void OnStop(Activity activity)
    {
      _StartedScreens--;
      // Zero means no started activity remains, and only then is the unread badge refreshed.
      if (_StartedScreens == 0)
      {
        OmletApp.UpdateUnreadBadgeCount(activity);
      }
    }
    
    public static void OnDestroy(Activity activity)
    {
    }

    public static void NukeInputFocus(Activity activity)
    {
    }

    /// <summary>
    /// Does its work on the activity's UI thread. OnlyUpdateRequired shows a non-cancelable update
    /// dialog, and any other command cancels the shared dialog.
    /// </summary>
    public static void KillDialog(Activity activity, EKillSwitch command)
    {
      if (command == EKillSwitch.OnlyUpdateRequired)
      {
        activity.RunOnUiThread(() =>
        {
          // Skips a finishing activity, and skips when another activity already shows the dialog.
          if (activity.IsFinishing || Core.KillSwitch.PresentingKillDialog)
          {
            return;
          }

          //** Setup the Alert Builder
          var alertDialogBuilder = new AlertDialog.Builder(activity);

          // The positive button gets no listener here. Its click handler is attached after Show,
          // because GetButton returns the button only once the dialog is shown.
          alertDialogBuilder.SetPositiveButton(Vernacular.Catalog.GetString("Update", "Button to go to the app store to install a required update"), (EventHandler<DialogClickEventArgs>)null);

          //** Show the Dialog on Screen
          alertDialog = alertDialogBuilder.Create ();
            alertDialog.SetTitle(Vernacular.Catalog.GetString("Please Update the App"));
            alertDialog.SetMessage(Vernacular.Catalog.GetString("We upgraded our services, you will need to update Omlet to use them!"));
            alertDialog.SetCancelable(false);
            alertDialog.Show();

          var button = alertDialog.GetButton((int)DialogButtonType.Positive);

          // Each press opens the store listing. Nothing in this handler closes the dialog, and the
          // dialog cannot be cancelled.
          button.Click += delegate
          {
            // Go to the store.
            Intent intent = null;
            intent = new Intent(Intent.ActionView,
                Android.Net.Uri.Parse("market://details?id=zaldaria.omlet"));

            activity.StartActivity(intent);
          };

          // Set the flag so we don't keep showing dialogs every time a new screen starts.
          Core.KillSwitch.PresentingKillDialog = true;
        });
      }
      else
      {
        activity.RunOnUiThread(() =>
        {
          // Whether or not cancelling succeeds, the flag is cleared, so a later update command can
          // show the dialog again.
          try
          {
            // Dismiss the dialog
            alertDialog.Cancel();

            Core.KillSwitch.PresentingKillDialog = false;
          }
          catch (Exception)
          {
            Core.KillSwitch.PresentingKillDialog = false;  
          }

        });

      }
      
    }

    /// <summary>
    /// Builds the NFC push message each time a push starts. The message holds one well-known-type
    /// record with no id, whose payload is a leading zero byte followed by the UTF-8 URI.
    /// </summary>
    private class OmletAccountNdefPushCallback
      : Java.Lang.Object, NfcAdapter.ICreateNdefMessageCallback
    {
      readonly byte[] RtdUri = new byte[] { 85 };
      public NdefMessage CreateNdefMessage(NfcEvent e)
      {
        string uri;
        var accountUri = AppSupport.Shared.MyAccount;
        // Without an account the URI points at this package's store listing. With one, it is an
        // add-account link carrying MyAccount.
        if (accountUri == null)
        {
          uri = string.Format("market://details?id={0}", Android.App.Application.Context.PackageName);
        }
        else
        {
          uri = string.Format("omlet://addAccount/{0}", accountUri);
        }
        byte[] uriField = Encoding.UTF8.GetBytes(uri);
        // Example: a 30-byte URI gives a 31-byte payload, with the URI copied in from offset 1.
        byte[] payload = new byte[uriField.Length + 1];
        payload[0] = 0x00;
        System.Buffer.BlockCopy(uriField, 0, payload, 1, uriField.Length);

        NdefRecord rtdUriRecord = new NdefRecord(NdefRecord.TnfWellKnown, 
                                                 RtdUri,
                                                 null,
                                                 payload);

        return new NdefMessage(new [] {rtdUriRecord});
      }
    }
  }
}
