/*
 * Lets the user edit a list of quick-reply strings shared with a wearable through the Wearable
 * Data API at the /quickreplies path. OnCreate connects a GoogleApiClient and hides the editor
 * behind a progress bar until OnConnected runs. On the first run, tracked by a shared-preference
 * key, OnConnected writes four default replies; otherwise it reads the data items back and looks
 * for that path. Both paths end in handleCallback(string), which builds the WearAdapter and shows
 * the editor. Edits live in the adapter's list and are serialized to JSON and pushed in OnStop; a
 * failed connection or missing data shows a toast and finishes the activity.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Android.Gms.Common.Data;
using Android.Gms.Wearable;
using Android.Runtime;
using System.Text;
using System.Collections.Generic;
using Android.Graphics;
using Android.Preferences;
using System.Collections;
using Core;

namespace App.Droid
{
	[Activity (Label = "@string/Profile", Icon = "@drawable/ab_up_icon")]			
	public class WearableEditorActivity : BaseSherlockActivity, Android.Gms.Common.Apis.IGoogleApiClientConnectionCallbacks, Android.Gms.Common.Apis.IGoogleApiClientOnConnectionFailedListener
	{
		public WearableEditorActivity ()
		{
		}

		const string FIRSTRUN = "firstrun";
		const string QUICKREPLIES_URI = "/quickreplies";
		const string TAG = "WearableEditor";

		ListView _TextList;
		EditText _AddNewEditText;
		WearAdapter _WearTextListAdapter;
		Button _AddButton;
		ProgressBar _LoadingWearConnection;
		RelativeLayout _MainLayout;
		/// <summary>
		/// Holds only the first-run flag, and only whether the key exists matters.
		/// </summary>
		ISharedPreferences _Preferences;

		IGoogleApiClient _GoogleApiClient;

		// Called when the activity is first created.
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.wear_editor_activity);

			_TextList = FindViewById<ListView>(Resource.Id.wearableTextList);
			_AddNewEditText = FindViewById<EditText>(Resource.Id.wearableTextEdit);
			_AddButton = FindViewById<Button>(Resource.Id.btn_add);
			_LoadingWearConnection = FindViewById<ProgressBar>(Resource.Id.wear_loading);
			_MainLayout = FindViewById<RelativeLayout>(Resource.Id.wear_main);

			_AddButton.Click += addNewClick;
			_TextList.ItemLongClick += OnListItemLongClick;
			_TextList.ItemClick += OnItemClick;

			_Preferences = PreferenceManager.GetDefaultSharedPreferences (this);

			// Restores text that was typed but not yet added, after a configuration change.
			if (bundle != null) {
				_AddNewEditText.Text = bundle.GetString ("saved_text");
			}

			_GoogleApiClient = new GoogleApiClientBuilder (this)
				.AddApi (WearableClass.Api)
				.AddConnectionCallbacks (this)
				.AddOnConnectionFailedListener (this)
				.Build ();

			_GoogleApiClient.Connect ();
			// The editor stays hidden until the stored list has loaded.
			_MainLayout.Visibility = ViewStates.Gone;
			_LoadingWearConnection.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Does nothing before the adapter exists, so stopping before the data loads doesn't push
		/// an empty list. Otherwise it writes the whole list as one JSON array at the fixed path,
		/// replacing the earlier data item.
		/// </summary>
		void Save() {
			if (_WearTextListAdapter == null) {
				return;
			}
			var items = _WearTextListAdapter.getItems ();
			var jsonData = Core.JsonUtils.SerializeObject (items);

			var request = PutDataRequest.Create (QUICKREPLIES_URI);
			// Written as UTF-8 here and read back with Encoding.Default.
			request.SetData (Encoding.UTF8.GetBytes (jsonData));

			WearableClass.DataApi.PutDataItem (_GoogleApiClient, request);
		}

		/// <summary>
		/// Tapping an entry moves it back into the text box for editing. The text is copied out and
		/// the entry is removed, so it has to be added again with the button.
		/// </summary>
		void OnItemClick(object sender, AdapterView.ItemClickEventArgs e) {
			_AddNewEditText.Text = _WearTextListAdapter[e.Position];
			_WearTextListAdapter.RemoveItem (e.Position);
		}
			
		/// <summary>
		/// The removal happens after the awaited dialog and uses the position captured when the
		/// long press occurred.
		/// </summary>
		async void OnListItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e) {
			var deleteResult = await PlatformTasks.ConfirmationDialog (this, Vernacular.Catalog.GetString ("Delete"), Vernacular.Catalog.GetString ("Are you sure you would like to delete this wear entry?"), "Cancel", "OK");
			if (deleteResult) {
				_WearTextListAdapter.RemoveItem (e.Position);
			}
		}

		/// <summary>
		/// Whitespace-only input is rejected with a toast. After an add, the list scrolls to Count,
		/// which is one past the last index and so shows the new entry.
		/// </summary>
		void addNewClick(object sender, EventArgs args) {
			var stringToAdd = _AddNewEditText.Text.ToString ();
			if (!String.IsNullOrWhiteSpace (stringToAdd)) {
				_WearTextListAdapter.Add (stringToAdd);
				_AddNewEditText.Text = string.Empty;
				_TextList.SmoothScrollToPosition (_WearTextListAdapter.Count);
			} else {
				PlatformTasks.Toast (this, Vernacular.Catalog.GetString("Please enter a message to add"), false);
			}
		}

		/// <summary>
		/// Saving on stop covers leaving the screen by back, home or another activity.
		/// </summary>
		protected override void OnStop ()
		{
			base.OnStop ();
			Save ();
		}

		protected override void OnSaveInstanceState (Bundle outState)
		{
			outState.PutString ("saved_text", _AddNewEditText.Text);
			base.OnSaveInstanceState (outState);
		}

		/// <summary>
		/// Adapts the Data API result callback to a .NET delegate. The buffer is frozen into a list
		/// before Close, so the items stay usable after the buffer is released, and the list is
		/// then passed to the delegate.
		/// </summary>
		class DataItemGetCallback : Java.Lang.Object, IResultCallback {
			Action<IList> MyResult;

			public DataItemGetCallback(Action<IList> gotCallback)
			{
				MyResult = gotCallback;
			}

			public void OnResult(Java.Lang.Object result) {
				var dataItems = result.JavaCast<DataItemBuffer> ();
				var items = FreezableUtils.FreezeIterable (dataItems);
				dataItems.Close ();
				MyResult (items);
			}
		}

		/// <summary>
		/// Uses the first item whose URI ends with the quick-replies path and decodes its bytes as
		/// text. An empty result, or no matching item, is handled as a connection failure, which
		/// ends the activity.
		/// </summary>
		void handleCallback(IList dataItemResultBuffer) {
			if (dataItemResultBuffer != null && dataItemResultBuffer.Count > 0) {
				var wasSuccessful = false;
				foreach (var item in dataItemResultBuffer) {
					var dataItem = ((Java.Lang.Object)item).JavaCast<IDataItem> ();
					if (dataItem.Uri.ToString ().EndsWith (QUICKREPLIES_URI)) {
						wasSuccessful = true;

						var value = Encoding.Default.GetString(dataItem.GetData());
						handleCallback (value);
						break;
					} 
				}
				if (!wasSuccessful) {
					OnConnectionFailed (null);
				}
			} else {
				OnConnectionFailed (null);
			}
		}

		/// <summary>
		/// Expects a JSON array of strings. The deserialized list becomes the adapter's backing
		/// list, so later edits change it in place and Save sends it as is.
		/// </summary>
		void handleCallback(string dataText){
			var quickReplies = Core.JsonUtils.DeserializeObject<List<string>> (dataText);
			_WearTextListAdapter = new WearAdapter (quickReplies, this);
			_TextList.Adapter = _WearTextListAdapter;
			_MainLayout.Visibility = ViewStates.Visible;
			_LoadingWearConnection.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Up navigation goes through back handling, so the same exit animation plays.
		/// </summary>
		public override bool NavigateUpTo (Intent upIntent)
		{
			OnBackPressed ();
			return true;
		}

		public override void OnBackPressed ()
		{
			OverridePendingTransition (Resource.Animation.fade_in, Resource.Animation.slide_down);
			base.OnBackPressed ();
		}

		/// <summary>
		/// On the first connection, the flag is stored before the defaults are pushed, so defaults
		/// are written once per preference store. The editor is filled from the same serialized
		/// string without waiting for the write.
		/// </summary>
		public void OnConnected (Bundle connectionHint)
		{
			Logger.WriteLine ("WearableEditor ConnectionHint: " + connectionHint);

			if (!_Preferences.Contains (FIRSTRUN)) {
				var editor = _Preferences.Edit ();
				editor.PutBoolean (FIRSTRUN, false);
				editor.Apply ();

				var req = PutDataRequest.Create (QUICKREPLIES_URI);

				List<string> defaultValues = new List<string> ();
				defaultValues.Add (Vernacular.Catalog.GetString ("On my way!"));
				defaultValues.Add (Vernacular.Catalog.GetString ("Call me!"));
				defaultValues.Add (Vernacular.Catalog.GetString ("I miss you!"));
				defaultValues.Add (Vernacular.Catalog.GetString ("Where are you?"));
				var serialized = Core.JsonUtils.SerializeObject (defaultValues);
				req.SetData (Encoding.UTF8.GetBytes (serialized));

				WearableClass.DataApi.PutDataItem (_GoogleApiClient, req);

				handleCallback (serialized);
			} else {
				WearableClass.DataApi.GetDataItems (_GoogleApiClient).
					SetResultCallback (new DataItemGetCallback (handleCallback));
			}

			Logger.WriteLine ("WearableEditor Google API CLient was connected");
		}

		public void OnConnectionSuspended (int cause)
		{
			Logger.WriteLine ("WearableEditor Connection to Google API client was suspended");
		}

		/// <summary>
		/// handleCallback also calls this with null when data is missing, so result is never read.
		/// </summary>
		public void OnConnectionFailed (ConnectionResult result)
		{
			PlatformTasks.Toast (this, Vernacular.Catalog.GetString ("Connection to wearable failed", "when you can't connect to wearable device"), false);
			Finish ();
		}

		/// <summary>
		/// Backs the list with a List&lt;string&gt; that it changes in place and hands out through
		/// getItems for saving. Item ids are simply positions.
		/// </summary>
		class WearAdapter : BaseAdapter<string>
		{
			List<string> _WearableTexts;
			Activity MyActivity;

			public WearAdapter(List<string> wearableTexts, Activity activity)
			{

				this._WearableTexts = wearableTexts;
				MyActivity = activity;
			}

			public override long GetItemId (int position)
			{
				return position;
			}

			public void SetItems(List<string> newItems) {
				_WearableTexts = newItems;
				NotifyDataSetChanged ();
			}

			public void Add(string stringToAdd) {
				_WearableTexts.Add (stringToAdd);
				NotifyDataSetChanged ();
			}

			public List<string> getItems() {
				return _WearableTexts;
			}

			public override string this[int position]
			{
				get { return _WearableTexts[position]; }
			}

			public override int Count
			{
				get { return _WearableTexts.Count; }
			}

			/// <summary>
			/// Removes by value, not by index. For ["Hi","Ok","Hi"], removing position 2 removes
			/// the "Hi" at index 0, because List.Remove deletes the first equal entry.
			/// </summary>
			public void RemoveItem(int position) {
				_WearableTexts.Remove((string)GetItem(position));
				NotifyDataSetChanged ();
			}

			/// <summary>
			/// A row is inflated only when no recycled view is given. Its TextView is cached in a
			/// ViewHolder stored in Tag, so reused rows skip FindViewById.
			/// </summary>
			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				var item = _WearableTexts [position];

				var view = convertView; // re-use an existing view, if one is available

				if (view == null)
				{
					view = MyActivity.LayoutInflater.Inflate (Resource.Layout.wear_text_item, null);
					var holder = new ViewHolder ();
					holder.wearableText = view.FindViewById<TextView>(Resource.Id.wearableText);
					view.Tag = holder;
				}

				var holder2 = (ViewHolder)view.Tag;
				holder2.wearableText.Text = item;

				return view;
			}

			class ViewHolder : Java.Lang.Object
			{
				public TextView wearableText; 
			}
		}


	}
}
