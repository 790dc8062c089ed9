// Stand-in for Android.Views.View: a rectangle of the screen. It keeps what is set on it (id, tag,
// visibility, layout params, enabled...), its listeners, and calls them when asked to; it draws nothing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        Dictionary<int, Java.Lang.Object> _KeyedTags;
        IOnClickListener _OnClickListener;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            ApplyAttributes(attrs);
        }

        public View(Context context, IAttributeSet attrs, int defStyle) : this(context)
        {
            ApplyAttributes(attrs);
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; private set; }

        public virtual int Id { get; set; } = NoId;

        public virtual Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public IViewParent Parent { get; internal set; }

        // What a layout file's element sets on the view it makes (see LayoutInflater).
        internal virtual void ApplyAttributes(IAttributeSet attrs)
        {
            var id = AppResourceFiles.ResolveId(AttributeValue(attrs, "id"));
            if (id != 0)
                Id = id;
            switch (AttributeValue(attrs, "visibility"))
            {
                case "invisible": Visibility = ViewStates.Invisible; break;
                case "gone": Visibility = ViewStates.Gone; break;
            }
            if (AttributeValue(attrs, "enabled") == "false")
                Enabled = false;
        }

        internal static string AttributeValue(IAttributeSet attrs, string name)
        {
            if (attrs == null)
                return null;
            for (var i = 0; i < attrs.AttributeCount; i++)
            {
                if (attrs.GetAttributeName(i) == name)
                    return attrs.GetAttributeValue(i);
            }
            return null;
        }

        public Java.Lang.Object GetTag(int key)
        {
            Java.Lang.Object value = null;
            if (_KeyedTags != null)
                _KeyedTags.TryGetValue(key, out value);
            return value;
        }

        public void SetTag(int key, Java.Lang.Object tag)
        {
            if (_KeyedTags == null)
                _KeyedTags = new Dictionary<int, Java.Lang.Object>();
            _KeyedTags[key] = tag;
        }

        // Finding views: this view, then (in a ViewGroup) its children, depth first.
        public View FindViewById(int id)
        {
            return id == NoId ? null : FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return FindViewById(id) as T;
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        public View FindViewWithTag(Java.Lang.Object tag)
        {
            return tag == null ? null : FindViewWithTagTraversal(tag);
        }

        internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            return Equals(tag, Tag) ? this : null;
        }

        // Clicks: the Click event and the listener, both called by PerformClick.
        public event EventHandler Click;

        public void SetOnClickListener(IOnClickListener l)
        {
            _OnClickListener = l;
        }

        public virtual bool PerformClick()
        {
            var handled = false;
            if (_OnClickListener != null)
            {
                _OnClickListener.OnClick(this);
                handled = true;
            }
            var click = Click;
            if (click != null)
            {
                click(this, EventArgs.Empty);
                handled = true;
            }
            return handled;
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }
    }
}
