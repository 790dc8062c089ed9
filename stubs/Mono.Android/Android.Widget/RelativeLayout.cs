// Stand-in for Android.Widget.RelativeLayout: a view group that places children relative to each
// other and to itself, by its children's rules.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Positions children from their layout rules: measuring places each child after the siblings
    /// it anchors to and records its frame, and OnLayout only applies those recorded frames, so a
    /// layout pass needs a prior measure. Only these sixteen rules exist here, while Android also
    /// has start and end rules.
    /// </summary>
    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignBaseline = 4,
        AlignLeft = 5,
        AlignTop = 6,
        AlignRight = 7,
        AlignBottom = 8,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public GravityFlags Gravity { get; private set; }

        /// <summary>
        /// Gravity is only stored here, whereas Android also uses it to place the children.
        /// </summary>
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        // Where each child goes (left, top, right, bottom), worked out when measuring.
        readonly Dictionary<View, int[]> _Frames = new Dictionary<View, int[]>();

        // Each child is measured and placed after the siblings its rules name, within the room
        // its rules leave; the layout wraps them, and is then worked out again at its own size.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            Arrange(Room(widthMeasureSpec), Room(heightMeasureSpec));
            int width = PaddingRight, height = PaddingBottom;
            foreach (var kv in _Frames)
            {
                var m = (MarginLayoutParams)kv.Key.LayoutParameters;
                width = Math.Max(width, kv.Value[2] + m.RightMargin + PaddingRight);
                height = Math.Max(height, kv.Value[3] + m.BottomMargin + PaddingBottom);
            }
            width = ResolveSize(Math.Max(width, SuggestedMinimumWidth), widthMeasureSpec);
            height = ResolveSize(Math.Max(height, SuggestedMinimumHeight), heightMeasureSpec);
            if (MeasureSpec.GetMode(widthMeasureSpec) != MeasureSpecMode.Exactly || MeasureSpec.GetMode(heightMeasureSpec) != MeasureSpecMode.Exactly)
                Arrange(width, height);
            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var kv in _Frames)
                kv.Key.Layout(kv.Value[0], kv.Value[1], kv.Value[2], kv.Value[3]);
        }

        // The room a spec gives, or -1 when it gives no bound.
        static int Room(int spec) => MeasureSpec.GetMode(spec) == MeasureSpecMode.Unspecified ? -1 : MeasureSpec.GetSize(spec);

        void Arrange(int width, int height)
        {
            _Frames.Clear();
            for (var i = 0; i < ChildCount; i++)
                Arrange(GetChildAt(i), width, height, new HashSet<View>());
        }

        void Arrange(View child, int width, int height, HashSet<View> path)
        {
            // A rule loop stops quietly here and leaves the looping edge unset, whereas Android
            // throws an IllegalStateException for circular dependencies.
            if (child.Visibility == ViewStates.Gone || _Frames.ContainsKey(child) || !path.Add(child))
                return;
            var lp = (LayoutParams)child.LayoutParameters;
            // An edge a rule sets: next to a sibling (with both margins), in line with it, or at the parent's.
            int? Edge(LayoutRules rule, int side, int offset)
            {
                var id = lp.GetRule(rule);
                // A gone or missing anchor leaves the edge unset. Android instead follows a gone
                // anchor's own rule of the same kind to a visible view, and with AlignWithParent
                // it falls back to the parent's edge; this stub never reads AlignWithParent.
                var anchor = id > 0 ? FindChild(id) : null;
                if (anchor == null)
                    return null;
                Arrange(anchor, width, height, path);
                var m = (MarginLayoutParams)anchor.LayoutParameters;
                var margin = rule == LayoutRules.RightOf ? m.RightMargin : rule == LayoutRules.LeftOf ? -m.LeftMargin : rule == LayoutRules.Below ? m.BottomMargin : rule == LayoutRules.Above ? -m.TopMargin : 0;
                return _Frames.TryGetValue(anchor, out var frame) ? frame[side] + margin + offset : (int?)null;
            }
            int? ParentEdge(LayoutRules rule, int edge) => lp.GetRule(rule) == -1 && edge >= 0 ? edge : (int?)null;
            // AlignBaseline is never read, so children are not lined up on baselines as Android
            // would line them up.
            var left = ParentEdge(LayoutRules.AlignParentLeft, PaddingLeft + lp.LeftMargin) ?? Edge(LayoutRules.AlignLeft, 0, lp.LeftMargin) ?? Edge(LayoutRules.RightOf, 2, lp.LeftMargin);
            var right = ParentEdge(LayoutRules.AlignParentRight, width < 0 ? -1 : width - PaddingRight - lp.RightMargin) ?? Edge(LayoutRules.AlignRight, 2, -lp.RightMargin) ?? Edge(LayoutRules.LeftOf, 0, -lp.RightMargin);
            var top = ParentEdge(LayoutRules.AlignParentTop, PaddingTop + lp.TopMargin) ?? Edge(LayoutRules.AlignTop, 1, lp.TopMargin) ?? Edge(LayoutRules.Below, 3, lp.TopMargin);
            var bottom = ParentEdge(LayoutRules.AlignParentBottom, height < 0 ? -1 : height - PaddingBottom - lp.BottomMargin) ?? Edge(LayoutRules.AlignBottom, 3, -lp.BottomMargin) ?? Edge(LayoutRules.Above, 1, -lp.BottomMargin);
            child.Measure(Spec(lp.Width, left, right, PaddingLeft + lp.LeftMargin, width < 0 ? -1 : width - PaddingRight - lp.RightMargin),
                Spec(lp.Height, top, bottom, PaddingTop + lp.TopMargin, height < 0 ? -1 : height - PaddingBottom - lp.BottomMargin));
            var x = Position(left, right, child.MeasuredWidth, PaddingLeft + lp.LeftMargin, lp.GetRule(LayoutRules.CenterInParent) == -1 || lp.GetRule(LayoutRules.CenterHorizontal) == -1 ? width : -1);
            var y = Position(top, bottom, child.MeasuredHeight, PaddingTop + lp.TopMargin, lp.GetRule(LayoutRules.CenterInParent) == -1 || lp.GetRule(LayoutRules.CenterVertical) == -1 ? height : -1);
            _Frames[child] = new[] { x, y, x + child.MeasuredWidth, y + child.MeasuredHeight };
        }

        // A fixed size; the room between two set edges; else the room to the parent's far edge
        // (all of it for match_parent), or no bound.
        static int Spec(int size, int? start, int? end, int first, int last)
        {
            if (size >= 0)
                return MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly);
            if (start != null && end != null)
                return MeasureSpec.MakeMeasureSpec(Math.Max(0, end.Value - start.Value), MeasureSpecMode.Exactly);
            var room = (end ?? last) - (start ?? first);
            if ((end ?? last) < 0)
                return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            return MeasureSpec.MakeMeasureSpec(Math.Max(0, room), size == LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
        }

        // From the start edge when set, else back from the end edge, else centred in the parent
        // when asked, else at the first place.
        static int Position(int? start, int? end, int size, int first, int centreIn) =>
            start ?? (end - size) ?? (centreIn >= 0 ? (centreIn - size) / 2 : first);

        View FindChild(int id)
        {
            for (var i = 0; i < ChildCount; i++)
                if (GetChildAt(i).Id == id && GetChildAt(i).Visibility != ViewStates.Gone)
                    return GetChildAt(i);
            return null;
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
        {
            return new LayoutParams(p);
        }

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
        {
            return p is LayoutParams;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            // The anchor of each rule: a view id, or -1 (true) for a rule about the parent; 0 is unset.
            readonly int[] _Rules = new int[16];

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            // A layout file's rules: layout_below="@id/…", layout_alignParentRight="true" and the like.
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                foreach (LayoutRules rule in Enum.GetValues(typeof(LayoutRules)))
                {
                    var name = rule.ToString();
                    var value = View.AttributeValue(attrs, "layout_" + (name.EndsWith("Of") ? "to" + name : char.ToLowerInvariant(name[0]) + name.Substring(1)));
                    if (value != null)
                        _Rules[(int)rule] = value == "true" ? -1 : AppResourceFiles.ResolveId(value);
                }
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public bool AlignWithParent { get; set; }

            public void AddRule(LayoutRules verb)
            {
                AddRule(verb, -1);
            }

            public void AddRule(LayoutRules verb, int anchor)
            {
                _Rules[(int)verb] = anchor;
            }

            internal int GetRule(LayoutRules verb) => _Rules[(int)verb];
        }
    }
}
