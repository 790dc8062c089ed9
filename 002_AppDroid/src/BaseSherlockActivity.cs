namespace App.Droid
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;

  using Android.App;
  using Android.Content;
  using Android.Gms.Analytics;
  using Android.OS;
  using Android.Views;
  using Android.Widget;

  using Core;
  using Core.App;
  using Core.Model;
    
  public abstract class BaseSherlockActivity
    : Android.App.Activity
    , IServiceConnection
    , Core.IManagedLifecycle
    , Core.IKillSwitch
    , Core.Html.IContextProvider
    , Droid.IAndroidBack
  {
    public event Droid.AndroidBackPressedHandler OnAndroidBackPressedListener;

    public bool IsDestroyed { get; private set; }
    public bool IsResumed { get; private set; }

    private SeppukuReceiver _SeppukuReceiver;

    protected System.Threading.CancellationTokenSource ActivityResumedCancellationSource;

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);
      BaseActivityCore.OnCreate(this);
      ActivityResumedCancellationSource = new System.Threading.CancellationTokenSource();
      IsDestroyed = false;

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
      base.OnResume();
      BaseActivityCore.OnResume(this);

      if (ActivityResumedCancellationSource == null || ActivityResumedCancellationSource.IsCancellationRequested)
      {
        ActivityResumedCancellationSource = new System.Threading.CancellationTokenSource();
      }

      Core.App.AppPipelineProvider.Instance.EventCoordinator.ToastRequest += ToastRequestHandler;
      Core.MigrationUtils.BlockForMigration(this, ActivityResumedCancellationSource.Token);
      
      foreach (var vm in _ViewModels)
      {
        vm.Attach();
      }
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
      Core.App.AppPipelineProvider.Instance.EventCoordinator.ToastRequest -= ToastRequestHandler;
      base.OnPause();

      ActivityResumedCancellationSource.Cancel();
      BaseActivityCore.OnPause(this);

      foreach (var vm in _ViewModels)
      {
        vm.Detach();
      }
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
        // to the activity.  We need to dereference the callback to an object when
        // an Activity/Fragment is destroyed, otherwise we'll have a memory leak.
        Core.Logger.WriteLine("[WARNING] BaseSherlockActivity::OnStop: OnAndroidBackPressedListener is not null, meaning that this callback has a reference to some other object.  Make sure to dereference the callback when the object is being destroyed, otherwise you might have a potential memory leak.");
      }
    }

    protected override void OnDestroy()
    {
      BaseActivityCore.NukeInputFocus(this);
      
      _SeppukuReceiver.Disarm(this);
      IsDestroyed = true;
      
      foreach (var vm in _ViewModels)
      {
        vm.Destroy();
      }
      
      base.OnDestroy();
      BaseActivityCore.OnDestroy(this);
      
      Core.KillSwitch.PresentingKillDialog = false;
      Core.KillSwitch.KillListener -= KillApp;
      
      System.GC.Collect();
    }

    public void OnServiceConnected(ComponentName name, IBinder service)
    {
    }

    public void OnServiceDisconnected(ComponentName name)
    {
    }

    public virtual void KillApp(Core.EKillSwitch command)
    {
      BaseActivityCore.KillDialog(this, command);
    }

    public virtual void ToastRequestHandler(object sender, Core.App.EventCoordinator.ToastEventArgs e)
    {
      Core.PlatformTasks.Toast(this, e.ToastMessage, e.LongToast);
    }

    private bool _SignupWasRequired;
    private bool _SignupWasAttempted;

    protected bool CheckUserSignupRequired()
    {
      _SignupWasRequired = BaseActivityCore.UserSignupRequired(this);
      return _SignupWasRequired;
    }
    protected bool CheckUserSignupCancelled()
    {
      if (AppSupport.Shared.HasIdentifiedUser)
      {
        return false;
      }
      if (_SignupWasRequired)
      {
        if (_SignupWasAttempted)
        {
          Finish();
          return true;
        }
        else
        {
          _SignupWasAttempted = true;
          return false;
        }
      }
      Core.Logger.WriteLine("User signup test has bad state");
      return false;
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

    private readonly List<Core.ViewModel> _ViewModels = new List<ViewModel>(); 
    protected void RegisterViewModel(ViewModel vm)
    {
      _ViewModels.Add(vm);
      if (IsResumed)
      {
        vm.Attach();
      }
    }

  }
}
