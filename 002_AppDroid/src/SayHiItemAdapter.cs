/*
 * Binds SayHiContactItem entries to list rows for the say-hi dialog and tracks which contacts are
 * selected. Selection is kept as a set of contact ids, toggled by position or id, saved to and
 * restored from a Bundle, and reported through OnSelectionUpdated. GetView draws section items as
 * title rows and contacts as rows with a checkbox, name, address book name and round thumbnail,
 * reusing row views and their ViewHolder where it can. Thumbnails load asynchronously through the
 * shared OmletBitmapTracker, and a per-row CancellationTokenSource lets a recycled row drop a load
 * meant for its previous contact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Core;
using Thread = System.Threading.Thread;

using HashSet = System.Collections.Generic.HashSet<string>;
using Dictionary = System.Collections.Generic.Dictionary<string, object>;
using List = System.Collections.Generic.List<string>;

namespace App.Droid
{
    internal class SayHiItemAdapter : ViewModelListAdapter<SayHiContactItem>
	{
		public delegate void OnSelectionUpdatedHandler(object sender, EventArgs e);

        #region class ViewHolder

        /// <summary>
        /// Holds the cached child views and binding state of one row and is stored in the row's
        /// Tag. Id and ThumbnailHash record what the row last showed, so GetView can skip reloading
        /// the same image.
        /// </summary>
        public class ViewHolder : Java.Lang.Object
        {
            public long Id;
            public CheckBox CheckBox;
            public CancellationTokenSource CancellationSource;
            public ImageView Icon;
            public TextView Name;
            public TextView Principal;
            public byte[] ThumbnailHash;
            public bool IsSection;

            /// <summary>
            /// The view references are dropped on dispose so a disposed holder no longer points at
            /// the row's views.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                CheckBox = null;
                Icon = null;
                Name = null;
                Principal = null;
                base.Dispose(disposing);
            }

			public void RegisterDispose(OmletBitmapTracker tracker)
			{
				tracker.RegisterDispose(CheckBox);
				tracker.RegisterDispose(Icon);
				tracker.RegisterDispose(Name);
				tracker.RegisterDispose(Principal);
			}
        }

		#endregion

		private readonly OmletBitmapTracker _Tracker;
        private bool _AllowsSelection;
        private HashSet<long> _SelectedIds = new HashSet<long>();
		public event OnSelectionUpdatedHandler OnSelectionUpdated;

        public SayHiItemAdapter(ViewModelList<SayHiContactItem> items, OmletBitmapTracker tracker)
            : base(items)
		{
            _Tracker = tracker;
		}

		public bool AllowsSelection
		{
			get
			{
				return _AllowsSelection;
			}
			set
			{
				_AllowsSelection = value;
				// Any assignment clears the selection, even one that sets the same value.
				_SelectedIds.Clear();
			}
		}

		public int SelectionCount
		{
			get
			{
				return _SelectedIds.Count;
			}
		}

		public void ToggleSelectionByIndex(int listPosition)
		{
            SayHiContactItem item = Items[listPosition];
			ToggleSelectionById(item.Identity.Id);
		}

        public bool IsIdSelected(long id)
        {
            return _SelectedIds.Contains(id);
        }

        public void ToggleSelectionById(long id)
        {
            if (_SelectedIds.Contains(id))
            {
                _SelectedIds.Remove(id);
            }
            else
            {
                _SelectedIds.Add(id);
            }

            // Every toggle triggers a redraw so the checkboxes follow the set, then notifies
            // listeners with null event args.
            NotifyDataSetChanged();

            var handler = OnSelectionUpdated;
            if (handler != null)
            {
                handler(this, null);
            }
        }

		public Bundle InstanceState
		{
			get
			{
				// The ids are flattened into a long array. Its order follows the set's enumeration
				// and carries no meaning, since only membership is read back.
				Bundle state = new Bundle();
				var array = new long[_SelectedIds.Count];
				int i = 0;
				foreach (var identity in _SelectedIds) {
					array[i++] = identity;
				}
				state.PutBoolean("allowsSelection", _AllowsSelection);
				state.PutLongArray("selection", array);
				return state;
			}
			set
			{
				// Restoring bypasses the AllowsSelection setter, so the current ids are not
				// cleared and the saved ids are added to them.
				_AllowsSelection = value.GetBoolean("allowsSelection");
				var array = value.GetLongArray("selection");
				foreach (var v in array)
				{
					_SelectedIds.Add(v);
				}
			}
		}

        #region implemented abstract members of BaseAdapter

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Context context = parent.Context;
            View view = convertView;
            ViewHolder holder;
            SayHiContactItem model = Items[position];

            bool loaded = false;
            // A section item is drawn as a title row, inflated fresh each time without reuse.
            if (model.IsSection)
            {
                view = ((Activity)parent.Context).LayoutInflater.Inflate(Resource.Layout.omlet_related_item, null);

                holder = new ViewHolder();
                holder.IsSection = true;
                holder.Name = view.FindViewById<TextView>(Resource.Id.related_item_section_title);
                holder.Name.Text = model.DisplayName;
                view.Tag = holder;

                return view;
            }
            else if (view == null
                || ((ViewHolder)view.Tag).IsSection)
            {
                // A fresh contact row is inflated when there is nothing to recycle or when the
                // recycled view was a section row, whose holder lacks the checkbox, icon and
                // second text view.
                view = ((Activity)context).LayoutInflater.Inflate(Resource.Layout.sayhi_involved_item, null);

                holder = new ViewHolder();
                holder.CheckBox = view.FindViewById<CheckBox>(Resource.Id.checkbox);
                holder.Icon = view.FindViewById<ImageView>(Resource.Id.icon);
                holder.Name = view.FindViewById<TextView>(Resource.Id.text);
                holder.Principal = view.FindViewById<TextView>(Resource.Id.text2);
                holder.CancellationSource = new CancellationTokenSource();
                holder.IsSection = false;

                view.Tag = holder;

				_Tracker.RegisterDispose(view);
				_Tracker.RegisterDispose(holder);
				holder.RegisterDispose(_Tracker);
            }
            else
            {
                holder = (ViewHolder)view.Tag;
                // A recycled row keeps its image when it already shows the same contact with the
                // same thumbnail hash and its load was not cancelled. Otherwise the pending load
                // is cancelled and a new token source is made for the next load.
                if (holder.Id == model.Identity.Id 
                    && !holder.CancellationSource.IsCancellationRequested
                    && CommonUtils.ByteArraysEqual(holder.ThumbnailHash, model.ThumbnailHash))
                {
                    loaded = true;
                }
                else
                {
                    holder.CancellationSource.Cancel();
                    holder.CancellationSource = new CancellationTokenSource();
                }
            }

            holder.Id = model.Identity.Id;
            holder.Name.Text = model.DisplayName;
            holder.Principal.Text = model.AddressBookName;

            // Selection
            holder.CheckBox.Visibility = AllowsSelection ? ViewStates.Visible : ViewStates.Invisible;

            holder.ThumbnailHash = model.ThumbnailHash;
            holder.IsSection = false;

            // With selection off, the checkbox was made Invisible, which keeps its space in the
            // row, and its Checked value is not updated.
            if (AllowsSelection)
            {
                holder.CheckBox.Checked = _SelectedIds.Contains(model.Identity.Id);
            }

            if (!loaded)
            {
				LoadThumbnail(view, model, holder);
            }
            

            return view;
        }

		private void LoadThumbnail(View view, SayHiContactItem contact, ViewHolder holder)
		{
			// The holder id is captured so the callback can tell whether the row has since been
			// rebound to another contact.
			long tag = holder.Id;
			if (tag != ((ViewHolder)view.Tag).Id)
			{
				return;
			}

			int width = holder.Icon.Width;
			// An icon that has not been laid out yet reports width 0, so 120 dip is requested
			// instead.
			if (width == 0)
			{
				width = PlatformUtils.ConvertDipToPix(120);
			}

			_Tracker.GetProfileBitmapFromHash(contact.ThumbnailHash, width, BlobFilter.Circle, holder.CancellationSource.Token,
			                                  (b, initial) => {
				// Returning false leaves the row alone when it now shows a different contact.
				// Returning true means the bitmap was applied.
				if (tag != ((ViewHolder)view.Tag).Id)
				{
					return false;
				}

				holder.Icon.SetImageBitmap(b);
				return true;
			}, () => {
				// The second callback clears the icon.
				holder.Icon.SetImageBitmap(null);
			}, false);
		}
        

        #endregion
	}

}
