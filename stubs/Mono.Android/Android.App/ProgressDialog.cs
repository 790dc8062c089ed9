// Stand-in for Android.App.ProgressDialog: an alert dialog showing progress (a spinner or a bar).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public ProgressDialog(Context context, int theme) : base(context, theme) { }

        protected ProgressDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool Indeterminate { get; set; }

        /// <summary>
        /// A plain property in this stub: nothing keeps it within 0 and Max, as Android's progress
        /// bar does once the dialog is shown.
        /// </summary>
        public int Progress { get; set; }

        public int Max { get; set; } = 100;

        public ProgressDialogStyle ProgressStyle { get; private set; }

        public void SetProgressStyle(ProgressDialogStyle style) => ProgressStyle = style;

        public static ProgressDialog Show(Context context, string title, string message) => Show(context, title, message, false);

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) =>
            Show(context, title, message, indeterminate, false);

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var d = new ProgressDialog(context) { Indeterminate = indeterminate };
            d.SetTitle(title);
            d.SetMessage(message);
            d.SetCancelable(cancelable);
            d.Show();
            return d;
        }
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1,
    }
}
