// Stand-in for the menu Android builds for an activity or fragment (com.android.internal's
// MenuBuilder): a list of items that keep their id, title, visibility, action view and whether they
// show as actions.
using System.Collections.Generic;

namespace Android.Views
{
    internal class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> _Items = new List<MenuItem>();

        internal MenuItem Add(int itemId, string title)
        {
            var item = new MenuItem(itemId, title);
            _Items.Add(item);
            return item;
        }

        public IMenuItem FindItem(int id) => _Items.Find(i => i.ItemId == id);

        public IMenuItem GetItem(int index) => _Items[index];

        public int Size() => _Items.Count;

        public void Clear() => _Items.Clear();
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal MenuItem(int itemId, string title)
        {
            ItemId = itemId;
            Title = title;
        }

        public int ItemId { get; }

        internal string Title { get; private set; }

        internal bool Visible { get; private set; } = true;

        public View ActionView { get; private set; }

        // Shown in the action bar (its action view, if it has one) rather than in the overflow.
        internal bool ShownAsAction { get; set; }

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
            return this;
        }

        public IMenuItem SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public IMenuItem SetVisible(bool visible)
        {
            Visible = visible;
            return this;
        }

        internal Android.Graphics.Drawables.Drawable Icon { get; private set; }

        public IMenuItem SetIcon(Android.Graphics.Drawables.Drawable icon)
        {
            Icon = icon;
            return this;
        }

        // The action view from a layout resource, inflated in the application's context.
        public IMenuItem SetActionView(int resId)
        {
            return SetActionView(LayoutInflater.From(Android.App.Application.Context).Inflate(resId, null));
        }
    }
}
