// Stand-in for Android.App.Activity: one screen of the app. The host (see AndroidHost) attaches
// its base context and intent and drives its lifecycle; starting another activity, setting a
// result and finishing go to the host's queue. RunOnUiThread runs the action at once on the main
// thread, else queues it on the main looper. The content view goes into the activity's Window,
// which FindViewById searches; the options menu is made on first ask (OptionsMenu), with the items
// of the fragments that have one, and a chosen item goes to the activity, then to those fragments.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        FragmentManager _FragmentManager;
        Intent _Intent;
        Window _Window;
        IMenu _OptionsMenu;
        ActionBar _ActionBar;

        public Activity() { }

        protected Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Intent Intent
        {
            get => _Intent;
            set => _Intent = value;
        }

        public Application Application => AndroidHost.Application;

        public int ThemeResId { get; private set; }

        public virtual void SetTheme(int resid) => ThemeResId = resid;

        public Activity Parent { get; internal set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Fixed false here, also while Recreate runs, where Android reports true while the
        /// activity is destroyed for a configuration change.
        /// </summary>
        public bool IsChangingConfigurations => false;

        // Where in its lifecycle the activity is (set by the Perform… steps).
        public ActivityState State { get; private set; }

        public Result ResultCode { get; private set; } = Result.Canceled;

        public Intent ResultData { get; private set; }

        /// <summary>
        /// Always null here, even for an activity started for a result, where Android names the
        /// calling package.
        /// </summary>
        public string CallingPackage => null;

        public ComponentName CallingActivity => null;

        public ComponentName ComponentName => new ComponentName(PackageName, GetType().FullName);

        public Java.Lang.ICharSequence TitleFormatted { get; set; }

        public string Title
        {
            get => TitleFormatted?.ToString();
            set => TitleFormatted = value == null ? null : new Java.Lang.String(value);
        }

        public void SetTitle(int titleId) => Title = GetString(titleId);

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public virtual FragmentManager FragmentManager => _FragmentManager ?? (_FragmentManager = new FragmentManager(this));

        public virtual Window Window => _Window ?? (_Window = new Window(this));

        public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);

        // The window's content frame (android.R.id.content), where the host runner reads the screen.
        public FrameLayout ContentRoot => Window.ContentParent;

        // An activity's inflater is its own (it inflates with the activity as the views' context).
        public override Java.Lang.Object GetSystemService(string name) =>
            name == LayoutInflaterService ? LayoutInflater.From(this) : base.GetSystemService(name);

        public bool RequestWindowFeature(WindowFeatures featureId) => Window.RequestFeature(featureId);

        public virtual void SetContentView(int layoutResID)
        {
            Window.SetContentView(layoutResID);
            OnContentChanged();
        }

        public virtual void SetContentView(View view)
        {
            Window.SetContentView(view);
            OnContentChanged();
        }

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            Window.SetContentView(view, @params);
            OnContentChanged();
        }

        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params)
        {
            Window.AddContentView(view, @params);
            OnContentChanged();
        }

        public virtual void OnContentChanged() { }

        public virtual View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        public View CurrentFocus => FindFocused(Window.DecorView);

        static View FindFocused(View v)
        {
            if (v == null)
                return null;
            if (v.IsFocused)
                return v;
            if (v is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++)
                {
                    var f = FindFocused(g.GetChildAt(i));
                    if (f != null)
                        return f;
                }
            return null;
        }

        // The class name relative to the package ("App.Droid.X" in package "App.Droid" is ".X").
        public string LocalClassName
        {
            get
            {
                var name = GetType().FullName;
                var pkg = PackageName;
                return pkg != null && name.StartsWith(pkg + ".") ? name.Substring(pkg.Length + 1) : name;
            }
        }

        // Made again with the same intent: the host is asked to start it and this one finishes.
        public virtual void Recreate()
        {
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.StartActivity, Intent = new Intent(Intent ?? new Intent(this, GetType())), Sender = this });
            Finish();
        }

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public virtual ActionBar ActionBar => _ActionBar ?? (_ActionBar = new ActionBar(this));

        // The options menu, made and filled (OnCreateOptionsMenu, the fragments' too, OnPrepareOptionsMenu) on first ask.
        public IMenu OptionsMenu
        {
            get
            {
                if (_OptionsMenu == null)
                {
                    _OptionsMenu = new Menu();
                    OnCreateOptionsMenu(_OptionsMenu);
                    _FragmentManager?.DispatchCreateOptionsMenu(_OptionsMenu, MenuInflater);
                    OnPrepareOptionsMenu(_OptionsMenu);
                }
                return _OptionsMenu;
            }
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        // A chosen menu item: the activity's OnOptionsItemSelected first, then its fragments'.
        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) =>
            OnOptionsItemSelected(item) || (_FragmentManager?.DispatchOptionsItemSelected(item) ?? false);

        public virtual void OnOptionsMenuClosed(IMenu menu) { }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Back calls OnBackPressed on key down here; Android only starts tracking the key in
            // OnKeyDown and calls OnBackPressed from OnKeyUp, which here always returns false.
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            OnUserInteraction();
            return Window.DecorView.DispatchTouchEvent(ev) || OnTouchEvent(ev);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        protected virtual Dialog OnCreateDialog(int id) => null;

        public void RunOnUiThread(Action action)
        {
            if (action == null)
                return;
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        public void RunOnUiThread(Java.Lang.IRunnable action)
        {
            if (action != null)
                RunOnUiThread(action.Run);
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => StartActivityForResult(intent, requestCode, null);

        public virtual void StartActivityForResult(Intent intent, int requestCode, Bundle options)
        {
            intent?.MigrateExtraStreamToClipData();
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.StartActivityForResult, Intent = intent, Sender = this, RequestCode = requestCode, Options = options });
        }

        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.SetResult, Sender = this, ResultCode = resultCode, Intent = data });
        }

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.Finish, Sender = this, ResultCode = ResultCode, Intent = ResultData });
        }

        /// <summary>
        /// Only this activity finishes here; Android also finishes the activities below it in the
        /// task that share its affinity.
        /// </summary>
        public void FinishAffinity() => Finish();

        // Goes up to the given activity: this one finishes and the host is asked for the target.
        public virtual bool NavigateUpTo(Intent upIntent)
        {
            if (upIntent != null)
                StartActivity(new Intent(upIntent).AddFlags(ActivityFlags.ClearTop));
            Finish();
            return upIntent != null;
        }

        /// <summary>
        /// Ignored here, where Android plays the given enter and exit animations.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public virtual void InvalidateOptionsMenu()
        {
            if (_OptionsMenu == null)
                return;
            _OptionsMenu = null;
            // The menu is rebuilt at once here, and only if it was made before; Android rebuilds
            // it when the menu is next shown.
            _ = OptionsMenu;
        }

        /// <summary>
        /// Does nothing and always returns true; Android moves the task back and returns false when
        /// this activity is not the task's root and nonRoot is false.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) => true;

        public virtual void OnBackPressed() => Finish();

        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        public virtual void OnLowMemory() { }

        public virtual void OnTrimMemory(TrimMemory level) { }

        public virtual void OnAttachedToWindow() { }

        public virtual void OnDetachedFromWindow() { }

        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        public virtual void OnUserInteraction() { }

        /// <summary>
        /// These bodies are empty and the Perform steps never check that an override calls the base
        /// method, where Android throws SuperNotCalledException.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        /// <summary>
        /// Empty here: unlike Android's, the base method saves no view or fragment state into the
        /// bundle.
        /// </summary>
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnUserLeaveHint() { }

        public virtual void OnAttachFragment(Fragment fragment) { }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            State = ActivityState.Created;
            OnCreate(savedInstanceState);
            // OnRestoreInstanceState and OnPostCreate run here before OnStart, which comes later
            // in PerformStart; on Android both come after OnStart.
            if (savedInstanceState != null)
                OnRestoreInstanceState(savedInstanceState);
            OnPostCreate(savedInstanceState);
        }

        internal void PerformStart()
        {
            _FragmentManager?.ExecutePendingTransactions();
            if (State == ActivityState.Stopped)
                OnRestart();
            State = ActivityState.Started;
            OnStart();
            _FragmentManager?.DispatchStart();
        }

        internal void PerformResume()
        {
            State = ActivityState.Resumed;
            OnResume();
            _FragmentManager?.DispatchResume();
            _FragmentManager?.ExecutePendingTransactions();
            OnPostResume();
        }

        internal void PerformPause()
        {
            State = ActivityState.Paused;
            _FragmentManager?.DispatchPause();
            OnPause();
        }

        internal Bundle PerformSaveInstanceState()
        {
            var b = new Bundle();
            OnSaveInstanceState(b);
            return b;
        }

        internal void PerformStop()
        {
            State = ActivityState.Stopped;
            _FragmentManager?.DispatchStop();
            OnStop();
        }

        internal void PerformDestroy()
        {
            State = ActivityState.Destroyed;
            _FragmentManager?.DispatchDestroy();
            OnDestroy();
            IsDestroyed = true;
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal bool PerformBackPressed()
        {
            if (_FragmentManager != null && _FragmentManager.PopBackStackImmediate())
                return true;
            OnBackPressed();
            return IsFinishing;
        }
    }

    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }
}
