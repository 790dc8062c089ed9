// Stand-in for Android.Widget.TextView: a view that shows a text. It keeps the text and its
// settings, and tells its TextChanged handlers when the text changes; an editor action is
// told to the listener and the EditorAction handlers, else it is an Enter key. Its size is the
// text's, measured plainly.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
    public class TextView : View
    {
        ICharSequence _Text = new Java.Lang.String("");
        IOnEditorActionListener _OnEditorActionListener;
        readonly Drawable[] _CompoundDrawables = new Drawable[4];

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Text
        {
            get { return _Text.ToString(); }
            set { TextFormatted = new Java.Lang.String(value ?? ""); }
        }

        public ICharSequence TextFormatted
        {
            get { return _Text; }
            set
            {
                var before = _Text.Length();
                _Text = value ?? new Java.Lang.String("");
                OnTextSet(before);
                RequestLayout();
            }
        }

        // Text measured plainly: a glyph half as wide as the text size, a line 1.2 times as high;
        // the lines wrap at the width the parent offers (the hint stands in for no text).
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var paragraphs = (_Text.Length() > 0 ? _Text.ToString() : Hint ?? "").Split('\n');
            var glyph = TextSize / 2;
            // MaxWidth is never applied in this measure, while Android's TextView caps the width
            // by it.
            var width = ResolveSize(System.Math.Max((int)System.Math.Ceiling(paragraphs.Max(p => p.Length) * glyph) + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec);
            var room = System.Math.Max(1, width - PaddingLeft - PaddingRight);
            var lines = System.Math.Min(MaxLines, paragraphs.Sum(p => System.Math.Max(1, (int)System.Math.Ceiling(p.Length * glyph / room))));
            var height = lines * (int)System.Math.Ceiling(TextSize * 1.2f) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(width, ResolveSize(System.Math.Max(height, System.Math.Max(MinHeight, SuggestedMinimumHeight)), heightMeasureSpec));
        }

        /// <summary>
        /// The buffer type is ignored in this stub, while Android makes a spannable or editable
        /// copy of the text for it.
        /// </summary>
        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetText(ICharSequence text, BufferType type)
        {
            TextFormatted = text;
        }

        // What setting the text does: the TextChanged handlers hear of it.
        internal virtual void OnTextSet(int before)
        {
            TextChanged?.Invoke(this, new TextChangedEventArgs(_Text.ToString(), 0, before, _Text.Length()));
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Hint
        {
            get { return HintFormatted?.ToString(); }
            set { HintFormatted = value == null ? null : new Java.Lang.String(value); }
        }

        public ICharSequence HintFormatted { get; set; }

        // In pixels, as Android answers it.
        public float TextSize { get; set; } = 14f;

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = TypedValue.ApplyDimension(unit, size, (Context?.Resources ?? Android.Content.Res.Resources.System).DisplayMetrics);
        }

        public Typeface Typeface { get; set; }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = Typeface.Create(tf, style);
        }

        public int CurrentTextColor { get; private set; } = Color.Black;

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color;
        }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public TextUtils.TruncateAt Ellipsize { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public MatchOptions AutoLinkMask { get; set; }

        public TextPaint Paint { get; } = new TextPaint();

        public int MaxLines { get; private set; } = int.MaxValue;

        public void SetMaxLines(int maxlines)
        {
            MaxLines = maxlines;
        }

        public void SetSingleLine(bool singleLine)
        {
            MaxLines = singleLine ? 1 : int.MaxValue;
        }

        public int MaxWidth { get; private set; } = int.MaxValue;

        public void SetMaxWidth(int maxpixels)
        {
            MaxWidth = maxpixels;
        }

        public int MinHeight { get; private set; }

        public void SetMinHeight(int minHeight)
        {
            MinHeight = minHeight;
        }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        public void SetRawInputType(InputTypes type)
        {
            InputType = type;
        }

        public bool FreezesText { get; set; }

        public int CompoundDrawablePadding { get; set; }

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            _CompoundDrawables[0] = left;
            _CompoundDrawables[1] = top;
            _CompoundDrawables[2] = right;
            _CompoundDrawables[3] = bottom;
        }

        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            SetCompoundDrawablesWithIntrinsicBounds(left, top, right, bottom);
        }

        /// <summary>
        /// Resource ids are ignored here and all four drawables are cleared, while Android loads
        /// and shows the drawables those ids name.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
        }

        public Drawable[] GetCompoundDrawables() => (Drawable[])_CompoundDrawables.Clone();

        public virtual bool OnTextContextMenuItem(int id)
        {
            // Always false in this stub, while Android's TextView carries out cut, copy, paste and
            // select all and returns true for them.
            return false;
        }

        // Editor actions (the keyboard's action key): the listener first, then the handlers.
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetOnEditorActionListener(IOnEditorActionListener l)
        {
            _OnEditorActionListener = l;
        }

        // A field that takes no editor actions gets the action key as an Enter key press, as Android
        // sends it.
        public void OnEditorAction(ImeAction actionCode)
        {
            // Unlike Android, which moves focus on Next and Previous and closes the keyboard on
            // Done, every action code becomes an Enter press here.
            if (_OnEditorActionListener == null && EditorAction == null)
            {
                DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Enter));
                DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Enter));
                return;
            }
            // A listener that returns false is followed by the EditorAction handlers in this stub;
            // Android falls through to its own handling and the Enter key.
            if (_OnEditorActionListener != null && _OnEditorActionListener.OnEditorAction(this, actionCode, null))
                return;
            EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode, null));
        }

        internal override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            var text = AttributeValue(attrs, "text");
            if (text != null)
                Text = AppResourceFiles.ResolveText(text) ?? "";
            var hint = AttributeValue(attrs, "hint");
            if (hint != null)
                Hint = AppResourceFiles.ResolveText(hint);
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }
}
