// Stand-in for Android.Text.ClipboardManager: the clipboard's plain text (the older interface, which
// Android.Content.ClipboardManager extends); it keeps the text last put there.
namespace Android.Text
{
    public abstract class ClipboardManager : Java.Lang.Object
    {
        protected ClipboardManager()
        {
        }

        public abstract Java.Lang.ICharSequence TextFormatted { get; set; }

        public string Text
        {
            get { return TextFormatted?.ToString(); }
            set { TextFormatted = value == null ? null : new Java.Lang.String(value); }
        }
    }
}
