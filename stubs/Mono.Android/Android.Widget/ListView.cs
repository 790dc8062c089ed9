// Stand-in for Android.Widget.ListView: a vertical list of the adapter's item views, with header
// and footer views before and after them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ListView : AbsListView
    {
        readonly List<View> _Headers = new List<View>();
        readonly List<View> _Footers = new List<View>();

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Divider { get; set; }

        public int DividerHeight { get; set; }

        public bool HeaderDividersEnabled { get; private set; } = true;

        public void SetHeaderDividersEnabled(bool headerDividersEnabled) => HeaderDividersEnabled = headerDividersEnabled;

        public void AddHeaderView(View v)
        {
            _Headers.Add(v);
            Populate();
        }

        public void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable)
        {
            // The data and isSelectable arguments are dropped here, where Android keeps them for
            // the header's item and click handling.
            AddHeaderView(v);
        }

        public void AddFooterView(View v)
        {
            _Footers.Add(v);
            Populate();
        }

        public void SetSelectionFromTop(int position, int y)
        {
            // The y offset is ignored here; Android puts the item y pixels below the list's top.
            SetSelection(position);
        }

        // The children: the headers, the adapter's item views, then the footers.
        internal override void Populate()
        {
            base.Populate();
            for (var i = 0; i < _Headers.Count; i++)
                AddView(_Headers[i], i);
            foreach (var footer in _Footers)
                AddView(footer);
        }
    }
}
