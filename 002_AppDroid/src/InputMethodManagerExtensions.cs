/*
 * Extension methods that call two InputMethodManager Java methods through raw JNI. Each method ID
 * is looked up on first use and cached in a static field, so later calls skip the lookup.
 */
namespace App.Droid
{
  using System;

  using Android.OS;
  using Android.Runtime;
  using Android.Views;
  using Android.Views.InputMethods;

  /// <summary>C# reimplementations of methods that exist in java
  /// but not in xamarin.</summary>
  public static class InputMethodManagerExtensions
  {
    /// <summary><see cref="Android.Views.InputMethods.InputMethodManager.WindowDismissed(Android.OS.IBinder)"/></summary>
    public static void WindowDismissed(this InputMethodManager imm, IBinder binder)
    {
      // A null manager or binder makes the call do nothing.
      if((imm == null) || (binder == null))
      {
        return;
      }
      if(id_imm_win_dismssed == IntPtr.Zero)
      {
        id_imm_win_dismssed = JNIEnv.GetMethodID(imm.Class.Handle, "windowDismissed", "(Landroid/os/IBinder;)V");
      }
      JNIEnv.CallVoidMethod(imm.Handle, id_imm_win_dismssed, new JValue[] { new JValue(binder) });
    }

    private static IntPtr id_imm_win_dismssed;

    /// <summary><see cref="Android.Views.InputMethods.InputMethodManager.StartGettingWindowFocus"/></summary>
    public static void StartGettingWindowFocus(this InputMethodManager imm, View view)
    {
      if (imm == null)
      {
        return;
      }
      if (id_imm_start_foc == IntPtr.Zero)
      {
        id_imm_start_foc = JNIEnv.GetMethodID(imm.Class.Handle, "startGettingWindowFocus", "(Landroid/view/View;)V");
      }
      // A null view is passed to Java as a null reference through JValue.Zero.
      JNIEnv.CallVoidMethod(imm.Handle, id_imm_start_foc, new JValue[] { view == null ? JValue.Zero : new JValue(view) });
    }
    private static IntPtr id_imm_start_foc;
  }
}
