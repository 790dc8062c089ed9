namespace App.Droid
{
  using System;
  using System.Diagnostics;
  using Android.App;
  using Android.Content;
  using Android.Gms.Analytics;
  using Android.OS;
  using Android.Views;
  using Core;

  public abstract class BaseActivity
    : Android.App.Activity
    , IServiceConnection
    , Core.IManagedLifecycle
    , Core.Html.IContextProvider
    , Droid.IAndroidBack
  {
    public event Droid.AndroidBackPressedHandler OnAndroidBackPressedListener;

    public bool IsResumed { get; private set; }
    public bool IsDestroyed { get; private set; }

    bool _JustCreated;

    SeppukuReceiver _SeppukuReceiver;

    protected System.Threading.CancellationTokenSource ActivityResumedCancellationSource;
    
    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);
      BaseActivityCore.OnCreate(this);

      IsDestroyed = false;
      _JustCreated = true;

      _SeppukuReceiver = new SeppukuReceiver();
      _SeppukuReceiver.Arm(this);
      
      if (KillSwitch.KillFlag && ! this.IsFinishing)
      {
        this.KillApp(EKillSwitch.OnlyUpdateRequired);
      }

      Core.KillSwitch.KillListener += KillApp;
    }

    protected override void OnStart()
    {
      base.OnStart();
      BaseActivityCore.OnStart(this);
    }

    protected override void OnResume()
    {
      _JustCreated = false;

      base.OnResume();
      BaseActivityCore.OnResume(this);
      if (ActivityResumedCancellationSource == null || ActivityResumedCancellationSource.IsCancellationRequested)
      {
        ActivityResumedCancellationSource = new System.Threading.CancellationTokenSource();
      }

      Core.App.AppPipelineProvider.Instance.EventCoordinator.ToastRequest += ToastRequestHandler;
      Core.MigrationUtils.BlockForMigration(this, ActivityResumedCancellationSource.Token);
      IsResumed = true;
    }

#if !ANDROID_1_5
    
    protected override void OnPostResume()
    {
      base.OnPostResume();
      BaseActivityCore.OnPostResume(this);
    }
#endif

    protected override void OnPause()
    {
      // The only visible manifestation of this is the notification badge in the action bar.
      // Ideally wouldn't even do that, but that would require making the view invalidate itself
      // based on a meme in the state object, or at least ensuring properly that it checks the
      // status in more than one place.
      NotificationState.InstanceTask.ContinueWith(t => 
      {
        var nstate = t.Result;
        nstate.LastBuzz=new DateTime(1989, 11, 2);
      });
      
      ActivityResumedCancellationSource.Cancel();
      Core.App.AppPipelineProvider.Instance.EventCoordinator.ToastRequest -= ToastRequestHandler;
      
      BaseActivityCore.OnPause(this);
      base.OnPause();
      IsResumed = false;
    }

    protected override void OnStop()
    {
      base.OnStop();
      BaseActivityCore.OnStop(this);

      if (OnAndroidBackPressedListener != null) 
      {
        // Warning: if is not null, we might have a memory leak.  In Android the
        // Activities will stay in the stack and this callback will have a reference
        // to the activity.  We need to dereference the callback when an Activity/Fragment
        // is destroyed, otherwise we'll have a memory leak.
        Core.Logger.WriteLine("[WARNING] BaseActivity::OnStop: OnAndroidBackPressedListener is not null, meaning that this callback has a reference to some other object.  Make sure to dereference the callback when the object is being destroyed, otherwise you might have a potential memory leak.");
      }
    }

    protected override void OnDestroy()
    {
      _SeppukuReceiver.Disarm(this);
      IsDestroyed = true;

      base.OnDestroy();

      BaseActivityCore.OnDestroy(this);

      Core.KillSwitch.PresentingKillDialog = false;
      Core.KillSwitch.KillListener -= KillApp;
    }

    public void OnServiceConnected(ComponentName name, IBinder service)
    {
    }

    public void OnServiceDisconnected(ComponentName name)
    {
    }

    public bool UserSignupRequired()
    {
      return BaseActivityCore.UserSignupRequired(this);
    }

    public virtual void KillApp(Core.EKillSwitch command)
    {
      BaseActivityCore.KillDialog(this, command);
    }

    public virtual void ToastRequestHandler(object sender, Core.App.EventCoordinator.ToastEventArgs e)
    {
      Core.PlatformTasks.Toast(this, e.ToastMessage, e.LongToast);
    }

    public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
    {
      if (keyCode == Keycode.Menu)
      {
        try
        {
          if (ActionBar == null || ! ActionBar.IsShowing) {
            return true;
          }
        }
        catch (Exception)
        {
          return true;
        }
      }
      return base.OnKeyDown(keyCode, e);
    }

    public void InvokeOnBackPressedListeners()
    {
      if (OnAndroidBackPressedListener != null) 
      {
        OnAndroidBackPressedListener();
      }
    }

    public override void OnBackPressed()
    {
      base.OnBackPressed();

      if (OnAndroidBackPressedListener != null) 
      {
        OnAndroidBackPressedListener();
      }
    }
  }
}
