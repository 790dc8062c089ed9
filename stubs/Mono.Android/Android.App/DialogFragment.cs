// Stand-in for Android.App.DialogFragment: a fragment shown as a dialog. Its dialog comes from
// OnCreateDialog (holding the fragment's view, if it makes one), shows while the fragment is
// started, and dismissing it removes the fragment.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        bool _Dismissed;

        public DialogFragment() { }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }

        /// <summary>
        /// Setting this after the dialog is made leaves the dialog as it was; Android passes the
        /// new value on to the dialog.
        /// </summary>
        public bool Cancelable { get; set; } = true;

        public bool ShowsDialog { get; set; } = true;

        public int Theme { get; private set; }

        public DialogFragmentStyle Style { get; private set; }

        public void SetStyle(DialogFragmentStyle style, int theme)
        {
            // Style is only kept and MakeDialog never applies it; Android asks the dialog for no
            // title under NoTitle, NoFrame and NoInput.
            Style = style;
            Theme = theme;
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, Theme);

        internal void MakeDialog(View view)
        {
            if (!ShowsDialog)
                return;
            Dialog = OnCreateDialog(null);
            if (Dialog == null)
                return;
            if (view != null)
                Dialog.SetContentView(view);
            Dialog.SetCancelable(Cancelable);
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
            if (view != null)
                OnViewCreated(view, null);
        }

        public virtual void Show(FragmentManager manager, string tag)
        {
            _Dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            _Dismissed = false;
            return transaction.Add(this, tag).Commit();
        }

        public virtual void Dismiss()
        {
            if (_Dismissed)
                return;
            _Dismissed = true;
            Dialog?.Dismiss();
            FragmentManager?.BeginTransaction().Remove(this).Commit();
        }

        public virtual void DismissAllowingStateLoss() => Dismiss();

        public override void OnStart()
        {
            base.OnStart();
            Dialog?.Show();
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }

        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!_Dismissed)
                Dismiss();
        }
    }

    public enum DialogFragmentStyle
    {
        Normal = 0,
        NoTitle = 1,
        NoFrame = 2,
        NoInput = 3,
    }
}
