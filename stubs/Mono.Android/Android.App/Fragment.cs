// Stand-in for Android.App.Fragment: a part of an activity's screen with its own lifecycle, driven
// by the activity's FragmentManager.
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        FragmentManager _ChildFragmentManager;

        public Fragment() { }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Activity Activity { get; internal set; }

        public Context Context => Activity;

        public Bundle Arguments { get; set; }

        public FragmentManager FragmentManager { get; internal set; }

        public FragmentManager ChildFragmentManager => _ChildFragmentManager ?? (_ChildFragmentManager = new FragmentManager(Activity, this));

        internal FragmentManager Children => _ChildFragmentManager;

        public Fragment ParentFragment { get; internal set; }

        public Fragment TargetFragment { get; private set; }

        public int TargetRequestCode { get; private set; }

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        public int Id { get; internal set; }

        public string Tag { get; internal set; }

        public bool IsAdded => Activity != null && !IsRemoving;

        public bool IsDetached { get; internal set; }

        public bool IsRemoving { get; internal set; }

        public bool IsResumed { get; internal set; }

        /// <summary>
        /// An added fragment that is not hidden counts as visible here even with no view; Android
        /// also needs the view attached to a window and visible.
        /// </summary>
        public bool IsVisible => IsAdded && !IsHidden;

        public bool IsHidden { get; internal set; }

        public bool IsInLayout => false;

        public bool RetainInstance { get; set; }

        public bool HasOptionsMenu { get; private set; }

        public bool UserVisibleHint { get; set; } = true;

        public bool MenuVisibility { get; private set; } = true;

        /// <summary>
        /// With no activity this falls back to Resources.App; Android throws because the fragment
        /// is not attached.
        /// </summary>
        public Resources Resources => Activity?.Resources ?? Resources.App;

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public string GetText(int resId) => Resources.GetText(resId);

        /// <summary>
        /// This and SetMenuVisibility only keep the flag; Android also has the activity remake its
        /// options menu when an added, shown fragment changes it.
        /// </summary>
        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        public virtual void SetMenuVisibility(bool menuVisible) => MenuVisibility = menuVisible;

        public void StartActivity(Intent intent) => Activity?.StartActivity(intent);

        public void StartActivity(Intent intent, Bundle options) => Activity?.StartActivity(intent, options);

        // A result comes back to this fragment's OnActivityResult (through the host, as for activities).
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            intent?.MigrateExtraStreamToClipData();
            AndroidHost.Send(new HostRequest { Kind = HostRequestKind.StartActivityForResult, Intent = intent, Sender = Activity, RequestCode = requestCode, Fragment = this });
        }

        // The fragment's view, made by OnCreateView when the fragment is added.
        public View View { get; internal set; }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }

        public virtual void OnPrepareOptionsMenu(IMenu menu) { }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnDestroyOptionsMenu() { }

        public virtual void OnAttach(Activity activity) { }

        public virtual void OnAttach(Context context) { }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual void OnActivityCreated(Bundle savedInstanceState) { }

        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }

        public virtual void OnStart() { }

        public virtual void OnResume() { }

        public virtual void OnPause() { }

        public virtual void OnStop() { }

        public virtual void OnDestroyView() { }

        public virtual void OnDestroy() { }

        public virtual void OnDetach() { }

        public virtual void OnSaveInstanceState(Bundle outState) { }

        public virtual void OnHiddenChanged(bool hidden) { }

        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        public virtual void OnLowMemory() { }

        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }
}
