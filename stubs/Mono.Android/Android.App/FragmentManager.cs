// Stand-in for Android.App.FragmentManager and FragmentTransaction: the fragments of an activity
// (or of a parent fragment), with a back stack of committed transactions. A committed transaction
// runs its steps on the main loop after the current step (or at ExecutePendingTransactions, and
// as the activity starts and resumes), bringing each added fragment up to the activity's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class FragmentManager : Java.Lang.Object
    {
        internal readonly List<Fragment> Added = new List<Fragment>();
        readonly Stack<FragmentTransaction> _BackStack = new Stack<FragmentTransaction>();
        readonly Activity _Activity;
        readonly Fragment _Parent;

        internal FragmentManager(Activity activity, Fragment parent = null)
        {
            _Activity = activity;
            _Parent = parent;
        }

        public IList<Fragment> Fragments => Added.ToList();

        public int BackStackEntryCount => _BackStack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => tag == null ? null : Added.LastOrDefault(f => f.Tag == tag);

        public Fragment FindFragmentById(int id) => Added.LastOrDefault(f => f.Id == id);

        // Committed transactions and back stack pops wait for the main loop (after the current
        // step), or for ExecutePendingTransactions, and run in order.
        readonly Queue<Action> _PendingActions = new Queue<Action>();
        bool _Scheduled;

        internal void Enqueue(Action action)
        {
            _PendingActions.Enqueue(action);
            if (_Scheduled)
                return;
            _Scheduled = true;
            new Handler(Looper.MainLooper).Post(() => ExecutePendingTransactions());
        }

        // Once they have run, a change in the fragments that fill the options menu makes it again.
        public bool ExecutePendingTransactions()
        {
            _Scheduled = false;
            var ran = false;
            var menuFragments = MenuFragments;
            while (_PendingActions.Count > 0)
            {
                _PendingActions.Dequeue()();
                ran = true;
            }
            if (ran && !menuFragments.SequenceEqual(MenuFragments))
                _Activity?.InvalidateOptionsMenu();
            return ran;
        }

        public void PopBackStack() => Enqueue(() => Pop(null, PopBackStackFlags.None));

        public void PopBackStack(string name, PopBackStackFlags flags) => Enqueue(() => Pop(name, flags));

        public bool PopBackStackImmediate() => PopBackStackImmediate(null, PopBackStackFlags.None);

        public bool PopBackStackImmediate(string name, PopBackStackFlags flags)
        {
            ExecutePendingTransactions();
            return Pop(name, flags);
        }

        bool Pop(string name, PopBackStackFlags flags)
        {
            if (name == null)
            {
                if (_BackStack.Count == 0)
                    return false;
                _BackStack.Pop().Reverse();
                return true;
            }
            if (!_BackStack.Any(t => t.Name == name))
                return false;
            while (_BackStack.Count > 0)
            {
                var t = _BackStack.Peek();
                if (t.Name == name && (flags & PopBackStackFlags.Inclusive) == 0)
                    break;
                _BackStack.Pop().Reverse();
                if (t.Name == name)
                    break;
            }
            return true;
        }

        /// <summary>
        /// Only the tag goes into the bundle, so GetFragment finds just an added fragment that has
        /// a tag and gives null otherwise; Android stores a reference to the fragment itself.
        /// </summary>
        public void PutFragment(Bundle bundle, string key, Fragment fragment) => bundle?.PutString(key, fragment?.Tag);

        public Fragment GetFragment(Bundle bundle, string key) => FindFragmentByTag(bundle?.GetString(key));

        internal void PushBackStack(FragmentTransaction t) => _BackStack.Push(t);

        ActivityState HostState => _Activity?.State ?? ActivityState.Initialized;

        internal void AddFragment(Fragment f, int containerId, string tag)
        {
            // A fragment that is already added is silently skipped here; Android throws an
            // IllegalStateException.
            if (Added.Contains(f))
                return;
            f.Id = containerId;
            if (tag != null)
                f.Tag = tag;
            f.FragmentManager = this;
            f.ParentFragment = _Parent;
            f.IsRemoving = false;
            f.Activity = _Activity;
            Added.Add(f);
            f.OnAttach((Android.Content.Context)_Activity);
            f.OnAttach(_Activity);
            _Activity?.OnAttachFragment(f);
            f.OnCreate(null);
            // A child added while its parent makes its view (from OnCreateView) is brought up once
            // the parent's view is made (MakeViews).
            if (_Parent != null && _Parent.View == null)
                _Pending.Add(f);
            else
                BringUp(f);
        }

        void BringUp(Fragment f)
        {
            FragmentViews.Create(f, f.Id);
            f.OnActivityCreated(null);
            f.OnViewStateRestored(null);
            var state = HostState;
            if (state >= ActivityState.Started && state <= ActivityState.Paused)
                f.OnStart();
            if (state == ActivityState.Resumed)
            {
                f.IsResumed = true;
                f.OnResume();
            }
        }

        internal void RemoveFragment(Fragment f)
        {
            if (!Added.Remove(f))
                return;
            f.IsRemoving = true;
            if (f.IsResumed)
            {
                f.IsResumed = false;
                f.OnPause();
            }
            var state = HostState;
            if (state >= ActivityState.Started && state <= ActivityState.Paused)
                f.OnStop();
            f.OnDestroyView();
            FragmentViews.Remove(f);
            f.OnDestroy();
            f.OnDetach();
            f.Activity = null;
        }

        readonly List<Fragment> _Pending = new List<Fragment>();

        internal void MakeViews()
        {
            var pending = _Pending.ToList();
            _Pending.Clear();
            foreach (var f in pending)
                BringUp(f);
        }

        // The options menu is offered to the shown fragments that have one, and so is a chosen item
        // until one takes it.
        IEnumerable<Fragment> MenuFragments => Added.Where(f => f.HasOptionsMenu && f.MenuVisibility && !f.IsHidden).ToList();

        internal void DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            foreach (var f in MenuFragments)
                f.OnCreateOptionsMenu(menu, inflater);
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item) => MenuFragments.Any(f => f.OnOptionsItemSelected(item));

        // Each fragment's children follow it through the host's lifecycle.
        internal void DispatchStart() { foreach (var f in Added.ToList()) { f.OnStart(); f.Children?.DispatchStart(); } }

        internal void DispatchResume()
        {
            foreach (var f in Added.ToList())
            {
                f.IsResumed = true;
                f.OnResume();
                f.Children?.DispatchResume();
            }
        }

        internal void DispatchPause()
        {
            foreach (var f in Added.ToList())
            {
                f.Children?.DispatchPause();
                f.IsResumed = false;
                f.OnPause();
            }
        }

        internal void DispatchStop() { foreach (var f in Added.ToList()) { f.Children?.DispatchStop(); f.OnStop(); } }

        internal void DispatchDestroy()
        {
            foreach (var f in Added.ToList())
            {
                f.Children?.DispatchDestroy();
                f.OnDestroyView();
                f.OnDestroy();
                f.OnDetach();
            }
        }
    }

    [Flags]
    public enum PopBackStackFlags
    {
        None = 0,
        Inclusive = 1,
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _Manager;
        readonly List<Action> _Do = new List<Action>();
        readonly List<Action> _Undo = new List<Action>();
        bool _AddToBackStack;

        internal FragmentTransaction(FragmentManager manager) { _Manager = manager; }

        internal string Name { get; private set; }

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        // The fragment knows its manager from here on, as on Android (before the commit runs).
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            if (fragment != null)
                fragment.FragmentManager = _Manager;
            _Do.Add(() => _Manager.AddFragment(fragment, containerViewId, tag));
            _Undo.Add(() => _Manager.RemoveFragment(fragment));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            if (fragment != null)
                fragment.FragmentManager = _Manager;
            var removed = new List<Fragment>();
            _Do.Add(() =>
            {
                removed.Clear();
                removed.AddRange(_Manager.Added.Where(f => f.Id == containerViewId && f != fragment));
                foreach (var f in removed)
                    _Manager.RemoveFragment(f);
                _Manager.AddFragment(fragment, containerViewId, tag);
            });
            _Undo.Add(() =>
            {
                _Manager.RemoveFragment(fragment);
                foreach (var f in removed)
                    _Manager.AddFragment(f, containerViewId, f.Tag);
            });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            var id = fragment?.Id ?? 0;
            _Do.Add(() => _Manager.RemoveFragment(fragment));
            _Undo.Add(() => _Manager.AddFragment(fragment, id, fragment.Tag));
            return this;
        }

        public FragmentTransaction Show(Fragment fragment)
        {
            _Do.Add(() => SetHidden(fragment, false));
            _Undo.Add(() => SetHidden(fragment, true));
            return this;
        }

        public FragmentTransaction Hide(Fragment fragment)
        {
            _Do.Add(() => SetHidden(fragment, true));
            _Undo.Add(() => SetHidden(fragment, false));
            return this;
        }

        /// <summary>
        /// Only the flag and OnHiddenChanged change, and the view stays as it was; Android sets a
        /// hidden fragment's view to gone.
        /// </summary>
        static void SetHidden(Fragment f, bool hidden)
        {
            if (f == null || f.IsHidden == hidden)
                return;
            f.IsHidden = hidden;
            f.OnHiddenChanged(hidden);
        }

        /// <summary>
        /// Detach removes the fragment fully here (OnDestroy, OnDetach, Activity cleared) and never
        /// sets IsDetached; Android only destroys the view and keeps the fragment in the manager,
        /// so its Attach remakes the view rather than adding the fragment anew.
        /// </summary>
        public FragmentTransaction Detach(Fragment fragment) => Remove(fragment);

        public FragmentTransaction Attach(Fragment fragment) => Add(fragment?.Id ?? 0, fragment, fragment?.Tag);

        public FragmentTransaction AddToBackStack(string name)
        {
            _AddToBackStack = true;
            Name = name;
            return this;
        }

        public FragmentTransaction DisallowAddToBackStack() { _AddToBackStack = false; return this; }

        /// <summary>
        /// These four only return the transaction: nothing is animated and no bread crumb title is
        /// kept, unlike Android, which keeps the title.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public FragmentTransaction SetTransition(FragmentTransit transit) => this;

        public FragmentTransaction SetBreadCrumbTitle(string text) => this;

        public bool IsEmpty => _Do.Count == 0;

        public int Commit()
        {
            // Committing the same transaction again queues its steps again; Android throws an
            // IllegalStateException on a second commit.
            _Manager.Enqueue(() =>
            {
                foreach (var a in _Do)
                    a();
                if (_AddToBackStack)
                    _Manager.PushBackStack(this);
            });
            return _AddToBackStack ? _Manager.BackStackEntryCount : -1;
        }

        public int CommitAllowingStateLoss() => Commit();

        internal void Reverse()
        {
            for (var i = _Undo.Count - 1; i >= 0; i--)
                _Undo[i]();
        }
    }

    public enum FragmentTransit
    {
        None = 0,
        Unset = -1,
        FragmentOpen = 4097,
        FragmentClose = 8194,
        FragmentFade = 4099,
    }

    // A fragment's view: made by OnCreateView (a dialog fragment makes its dialog) and put in the
    // activity's view of the container id; taken out again when the fragment goes.
    static class FragmentViews
    {
        public static void Create(Fragment f, int containerId)
        {
            var activity = f.Activity;
            if (activity == null)
                return;
            var parent = f.ParentFragment?.View;
            var container = containerId == 0 ? null : (parent?.FindViewById(containerId) ?? activity.FindViewById(containerId)) as ViewGroup;
            var view = f.OnCreateView(LayoutInflater.From(activity), container, null);
            f.View = view;
            if (f is DialogFragment df)
            {
                df.MakeDialog(view);
                return;
            }
            if (view == null)
                return;
            if (container != null && view.Parent == null)
                container.AddView(view);
            f.OnViewCreated(view, null);
            f.Children?.MakeViews();
        }

        public static void Remove(Fragment f)
        {
            var view = f.View;
            f.View = null;
            if (view?.Parent is ViewGroup g)
                g.RemoveView(view);
        }
    }
}
