// Stand-in for Android.App.Dialog: a small window over an activity. Showing and dismissing only
// keep the state and tell the listeners (and a shown dialog is told to the host, which prints it);
// the content view goes into the dialog's Window, which FindViewById searches.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        bool _Created;

        public Dialog(Context context) { Context = context; }

        public Dialog(Context context, int theme) : this(context) { ThemeResId = theme; }

        protected Dialog(Context context, bool cancelable, EventHandler cancelHandler) : this(context)
        {
            Cancelable = cancelable;
            if (cancelHandler != null)
                CancelEvent += cancelHandler;
        }

        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }

        public int ThemeResId { get; }

        public Activity OwnerActivity { get; set; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public bool CanceledOnTouchOutside { get; private set; } = true;

        public Java.Lang.ICharSequence TitleFormatted { get; private set; }

        Window _Window;

        public Window Window => _Window ?? (_Window = new Window(Context));

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public bool RequestWindowFeature(int featureId) => Window.RequestFeature((WindowFeatures)featureId);

        public void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);

        public void SetContentView(View view) => Window.SetContentView(view);

        public void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);

        public virtual View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        // The message a dismissal sends (Message.SendToTarget) to its handler.
        public Message DismissMessage { get; private set; }

        public void SetDismissMessage(Message msg) => DismissMessage = msg;

        public Message CancelMessage { get; private set; }

        public void SetCancelMessage(Message msg) => CancelMessage = msg;

        public event EventHandler ShowEvent;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        IDialogInterfaceOnDismissListener _OnDismiss;
        IDialogInterfaceOnCancelListener _OnCancel;
        IDialogInterfaceOnShowListener _OnShow;

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _OnDismiss = listener;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _OnCancel = listener;
        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => _OnShow = listener;

        public virtual void SetTitle(int titleId) => SetTitle(Context?.GetString(titleId));

        public void SetTitle(string title) => TitleFormatted = title == null ? null : new Java.Lang.String(title);

        public virtual void SetTitle(Java.Lang.ICharSequence title) => TitleFormatted = title;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public virtual void Show()
        {
            if (IsShowing)
                return;
            if (!_Created)
            {
                _Created = true;
                OnCreate(null);
            }
            IsShowing = true;
            OnStart();
            ShowEvent?.Invoke(this, EventArgs.Empty);
            _OnShow?.OnShow(this);
            AndroidHost.Show(this);
        }

        /// <summary>
        /// Only IsShowing is cleared here, so a later Show runs OnStart, the show listeners and the
        /// host again; Android instead hides the window, and a later show just makes it visible
        /// again.
        /// </summary>
        public void Hide() => IsShowing = false;

        public virtual void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            OnStop();
            DismissEvent?.Invoke(this, EventArgs.Empty);
            _OnDismiss?.OnDismiss(this);
            if (DismissMessage != null)
                Message.Obtain(DismissMessage).SendToTarget();
        }

        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            _OnCancel?.OnCancel(this);
            if (CancelMessage != null)
                Message.Obtain(CancelMessage).SendToTarget();
            Dismiss();
        }

        /// <summary>
        /// Back is handled on key down here, and OnKeyUp always gives false; Android only starts
        /// tracking Back on key down and calls OnBackPressed on the matching key up.
        /// </summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back)
                return false;
            OnBackPressed();
            return true;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

        public virtual void OnBackPressed()
        {
            if (Cancelable)
                Cancel();
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnStop() { }
    }
}
