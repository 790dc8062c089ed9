/*
 * Shows an intro screen with localized title, description and hint text and two buttons. Create
 * starts AddOmletIdActivity for a result. Cancel acts like the back key on the host activity.
 * Every inflated view is registered with an OmletBitmapTracker created in OnCreateView, and the
 * fragment forwards OnStart, OnStop and OnDestroyView to that tracker.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Core;

namespace App.Droid
{
    public class GroupHotspotIntroFragment : ViewModelFragment
    {
        #region Private members

        private GroupHotspotIntroViewModel _ViewModel;

        private TextView _TitleTextView;
        private TextView _DescriptionTextView;
        private TextView _CreateIdTextView;

        private Button _CancelButton;
        private Button _CreateButton;

        private OmletBitmapTracker _Tracker;

        #endregion

        #region Constructor

        public GroupHotspotIntroFragment()
            : base()
        {
        }

        #endregion

        #region Overrides

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _ViewModel = new GroupHotspotIntroViewModel();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A new tracker is created each time the view is built, and it releases the views
            // registered with it when OnDestroyView is forwarded to it.
            _Tracker = new OmletBitmapTracker();
            var view = inflater.Inflate(Resource.Layout.fragment_group_hotspot_intro, null);
            _Tracker.RegisterDispose(view);

            _TitleTextView = view.FindViewById<TextView>(Resource.Id.textview_broadcastabouthotspot_title);
            _Tracker.RegisterDispose(_TitleTextView);
            _DescriptionTextView = view.FindViewById<TextView>(Resource.Id.textview_broadcastabouthotspot_explaination);
            _Tracker.RegisterDispose(_DescriptionTextView);
            _CreateIdTextView = view.FindViewById<TextView>(Resource.Id.textview_createid);
            _Tracker.RegisterDispose(_CreateIdTextView);
            _CancelButton = view.FindViewById<Button>(Resource.Id.button_cancel);
            _Tracker.RegisterDispose(_CancelButton);
            _CreateButton = view.FindViewById<Button>(Resource.Id.button_create);
            _Tracker.RegisterDispose(_CreateButton);

            _TitleTextView.Text = _ViewModel.LocalizedBroadcastTitle;
            _DescriptionTextView.Text = _ViewModel.LocalizedBroadcastText;
            _CreateIdTextView.Text = _ViewModel.LocalizedHintText;
            _CancelButton.Text = _ViewModel.LocalizedCancel;
            _CreateButton.Text = _ViewModel.LocalizedCreate;

            _CancelButton.Click += ShowSideBar;
            _CreateButton.Click += CreateOmletID;
            return view;
        }

        /// <summary>
        /// This request code has the same value as AccountManagementFragment's create request and
        /// is used for the AddOmletIdActivity launch below.
        /// </summary>
        private const int RequestCreateOmletId = 24;

        public void CreateOmletID(object sender, EventArgs e)
        {
            Intent intent = new Intent(Activity, typeof(AddOmletIdActivity));
            StartActivityForResult(intent, RequestCreateOmletId);
        }

        /// <summary>
        /// Cancel goes through the activity's back handling, so it leaves this screen the same way
        /// the back key does.
        /// </summary>
        public void ShowSideBar(object sender, EventArgs e)
        {
            Activity.OnBackPressed();
        }

        public override void OnDestroyView()
        {
            // The button handlers are detached before the tracker releases the views, and the base
            // call comes last.
            _CancelButton.Click -= ShowSideBar;
            _CreateButton.Click -= CreateOmletID;
            _Tracker.OnDestroyView();
            base.OnDestroyView();
        }

        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();
        }

        public override void OnStop()
        {
            base.OnStop();
            _Tracker.OnStop();
        }

        #endregion
    }
}
