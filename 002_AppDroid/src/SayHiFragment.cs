/*
 * Runs the say-hi dialog content: a list of contacts from a SayHiViewModel that the user can tick,
 * plus Not now and Say hi buttons. OnCreateView builds the views and registers them with an
 * OmletBitmapTracker. The tracker is started and stopped with the fragment and is told when the
 * view is destroyed. The contact list is bound through a SayHiItemAdapter with selection turned
 * on. Both buttons end by setting Result.Ok and finishing the activity, and Say hi first asks the
 * view model to create the chats.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;

using Thread = System.Threading.Thread;
using Handler = Android.OS.Handler;
using Message = Android.OS.Message;
using HashSet = System.Collections.Generic.HashSet<string>;
using Dictionary = System.Collections.Generic.Dictionary<string, object>;
using EventArgs = System.EventArgs;

namespace App.Droid
{
	public class SayHiFragment : ViewModelFragment
	{
        private SayHiItemAdapter        _SayHiItemAdapter;
        private SayHiViewModel          _ViewModel;

        private TextView                _SayHiTitle;
        private ListView                _SayHiListView;
        private Button                  _CancelButton;
        private Button                  _SayHiButton;

		private OmletBitmapTracker		_Tracker;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _ViewModel = new SayHiViewModel();
            RegisterViewModel(_ViewModel);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

		public override void OnStart()
		{
			base.OnStart();
			// _Tracker is created in OnCreateView, which the lifecycle runs before OnStart, so it
			// is already set here.
			_Tracker.OnStart();
		}

		public override void OnStop()
		{
			_Tracker.OnStop();
			base.OnStop();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
		                                  Bundle savedInstanceState)
		{
			// A new tracker is made for each view, so a tracker from an earlier view is not reused
			// after its OnDestroyView.
			_Tracker = new OmletBitmapTracker();

			View view = inflater.Inflate(Resource.Layout.omlet_sayhi_dialog_content, null);
			_SayHiListView = view.FindViewById<ListView>(Resource.Id.sayhi_contacts);
			_Tracker.RegisterDispose(view);
			_Tracker.RegisterDispose(_SayHiListView);

			_SayHiItemAdapter = new SayHiItemAdapter(_ViewModel.Contacts, _Tracker);
            _SayHiListView.Adapter = _SayHiItemAdapter;
            _SayHiItemAdapter.AllowsSelection = true;
			_SayHiListView.ItemClick += OnContactItemClick;

			_SayHiTitle = view.FindViewById<TextView>(Resource.Id.say_hi_title);
			_Tracker.RegisterDispose(_SayHiTitle);
			_SayHiTitle.Text = _ViewModel.LocalizedSayHiMessage;

			_CancelButton = view.FindViewById<Button>(Resource.Id.sayhi_cancel);
			_Tracker.RegisterDispose(_CancelButton);
			_CancelButton.Text = _ViewModel.LocalizedNotNow ;
			_CancelButton.Click += OnCancelButtonClick;

			_SayHiButton = view.FindViewById<Button>(Resource.Id.sayhi_send);
			_Tracker.RegisterDispose(_SayHiButton);
            _SayHiButton.Text = _ViewModel.LocalizedSayHi;
			_SayHiButton.Click += CreateSayHiChats;

			// Get metrics to set background sizing.
			DisplayMetrics metrics = Activity.Resources.DisplayMetrics;
			WindowManagerLayoutParams wmlp = Activity.Window.Attributes;
			// The dialog window is sized from the screen. On a 1080 x 1920 pixel display it
			// becomes 918 wide and 1536 high.
			wmlp.Height = (int)(metrics.HeightPixels * 0.8f);
			wmlp.Width = (int)(metrics.WidthPixels * 0.85f);
			Activity.Window.Attributes = wmlp;
            
			return view;
		}

		public override void OnDestroyView()
		{
			SayHiItemAdapter adapter = _SayHiItemAdapter;
			// The adapter is detached from the list before it is disposed, and the click handlers
			// are removed, so nothing reaches the disposed adapter or this fragment once the view
			// is gone.
			_SayHiListView.Adapter = null;
			adapter.Dispose();

			_SayHiListView.ItemClick -= OnContactItemClick;
			_CancelButton.Click -= OnCancelButtonClick;
			_SayHiButton.Click -= CreateSayHiChats;

			_Tracker.OnDestroyView();
			base.OnDestroyView();
		}

		private void OnContactItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
            SayHiContactItem contact = _ViewModel.Contacts.Items[e.Position];
			SayHiItemAdapter adapter = _SayHiItemAdapter;
			// Three states are flipped together: the adapter's selected-id set, the row's checkbox
			// for immediate feedback, and the contact's Selected flag. The next GetView for the
			// row then sets the checkbox from the adapter's set.
			adapter.ToggleSelectionByIndex(e.Position);
			CheckBox checkBox = ((SayHiItemAdapter.ViewHolder)e.View.Tag).CheckBox;
			checkBox.Checked = !checkBox.Checked;
            contact.Selected = !contact.Selected;
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			// Cancel sayhi.
			Activity.SetResult(Result.Ok);
			Activity.Finish();
		}

		private void CreateSayHiChats(object sender, EventArgs e)
		{
			_ViewModel.CreateSayHiChats(this);
			// Closing reuses the cancel path, so sending and cancelling both finish with
			// Result.Ok.
			OnCancelButtonClick(sender, e);
		}
    }
}
