/*
 * Broadcast receiver tied to one activity. Arm stores the activity and registers for two actions,
 * and Disarm undoes both. A seppuku broadcast finishes the activity, and a concuss broadcast
 * recreates it.
 */
using Android.App;
using Android.Content;
using Core;

namespace App.Droid
{
  public class SeppukuReceiver : BroadcastReceiver
  {
    public const string ActionSeppuku = "zaldaria.intent.action.seppuku";
    
    public const string ActionConcuss = "zaldaria.intent.action.concuss";

    Activity Parent;
    
    Android.Content.IntentFilter _SeppukuFilter;

    public override void OnReceive(Context context, Intent intent)
    {
      if (intent.Action == ActionSeppuku)
      {
        // Finishing happens only when PlatformUtils.NukeAccount is set. Otherwise the request is
        // just logged.
        if (PlatformUtils.NukeAccount)
        {
          var p = Parent;
          if (p != null)
          {
            p.Finish();
          }
        }
        else
        {
          Core.Logger.WriteLine("Refusing to commit seppuku.");
        }
      } 
      else if (intent.Action == ActionConcuss)
      {
        var p = Parent;
        if (p != null)
        {
          p.Recreate();
        }
      }
    }

    public void Arm(Activity activity)
    {
      Parent = activity;
      activity.RegisterReceiver(this, SeppukuFilter);
    }
    /// <summary>
    /// Parent is cleared after unregistering, so any later OnReceive finds no activity and does
    /// nothing.
    /// </summary>
    public void Disarm(Activity activity)
    {
      activity.UnregisterReceiver(this);
      Parent = null;
    }

    /// <summary>
    /// Built once per receiver and reused by every Arm.
    /// </summary>
    IntentFilter SeppukuFilter
    {
      get
      {
        if (_SeppukuFilter == null)
        {
          _SeppukuFilter = new IntentFilter(ActionSeppuku);
          _SeppukuFilter.AddAction(ActionConcuss);
        }
        return _SeppukuFilter;
      }
    }
  }
}
