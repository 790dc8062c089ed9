// Stand-in for Android.Text.SpannableString: a text that keeps the spans set over it.
using System.Collections.Generic;
using Java.Lang;

namespace Android.Text
{
    public class SpannableString : Object, ISpannable
    {
        readonly string _Text;
        readonly List<Span> _Spans = new List<Span>();

        public SpannableString(string source)
        {
            _Text = source ?? "";
        }

        public SpannableString(ICharSequence source) : this(source?.ToString())
        {
        }

        public int Length() => _Text.Length;

        public char CharAt(int index) => _Text[index];

        /// <summary>
        /// The new text carries no spans here, unlike Android, whose SubSequence copies the spans
        /// that overlap the range.
        /// </summary>
        public ICharSequence SubSequence(int start, int end) => new SpannableString(_Text.Substring(start, end - start));

        public void SetSpan(Object what, int start, int end, SpanTypes flags)
        {
            _Spans.RemoveAll(s => ReferenceEquals(s.What, what));
            _Spans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
        }

        // The spans set over the text, in the order they were set.
        internal IEnumerable<Object> Spans
        {
            get
            {
                foreach (var s in _Spans)
                    yield return s.What;
            }
        }

        public override string ToString() => _Text;

        class Span
        {
            public Object What;
            public int Start;
            public int End;
            public SpanTypes Flags;
        }
    }
}
