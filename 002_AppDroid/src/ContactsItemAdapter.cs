/*
 * Binds contact items to Android list rows: section header rows, and contact rows with a name,
 * principal, pending-invite button, optional selection checkbox and a thumbnail loaded
 * asynchronously through _Tracker. Selection is kept as a set of contact ids, toggled by id or
 * list position, and each toggle refreshes the list and raises OnSelectionUpdated. InstanceState
 * packs the selection mode and ids into a Bundle and restores them. GetView reuses a recycled
 * row's ViewHolder and reloads the thumbnail only when the contact, its hash or its load token has
 * changed, cancelling the previous load first.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using System.Threading;
using Core;
using Core.Model;
using Android.Graphics;
using Android.OS;
using System.Linq;

namespace App.Droid
{
    public class ContactsItemAdapter : ViewModelListAdapter<ContactsViewModel.ContactItem>
    {
        public ContactsItemAdapter(ViewModelList<ContactsViewModel.ContactItem> items, OmletBitmapTracker tracker)
            : base(items)
        {
            _Tracker = tracker;
        }

        /// <summary>
        /// ToList builds a new list, so callers can change it without touching the selection.
        /// </summary>
        public List<long> SelectedIds { get { return _SelectedIds.AsEnumerable().ToList(); } }

        public bool AllowsSelection
        {
            get
            {
                return _AllowsSelection;
            }

            set
            {
                _AllowsSelection = value;
                // Setting the mode, even to its current value, empties the selection; the list is
                // not refreshed here.
                _SelectedIds.Clear();
            }
        }

        public int SelectionCount { get { return _SelectedIds.Count; } }

        public void ToggleSelectionByIndex(int listPosition)
        {
            ContactsViewModel.ContactItem item = Items[listPosition];
            ToggleSelectionById(item.Id);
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

            // Refreshing the list redraws the checkboxes; the handler is copied to a local so it
            // cannot turn null between the check and the call, and null is passed as the event
            // args.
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
                var bundle = new Bundle();
                long[] ids = new long[_SelectedIds.Count];
                int i = 0;
                foreach (var id in _SelectedIds)
                {
                    ids[i++] = id;
                }
                bundle.PutBoolean("allowsSelection", _AllowsSelection);
                bundle.PutLongArray("selection", ids);
                return bundle;
            }

            // Restored ids are added to whatever is already selected; the HashSet drops
            // duplicates.
            set
            {
                _AllowsSelection = value.GetBoolean("allowsSelection");
                var ids = value.GetLongArray("selection");
                foreach (var id in ids)
                {
                    _SelectedIds.Add(id);
                }
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var context = parent.Context;
            var view = convertView;
            ViewHolder holder;
            var contact = Items[position];
            bool thumbnailUnchanged = false;

            // Header rows are inflated anew on every call and never reuse convertView; IsSection
            // marks them so a later contact row will not reuse them either.
            if (contact.IsSection)
            {
                view = ((Activity)parent.Context).LayoutInflater.Inflate(Resource.Layout.contacts_list_section_header, null);
                holder = new ViewHolder();
                holder.IsSection = true;
                holder.Name = view.FindViewById<TextView>(Resource.Id.section_name);
                holder.Name.Text = contact.DisplayName;
                view.Tag = holder;
                return view;
            }

            // A recycled header lacks the contact controls, so it is treated like a missing view
            // and a contact row is inflated.
            if (view == null || ((ViewHolder)view.Tag).IsSection)
            {
                view = ((Activity)context).LayoutInflater.Inflate(Resource.Layout.contact_item, null);
                holder = new ViewHolder();
                holder.CheckBox = view.FindViewById<CheckBox>(Resource.Id.check);
                holder.Icon = view.FindViewById<ImageView>(Resource.Id.icon);
                holder.Name = view.FindViewById<TextView>(Resource.Id.name);
                holder.Principal = view.FindViewById<TextView>(Resource.Id.principal);
                holder.NameContainer = view.FindViewById(Resource.Id.name_container);
                holder.InvitedButton = view.FindViewById<Button>(Resource.Id.invited_button);
                // This layout rule is applied only at inflation, so a reused row keeps the layout
                // from the mode that was active when it was created.
                if (!AllowsSelection)
                {
                    ((RelativeLayout.LayoutParams)holder.NameContainer.LayoutParameters).AddRule(LayoutRules.LeftOf, Resource.Id.invited_button);
                }
                holder.CancellationSource = new CancellationTokenSource();
                holder.IsSection = false;
                view.Tag = holder;
                // The row, its holder and the holder's child views are each handed to _Tracker's
                // RegisterDispose.
                _Tracker.RegisterDispose(view);
                _Tracker.RegisterDispose(holder);
                holder.RegisterDispose(_Tracker);
            }
            else
            {
                holder = (ViewHolder)view.Tag;
                // The thumbnail is kept only if all three hold: same contact id, its load not
                // cancelled, and an equal thumbnail hash.
                if (holder.Id == contact.Id && !holder.CancellationSource.IsCancellationRequested && CommonUtils.ByteArraysEqual(holder.ThumbnailHash, contact.ThumbnailHash))
                {
                    thumbnailUnchanged = true;
                }
                else
                {
                    // Cancels the token given to the previous load and gives the row a fresh one
                    // for the next load.
                    holder.CancellationSource.Cancel();
                    holder.CancellationSource = new CancellationTokenSource();
                }
            }

            holder.Id = contact.Id;
            holder.Name.Text = contact.DisplayName;
            holder.Principal.Text = contact.DisplayPrincipal;
            holder.CheckBox.Visibility = AllowsSelection ? ViewStates.Visible : ViewStates.Invisible;
            holder.InvitedButton.Visibility = contact.HasPendingInvite ? ViewStates.Visible : ViewStates.Gone;
            holder.ThumbnailHash = contact.ThumbnailHash;
            holder.IsSection = false;

            if (AllowsSelection)
            {
                var margins = (RelativeLayout.LayoutParams)holder.InvitedButton.LayoutParameters;
                // With selection on, the invite button is set 60 dip in from the right edge.
                margins.RightMargin = PlatformUtils.ConvertDipToPix(60);
                holder.CheckBox.Checked = _SelectedIds.Contains(contact.Id);
            }

            if (!thumbnailUnchanged)
            {
                LoadThumbnail(view, contact, holder);
            }
            return view;
        }

        private void LoadThumbnail(View view, ContactsViewModel.ContactItem contact, ViewHolder holder)
        {
            // The id is captured at load start so the callback can tell whether the row has since
            // been rebound to another contact.
            long tag = holder.Id;
            if (tag != ((ViewHolder)view.Tag).Id)
                return; // View already recycled

            // Width is 0 before the view has been laid out; 120 dip is requested instead.
            int size = holder.Icon.Width;
            if (size == 0)
            {
                size = PlatformUtils.ConvertDipToPix(120);
            }

            _Tracker.GetProfileBitmapFromHash(contact.ThumbnailHash, size, BlobFilter.None, holder.CancellationSource.Token, (b, initial) =>
            {
                // If the row now shows another contact the bitmap is not applied and false is
                // returned; true is returned after setting it.
                if (tag != ((ViewHolder)view.Tag).Id)
                    return false;

                holder.Icon.SetImageBitmap(b);
                return true;
            }, () =>
            {
                // The second callback clears the icon.
                holder.Icon.SetImageBitmap(null);
            }, false);
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag.
        /// </summary>
        public class ViewHolder : Java.Lang.Object
        {
            public long Id;
            public CheckBox CheckBox;
            public CancellationTokenSource CancellationSource;
            public ImageView Icon;
            public TextView Name;
            public TextView Principal;
            public Button InvitedButton;
            public byte[] ThumbnailHash;
            public bool IsSection;
            public View NameContainer;

            /// <summary>
            /// Only the four view references registered with the tracker are cleared; the remaining
            /// fields keep their values.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                CheckBox = null;
                Icon = null;
                Name = null;
                Principal = null;

                base.Dispose(disposing);
            }

            /// <summary>
            /// Registers the current field values, so it must run after the fields are looked up,
            /// as GetView does.
            /// </summary>
            public void RegisterDispose(OmletBitmapTracker tracker)
            {
                tracker.RegisterDispose(CheckBox);
                tracker.RegisterDispose(Icon);
                tracker.RegisterDispose(Name);
                tracker.RegisterDispose(Principal);
            }
        }

        readonly OmletBitmapTracker _Tracker;
        bool _AllowsSelection;
        /// <summary>
        /// Holds ids rather than positions, so a selection follows a contact if the list order
        /// changes.
        /// </summary>
        HashSet<long> _SelectedIds = new HashSet<long>();

        public delegate void OnSelectionUpdatedHandler(object sender, EventArgs e);

        public event OnSelectionUpdatedHandler OnSelectionUpdated;
    }
}
