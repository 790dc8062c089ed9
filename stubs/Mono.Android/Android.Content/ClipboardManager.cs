// Stand-in for Android.Content.ClipboardManager and ClipData: the device's clipboard, holding one
// clip (plain text or a URI) for this process; its text is the first item's (the older
// Android.Text.ClipboardManager view of it).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    public class ClipboardManager : Android.Text.ClipboardManager
    {
        internal ClipboardManager() { }

        public ClipData PrimaryClip { get; set; }

        public bool HasPrimaryClip => PrimaryClip != null;

        public override Java.Lang.ICharSequence TextFormatted
        {
            // Gives the first item's own text, so a URI or intent item gives null here; Android
            // coerces that item to text.
            get => PrimaryClip?.ItemCount > 0 ? PrimaryClip.GetItemAt(0).TextFormatted : null;
            // The new clip gets an empty label here; Android gives it a null one.
            set => PrimaryClip = ClipData.NewPlainText(new Java.Lang.String(""), value);
        }
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> _Items = new List<Item>();

        public ClipData(Java.Lang.ICharSequence label, string[] mimeTypes, Item item)
        {
            Label = label;
            MimeTypes = mimeTypes ?? new string[0];
            if (item != null)
                _Items.Add(item);
        }

        protected ClipData(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Java.Lang.ICharSequence Label { get; }

        public string[] MimeTypes { get; }

        public ClipDescription Description => new ClipDescription(Label, MimeTypes);

        public int ItemCount => _Items.Count;

        public Item GetItemAt(int index) => _Items[index];

        public void AddItem(Item item) => _Items.Add(item);

        public static ClipData NewPlainText(string label, string text) =>
            NewPlainText(label == null ? null : (Java.Lang.ICharSequence)new Java.Lang.String(label), text == null ? null : (Java.Lang.ICharSequence)new Java.Lang.String(text));

        public static ClipData NewPlainText(Java.Lang.ICharSequence label, Java.Lang.ICharSequence text) =>
            new ClipData(label, new[] { "text/plain" }, new Item(text));

        public static ClipData NewUri(ContentResolver resolver, string label, Android.Net.Uri uri) =>
            new ClipData(label == null ? null : new Java.Lang.String(label), new[] { resolver?.GetType(uri) ?? "text/uri-list" }, new Item(uri));

        public class Item : Java.Lang.Object
        {
            public Item(Java.Lang.ICharSequence text) { TextFormatted = text; }

            public Item(string text) : this(text == null ? null : (Java.Lang.ICharSequence)new Java.Lang.String(text)) { }

            public Item(Android.Net.Uri uri) { Uri = uri; }

            public Item(Intent intent) { Intent = intent; }

            internal Item(string text, Android.Net.Uri uri) : this(text) { Uri = uri; }

            public Java.Lang.ICharSequence TextFormatted { get; }

            public string Text => TextFormatted?.ToString();

            public Android.Net.Uri Uri { get; }

            public Intent Intent { get; }

            // The item as text: its text, else its Uri's.
            public string CoerceToText(Context context) => Text ?? Uri?.ToString();
        }
    }

    public class ClipDescription : Java.Lang.Object
    {
        readonly string[] _MimeTypes;

        public ClipDescription(Java.Lang.ICharSequence label, string[] mimeTypes)
        {
            Label = label;
            _MimeTypes = mimeTypes ?? new string[0];
        }

        public Java.Lang.ICharSequence Label { get; }

        public int MimeTypeCount => _MimeTypes.Length;

        public string GetMimeType(int index) => _MimeTypes[index];
    }
}
