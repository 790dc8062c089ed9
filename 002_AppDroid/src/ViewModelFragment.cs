/*
 * Fragment base that ties registered view models to its lifecycle: it attaches them on resume,
 * detaches them on pause and destroys them on destroy. While resumed, it also subscribes its
 * overridable OnBackPressed to the host activity's back-press event, and it requires that host to
 * implement IAndroidBack.
 */
namespace App.Droid
{
  using System;
  using System.Collections.Generic;
  using Android.App;
  using Android.OS;
  using Core;

  public abstract class ViewModelFragment : Android.App.Fragment, Core.Html.IContextProvider
  {
    public bool IsDestroyed { get; private set; }

    public override void OnCreate(Android.OS.Bundle bundle)
    {
      base.OnCreate(bundle);
      IsDestroyed = false;
    }

    readonly List<Core.ViewModel> _ViewModels = new List<ViewModel>(); 
    /// <summary>
    /// A view model added after the fragment has resumed is attached at once, because OnResume will
    /// not run again until the next resume.
    /// </summary>
    protected void RegisterViewModel(ViewModel vm)
    {
      _ViewModels.Add(vm);
      if (IsResumed)
      {
        vm.Attach();
      }
    }
    
    public override void OnResume()
    {
      base.OnResume();
      foreach (var vm in _ViewModels)
      {
        vm.Attach();
      }

      // View models are attached even when the fragment has no activity; only the back-button
      // hookup is skipped.
      if (Activity == null)
      {
        return;
      }

      // Catching Android back button press, the backbuttonpressed will be invoked if registered
      if (!(Activity is Droid.IAndroidBack))
      {
        // Throws instead of subscribing, so a fragment hosted by an activity without IAndroidBack
        // fails on resume.
        throw new Exception(string.Format("Current Activity {0} does not implement IAndroidBack", Activity.LocalClassName));
      }
      
      var myActivity = Activity as Droid.IAndroidBack;
      myActivity.OnAndroidBackPressedListener += OnBackPressed;
    }

    public override void OnPause()
    {
      base.OnPause();
      foreach (var vm in _ViewModels)
      {
        vm.Detach();
      }

      if (Activity == null)
      {
        return;
      }

      // Catching Android back button press, the backbuttonpressed will be invoked if registered
      if (!(Activity is Droid.IAndroidBack))
      {
        throw new Exception(string.Format("Current Activity {0} does not implement IAndroidBack", Activity.LocalClassName));
      }

      var myActivity = Activity as Droid.IAndroidBack;
      // Removes the handler added in OnResume, so the activity no longer calls into this fragment
      // while it is paused.
      myActivity.OnAndroidBackPressedListener -= OnBackPressed;
    }
    
    public override void OnDestroy()
    {
      IsDestroyed = true;
      foreach (var vm in _ViewModels)
      {
        vm.Destroy();
      }
      
      base.OnDestroy();
    }

    /// <summary>
    /// Override to react to the host's back press. It is called only between OnResume and OnPause.
    /// </summary>
    public virtual void OnBackPressed()
    {
    }
  }
}
