/*
 * Resolves a contact from the email, phone or id extra in the starting intent and shows the
 * matching HTML screen in one BenchWebView. OnCreate looks the identity up in shared storage. An
 * owned identity gets the add screen flagged as self, one that has the app gets the contact-found
 * screen, any other stored identity gets the invite screen, and an unknown one gets the add screen
 * while AddNewContact runs in the background. The screen providers call back through the
 * INativeBinding methods here to read contact details or to ask for a chat, an invite or a screen
 * switch. ShowContactAdded and ShowInviteContact replace the screen and update _Identity, the
 * state that all the read methods share.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Widget;
using Android.Graphics;

using Core;
using Core.AppModel;
using Core.Html;
using Core.Protocol;
using Core.Screens;
using Android.Telephony;

namespace App.Droid
{
	[Activity (Label = "@string/AddNewContact", Icon="@drawable/ChatsIcon")]
    public class AddNewContactActivity : BaseSherlockHtmlProviderActivity, AddNewContactHtmlProvider.INativeBinding, ContactFoundHtmlProvider.INativeBinding, ContactAddedHtmlProvider.INativeBinding, InviteContactHtmlProvider.INativeBinding
    {
        /// <summary>
        /// Intent extra keys read in OnCreate and AddNewContact. When more than one is set, email
        /// wins over phone, and phone wins over the PARAMETER_OMLET_ID extra.
        /// </summary>
        public const string PARAMETER_EMAIL = "AddNewContact.Email";
        public const string PARAMETER_PHONE = "AddNewContact.Phone";
        public const string PARAMETER_OMLET_ID = "AddNewContact.OmletId";
        public const string PARAMETER_NAME = "AddNewContact.Name";

        /// <summary>
        /// Set by OnCreate from storage, or later by ShowContactAdded and ShowInviteContact. It
        /// stays null while an unknown contact is being added, and ContactName and
        /// ContactThumbnailUrl fall back to defaults in that case.
        /// </summary>
        Identity _Identity;
        string _Principal; // stores the raw phone number or email address from the intent

        BenchWebView _MainView;

        const string DEFAULT_CONTACT_IMAGE = "";

		#region implemented abstract members of BaseHtmlProviderActivity

        protected override void OnCreate(Bundle bundle)
        {
			base.OnCreate (bundle);

            _MainView = BenchWebView.Create (this);
            _MainView.View.SetBackgroundColor (Color.Transparent);

            // Only the first non-null extra, in the order email, phone, id, picks the identity.
            // The others are not used here, but ContactEmail, ContactPhone and ContactOmletId
            // still read them.
            var extraEmail = Intent.GetStringExtra(PARAMETER_EMAIL);
            var extraPhone = Intent.GetStringExtra(PARAMETER_PHONE);
            var extraOmletId = Intent.GetStringExtra(PARAMETER_OMLET_ID);


            _Identity = null;
            IdentityApp identApp = null;

            if (extraEmail != null)
            {
                identApp = new IdentityApp( RawIdentity.Create(extraEmail, RawIdentity.IdentityType.Email), "");
                _Principal = extraEmail;
            }
            else if (extraPhone != null)
            {
                identApp = new IdentityApp( RawIdentity.Create(extraPhone, RawIdentity.IdentityType.PhoneNumber), "");
                _Principal = extraPhone;
            }
            else if (extraOmletId != null)
            {
                identApp = new IdentityApp( RawIdentity.Create(extraOmletId, RawIdentity.IdentityType.OmletId), "");
                _Principal = extraOmletId;
            }

            if (identApp != null)
            {
                // The IdentityApp's string form is the storage key for the Identity, and the
                // lookup runs inside Storage.Locked. A null result means the contact is not known
                // yet and takes the add path below.
                _Identity = global::Core.App.Shared.Storage.Locked (sc => sc.GetObjectByKey<Identity>(identApp.ToString()));
                if (_Identity != null)
                {
                    // Owned is checked before HasApp, so an identity that is both is shown as
                    // self.
                    if (_Identity.Owned)
                    {
                        var vm = new AddNewContactHtmlProvider(this);
                        vm._IsSelf = true;
                        _MainView.Screen = vm;
                    }
                    else if (_Identity.HasApp)
                    {
                        _MainView.Screen = new ContactFoundHtmlProvider(this);
                    }
                    else
                    {
                        _MainView.Screen = new InviteContactHtmlProvider(this);
                    }
                }
                else
                {
                    var vm = new AddNewContactHtmlProvider(this);
                    _MainView.Screen = vm;

                    // AddNewContact only starts a task and returns, so RegisterWebView and
                    // SetContentView below run without waiting for the add to finish.
                    AddNewContact();
                }

                // Registration and SetContentView happen once, after the screen has been chosen,
                // in both outer branches.
                RegisterWebView(_MainView);
                SetContentView(_MainView.View);
            }
            else
            {
                // With no usable extra, the error screen is set, registered and shown with
                // SetContentView.
                var vm = new AddNewContactHtmlProvider(this);
                vm._Error = true;
                _MainView.Screen = vm;

                RegisterWebView(_MainView);
                SetContentView(_MainView.View);
            }
        }
        #endregion

        #region AddNewContact methods
        public void FinishActivity()
        {
            Finish();
        }

        /// <summary>
        /// Fetches or creates the direct feed for _Identity as a task. When a feed comes back,
        /// DispatchAdapter.Invoke runs the FeedActivity launch and passes the feed id as an extra.
        /// A null feed opens nothing.
        /// </summary>
        public void StartChat()
        {
            var task = ActionUtility.GetDirectFeedAsync (_Identity.Id, autoCreate: true);
            ExceptionSupport.DieOnException (task.ContinueWith ((t) => {
                var feed = t.Result;
                if (feed != null) {
                    new DispatchAdapter ().Invoke (delegate {
                        var feedIntent = new Intent (this, typeof(FeedActivity));
                        feedIntent.PutExtra ("zaldaria.intent.extra.FEED_ID", feed.Id);
                        this.StartActivity (feedIntent);
                    });
                }
            }));
        }

        public void InviteContact()
        {
            GA.TrackEvent (GA.Category.APP_VIEW, GA.Action.INVITE_CLICKED_FROM_LEAF);

            // Adds the contact under its stored name and parsed principal with autoInvite set. The
            // task goes to ExceptionSupport.DieOnException without being awaited, so the screen
            // does not change here.
            ExceptionSupport.DieOnException (ActionUtility.AddContactAsync (_Identity.Name, IdentityApp.Parse (_Identity.Principal), autoInvite: true, displayMode: DisplayIdentityType.ExplicitShow));
        }

        /// <summary>
        /// Re-reads all four extras, including the name that OnCreate does not use. It then runs
        /// the static AddNewContactHtmlProvider.AddNewContact on a thread-pool thread with this
        /// activity as its binding and returns at once.
        /// </summary>
        protected void AddNewContact()
        {
            var email = Intent.GetStringExtra(PARAMETER_EMAIL);
            var phone = Intent.GetStringExtra(PARAMETER_PHONE);
            var name = Intent.GetStringExtra(PARAMETER_NAME);
            var omletId = Intent.GetStringExtra(PARAMETER_OMLET_ID);

            Task.Run(() => AddNewContactHtmlProvider.AddNewContact(this, name, email, phone, omletId));
        }

        /// <summary>
        /// The swap order matters. The old screen gets WillHide, the new provider is set, preloaded
        /// and told WillShow, and only then is the old one disposed, so the current Screen is never
        /// a disposed one.
        /// </summary>
        public void ShowContactAdded(Identity identity)
        {
            _Identity = identity;

            var hiding = _MainView.Screen;
            hiding.WillHide();
            var screen = new ContactAddedHtmlProvider (this);
            _MainView.Screen = screen;
            screen.PreLoad();
            screen.WillShow();
            hiding.Dispose();
        }

        /// <summary>
        /// Same swap sequence as ShowContactAdded, but ending on the invite screen.
        /// </summary>
        public void ShowInviteContact(Identity identity)
        {
            _Identity = identity;

            var hiding = _MainView.Screen;
            hiding.WillHide();
            var screen = new InviteContactHtmlProvider(this);
            _MainView.Screen = screen;
            screen.PreLoad();
            screen.WillShow();
            hiding.Dispose();
        }

        public string ContactName()
        {
            return _Identity == null ? string.Empty : _Identity.Name;
        }

        /// <summary>
        /// Returns the bundled default icon until an identity with a thumbnail hash is known. After
        /// that it returns the blob URL for that hash as an absolute URI string.
        /// </summary>
        public string ContactThumbnailUrl()
        {
            if (_Identity == null || _Identity.ThumbnailHash == null)
            {
                return PlatformUtils.GetAssetUrl("Shared/Images/DefaultPersonIcon.png");
            }
            else
            {
                return PlatformUtils.UrlForBlob(_Identity.ThumbnailHash).AbsoluteUri;
            }
        }

        /// <summary>
        /// Unlike the three methods below, this returns the value chosen in OnCreate, and it is
        /// never null.
        /// </summary>
        public string ContactPrincipal()
        {
            return _Principal ?? string.Empty;
        }

        public string ContactEmail()
        {
            // Returns null when the intent did not carry this extra.
            return Intent.GetStringExtra(PARAMETER_EMAIL);
        }

        public string ContactOmletId()
        {
            return Intent.GetStringExtra(PARAMETER_OMLET_ID);
        }

        public string ContactPhone()
        {
            return Intent.GetStringExtra(PARAMETER_PHONE);
        }

        public override bool OnCreateOptionsMenu (Android.Views.IMenu menu)
        {
            return base.OnCreateOptionsMenu (menu);
        }

        /// <summary>
        /// The help item is consumed without any action, and Home closes the activity. Any other
        /// item goes to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected (Android.Views.IMenuItem item)
        {
            switch(item.ItemId) {
            case Resource.Id.menuitem_help:
                return true;
            case Android.Resource.Id.Home:
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected (item);
        }

        #endregion
    }
}
