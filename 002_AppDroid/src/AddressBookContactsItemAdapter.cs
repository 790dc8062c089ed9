/*
 * Turns a list of address-book contact items into list rows: items with a negative Id become
 * section headers, and the rest become contact rows with add, added, invite and invited buttons.
 * The selection is a set of ids toggled by position or by id. Each toggle refreshes the list and
 * raises OnSelectionUpdated, and InstanceState packs or restores that set and the AllowsSelection
 * flag through a Bundle. Contact rows keep a ViewHolder in the view's Tag. GetView rebinds the
 * click handlers and either keeps the current thumbnail or cancels the pending load and calls
 * LoadThumbnail, which drops the bitmap if the row has been rebound meanwhile.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.Model;
using Android.Graphics;
using System.Threading;
using Android.Net;
using Core;
using Vernacular;

namespace App.Droid
{
    public class AddressBookContactsItemAdapter : ViewModelListAdapter<AddressBookInviteViewModel.ContactItem>
    {
        /// <summary>
        /// Fragment that receives the add and invite calls from the row buttons; it is set to null
        /// in Dispose.
        /// </summary>
        private AddressBookInviteFragment _Context;
        /// <summary>
        /// Loads profile bitmaps by hash and takes views and holders registered for disposal.
        /// </summary>
        private readonly OmletBitmapTracker _Tracker;

        public event OnSelectionUpdatedHandler OnSelectionUpdated;

        private bool _AllowsSelection;
        /// <summary>
        /// Ids of the selected contacts; being a set, toggling the same id twice leaves it
        /// unselected.
        /// </summary>
        private HashSet<long> _SelectedIds = new HashSet<long>();

        public bool AllowsSelection
        {
            get
            {
                return _AllowsSelection;
            }
            set
            {
                // Any assignment clears the selection, even one that keeps the same value, so
                // setting true while already true still drops every selected id.
                _AllowsSelection = value;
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

        public delegate void OnSelectionUpdatedHandler(object sender, EventArgs e);

        public AddressBookContactsItemAdapter(OmletBitmapTracker tracker, AddressBookInviteFragment context, ViewModelList<AddressBookInviteViewModel.ContactItem> items) : base(items)
        {
            _Context = context;
            _Tracker = tracker;
        }

        /// <summary>
        /// The position indexes Items with no check on the row kind, so toggling a header row adds
        /// its negative id to the set.
        /// </summary>
        public void ToggleSelectionByIndex(int listPosition)
        {
            var contactItem = Items[listPosition];

            this.ToggleSelectionById(contactItem.Id);
        }

        public bool IsIdSelected(long id)
        {
            return _SelectedIds.Contains(id);
        }

        public void ToggleSelectionById(long id)
        {
            if (_SelectedIds.Contains(id))
                _SelectedIds.Remove(id);
            else
                _SelectedIds.Add(id);

            // The list is refreshed before listeners hear of the change. The event is copied to a
            // local so a handler removed between the null check and the call cannot cause a null
            // invocation.
            this.NotifyDataSetChanged();

            var selectionEvent = OnSelectionUpdated;
            if (null != selectionEvent)
                selectionEvent(this, null);
        }

        public Bundle InstanceState
        {
            get
            {

                // The set is copied into a plain long array, since a Bundle stores arrays rather
                // than sets.
                var container = new Bundle();
                var selection = new long[_SelectedIds.Count];
                int i = 0;
                foreach (var item in _SelectedIds)
                    selection[i++] = item;
                container.PutBoolean("allowsSelection", _AllowsSelection);
                container.PutLongArray("selection", selection);
                return container;
            }
            set
            {
                // Writes the field directly instead of using the property, so the current
                // selection is not cleared, and restored ids are merged into it: a set holding {3}
                // restored from [5] becomes {3, 5}.
                _AllowsSelection = value.GetBoolean("allowsSelection");
                var selection = value.GetLongArray("selection");
                foreach (var id in selection)
                    _SelectedIds.Add(id);
            }
        }

        public override int ViewTypeCount
        {
            get
            {
                // Two view types: 0 for headers and 1 for contacts, matching GetItemViewType, so
                // the list only hands back a recycled view of the same kind.
                return 2;
            }
        }

        public override int GetItemViewType(int position)
        {
            if (Items[position].Id < 0)
                return 0;
            else
                return 1;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var context = parent.Context;
            var resultView = convertView;
            ViewHolder holder;

            bool reuseThumbnail = false;

            var item = Items[position];

            if (item.Id < 0)
            {
                // A header is inflated anew on each call and convertView is ignored. Id -1 and Id
                // -2 choose the title, and any other negative Id keeps the empty title.
                resultView = ((Activity)context).LayoutInflater.Inflate(Resource.Layout.address_book_section_header, null);

                String title = string.Empty;
                if (item.Id == -1)
                    title = Catalog.GetString("Suggested Contacts", "as in a list of contacts that we think the user is interested in inviting into omlet");
                else if (item.Id == -2)
                    title = Catalog.GetString("Contacts");

                var titleView = resultView.FindViewById<TextView>(Resource.Id.TitleView);
                titleView.Text = title;
            }
            else
            {
                if (resultView == null)
                {
                    // A new contact row gets a holder with a fresh token source, is tagged with
                    // that holder, and is registered with the tracker along with the holder and
                    // its child views.
                    resultView = ((Activity)context).LayoutInflater.Inflate(Resource.Layout.address_book_contact, null);
                    holder = new ViewHolder();
    
                    holder.Icon = resultView.FindViewById<FixedSizeImageView>(Resource.Id.ProfilePictureView);
                    holder.Name = resultView.FindViewById<TextView>(Resource.Id.NameView);
                    holder.Principal = resultView.FindViewById<TextView>(Resource.Id.PrincipalView);

                    holder.AddButton = resultView.FindViewById<Button>(Resource.Id.AddFriendButton);
                    holder.AddedButton = resultView.FindViewById<Button>(Resource.Id.PersonIsAddedButton);

                    holder.InviteButton = resultView.FindViewById<Button>(Resource.Id.InvitePersonButton);
                    holder.InvitedButton = resultView.FindViewById<Button>(Resource.Id.PersonIsInvitedButton);

                    holder.CancellationSource = new CancellationTokenSource();
           
                    resultView.Tag = holder;

                    _Tracker.RegisterDispose(resultView);
                    _Tracker.RegisterDispose(holder);

                    holder.RegisterDispose(_Tracker);
                }
                else
                {
                    // A recycled row still has the handlers bound for its previous item, so they
                    // are detached first; otherwise one tap would run both the old and the new
                    // lambdas.
                    holder = (ViewHolder)resultView.Tag;

                    holder.AddButton.Click -= holder.OnClickAdd;

                    holder.InviteButton.Click -= holder.OnClickInvite;
                    holder.InvitedButton.Click -= holder.OnClickInvite;
                }

                // The thumbnail shown is kept only when the row shows the same id, its load was
                // not cancelled and the hash is unchanged. Otherwise the pending load is cancelled
                // so its bitmap cannot land in this row, and a new source is made for the next
                // load.
                if (holder.Id == item.Id && !holder.CancellationSource.IsCancellationRequested && CommonUtils.ByteArraysEqual(holder.ThumbnailHash, item.ThumbnailHash))
                    reuseThumbnail = true;
                else
                {
                    holder.CancellationSource.Cancel();
                    holder.CancellationSource = new CancellationTokenSource();
                }

                holder.Id = item.Id;
                holder.Name.Text = item.AddressBookName;
                holder.Principal.Text = item.DisplayPrincipal;
                holder.ThumbnailHash = item.ThumbnailHash;

                // All four buttons are hidden and then exactly one is shown. A non-null HasAppDate
                // with an ImplicitShow or ExplicitShow display gives Added; any other display
                // gives Add. A null HasAppDate gives Invited when an invite is pending, and Invite
                // otherwise.
                holder.AddButton.Visibility = ViewStates.Invisible;
                holder.AddedButton.Visibility = ViewStates.Invisible;
                holder.InviteButton.Visibility = ViewStates.Invisible;
                holder.InvitedButton.Visibility = ViewStates.Invisible;

                if (item.HasAppDate != null)
                {
                    if (item.Display == DisplayIdentityType.ImplicitShow || item.Display == DisplayIdentityType.ExplicitShow)
                    {
                        holder.AddedButton.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        holder.AddButton.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    if (item.HasPendingInvite)
                    {
                        holder.InvitedButton.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        holder.InviteButton.Visibility = ViewStates.Visible;
                    }
                }

                // The values are copied into locals so each lambda keeps this bind's id, name and
                // flag even after the holder is rebound. The Identity is looked up under the
                // storage lock only when the button is tapped.
                long identityId = holder.Id;
                String name = item.AddressBookName;
                Boolean suggested = item.SuggestedContact;
                holder.OnClickAdd = (sender, e) =>
                {
                    Identity identity = StorageContextExtensions.Locked<Identity, Core.AppModel.AppStorageContext>(Core.App.Shared.Storage, sc => sc.GetObjectById<Identity>(identityId));
                    _Context.AddIdentityAsContact(name, identity);
                };

                holder.AddButton.Click += holder.OnClickAdd;

                holder.OnClickInvite = (sender, e) =>
                {
                    Identity identity = StorageContextExtensions.Locked<Identity, Core.AppModel.AppStorageContext>(Core.App.Shared.Storage, sc => sc.GetObjectById<Identity>(identityId));
                    _Context.InviteIdentity(name, identity, suggested);
                };

                holder.InviteButton.Click += holder.OnClickInvite;
                // Invite and Invited share one handler, so tapping Invited calls InviteIdentity
                // again.
                holder.InvitedButton.Click += holder.OnClickInvite;

                if (!reuseThumbnail)
                    LoadThumbnail(resultView, item, holder);
            }

            return resultView;
        }

        /// <summary>
        /// Holder is the view's Tag, so the first check passes when called from GetView. The
        /// callback checks again and returns false once the row shows another id, so a late bitmap
        /// is not drawn into a reused row. A width of 0, meaning not yet laid out, falls back to
        /// 120 dip converted to pixels. The second callback sets the image to null.
        /// </summary>
        private void LoadThumbnail(View view, AddressBookInviteViewModel.ContactItem contact, ViewHolder holder)
        {
            var tag = holder.Id;
            
            if (tag != ((ViewHolder)view.Tag).Id)
                return;

            int displayWidth = holder.Icon.Width;
            if (displayWidth == 0)
                displayWidth = PlatformUtils.ConvertDipToPix(120);

            _Tracker.GetProfileBitmapFromHash(contact.ThumbnailHash, displayWidth, BlobFilter.None, holder.CancellationSource.Token, (Bitmap b, bool initial) =>
                {
                    if (tag != ((ViewHolder)view.Tag).Id)
                        return false;

                    holder.Icon.SetImageBitmap(b);
                    return true;

                }, () =>
                {
                    holder.Icon.SetImageBitmap(null);
                });
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Only the fragment reference is released here; the tracker handles the disposal
                // of the registered views.
                _Context = null;
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag only stores Java objects.
        /// </summary>
        public class ViewHolder : Java.Lang.Object
        {
            public long Id;
            public CancellationTokenSource CancellationSource;

            public FixedSizeImageView Icon;
            public TextView Name;
            public TextView Principal;

            public Button AddButton;
            public Button AddedButton;
            public EventHandler OnClickAdd;

            public Button InviteButton;
            public Button InvitedButton;
            public EventHandler OnClickInvite;

            public byte[] ThumbnailHash;

            protected override void Dispose(bool disposing)
            {
                // Only the view references are dropped. Id, ThumbnailHash, the handlers and the
                // token source stay as they are.
                Icon = null;
                Name = null;
                Principal = null;

                AddButton = null;
                AddedButton = null;

                InviteButton = null;
                InvitedButton = null;

                base.Dispose(disposing);
            }

            public void RegisterDispose(OmletBitmapTracker tracker)
            {
                // Reads the view fields, so it must run after GetView has filled them; otherwise
                // nulls would be registered.
                tracker.RegisterDispose(this.Icon);
                tracker.RegisterDispose(this.Name);
                tracker.RegisterDispose(this.Principal);

                tracker.RegisterDispose(this.AddButton);
                tracker.RegisterDispose(this.AddedButton);

                tracker.RegisterDispose(this.InviteButton);
                tracker.RegisterDispose(this.InvitedButton);
            }
        }
    }
}
