using System;

#if __ANDROID__
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.AppModel;
using Core.Html;
using System.Diagnostics;
using System.Dynamic;
using Android.OS;
using System.Linq;
using Core.Screens;
using Core;

namespace App.Droid
{

	[Activity(Label = "@string/AddressBook", Icon = "@drawable/ab_up_icon")]
	public class AddressBookContactsActivity : BaseSherlockHtmlProviderActivity, Core.Screens.AddressBookContactsHtmlProvider.INativeBinding, Core.Html.IContextProvider
	{

		public static string PARAMETER_INTRO_FLOW = "invites.intro";


		public AddressBookContactsActivity()
		{
		}

		public Core.Screens.AddressBookContactsHtmlProvider Provider { get; private set; }

		private bool _AllowSend;

	
		private bool _IntroFlow;



		#region Activity

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Provider = new AddressBookContactsHtmlProvider(this);

			var webview = new BenchWebView(this) { Screen = Provider };

			var intent = this.Intent;

			_IntroFlow = intent.GetBooleanExtra(AddressBookContactsActivity.PARAMETER_INTRO_FLOW, false);
			_AllowSend = false;

			RegisterWebView(webview);

			SetContentView(webview);

			if (_IntroFlow)
			{
				SupportActionBar.SetDisplayHomeAsUpEnabled(false);
				SupportActionBar.SetDisplayShowHomeEnabled(false);
				SupportActionBar.SetHomeButtonEnabled(false);
				SupportActionBar.Title = Vernacular.Catalog.GetString("Invite Friends", "https://screenshots.example/translation/2014_June_V1/AddressBookContactsActivity_45.jpg");
			}

		}	

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.addressbook, menu);
			return base.OnCreateOptionsMenu(menu);    
		}

		public override bool OnPrepareOptionsMenu(IMenu menu) {

			if (_IntroFlow) {
				menu.GetItem(0).SetIcon((Android.Graphics.Drawables.Drawable) null);
			}
			menu.GetItem(0).SetEnabled(
				_AllowSend || _IntroFlow
			);
			if (_IntroFlow && ! _AllowSend) {
				menu.GetItem(0).SetTitle(Vernacular.Catalog.GetString("Skip", "https://screenshots.example/translation/2014_June_V1/AddressBookContactsActivity_63.jpg"));
			} else {
				menu.GetItem(0).SetTitle(String.Format("{0} ({1})", Vernacular.Catalog.GetString("Invite"), Provider._InviteCount));
			}
			return base.OnPrepareOptionsMenu(menu);

		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					if (_IntroFlow) {
						return true;
					}
					if (_AllowSend) {
						ExceptionSupport.DieOnException(PlatformTasks.ConfirmationDialog(
							this,
							Vernacular.Catalog.GetString("Invite Friends"),
							Vernacular.Catalog.GetString("Invite selected friends?"),
							Vernacular.Catalog.GetString("Skip"),
							Vernacular.Catalog.GetString("Invite")
						).ContinueWith( t => {
							if (!t.IsCanceled && t.Result) { // invite
								var task = InviteTask();
								ExceptionSupport.DieOnException(task.ContinueWith( t1 => {
									var msg = Vernacular.Catalog.Format(Vernacular.Catalog.GetPluralString("{0} friend invited","{0} friends invited",Provider._InviteCount,"{0} number of friends you just invited. The different boxes are for the different singular and plural forms."),Provider._InviteCount);
									PlatformTasks.Toast(this, msg, false);
									GoBack();
								}));
							} else {
								GoBack();
							}
						}));
						return true;
					}
					GoBack();
		            return true;

				case Resource.Id.action_invite:
					if (_IntroFlow && ! _AllowSend) {
						ExceptionSupport.DieOnException(PlatformTasks.ConfirmationDialog(
							this,
							Vernacular.Catalog.GetString("Are you sure?", "Confirmation to skip adding and inviting friends to Omlet during sign-up; https://screenshots.example/translation/2014_June_V1/AddressBookContactsActivity_87.jpg"),
							Vernacular.Catalog.GetString("Omlet is more fun with friends.", "https://screenshots.example/translation/2014_June_V1/AddressBookContactsActivity_88.jpg"),
							Vernacular.Catalog.GetString("Cancel"),
							Vernacular.Catalog.GetString("Skip")
						).ContinueWith( t => {
							if (!t.IsCanceled && t.Result) {
								if (_IntroFlow) {
									GA.TrackEvent(GA.Category.INVITES, 
										GA.Action.SKIP_SIGNUPCONTACTS);
								}
								StartActivity(OmletApp.GetHomeActivityType(this));
								Finish();
								OverridePendingTransition(Resource.Animation.enter_from_left, Resource.Animation.exit_to_right);
							}
						}));
						return true;
					}
					var task = InviteTask();
					ExceptionSupport.DieOnException(task.ContinueWith( t => {
						var msg = Vernacular.Catalog.Format(Vernacular.Catalog.GetPluralString("{0} friend invited","{0} friends invited",Provider._InviteCount),Provider._InviteCount);
						PlatformTasks.Toast(this, msg, false);
						if (_IntroFlow) {
							StartActivity(OmletApp.GetHomeActivityType(this));
							Finish();
							OverridePendingTransition(Resource.Animation.enter_from_left, Resource.Animation.exit_to_right);
						} else {
							Finish();
							OverridePendingTransition(Resource.Animation.enter_from_left, Resource.Animation.exit_to_right);
						}
					}));
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		private Task InviteTask() {
			return OSMTask.Factory.StartNew(async () => {
				var progressTask = PlatformTasks.ProgressDialog(this,"",Vernacular.Catalog.GetString("Inviting friends to Omlet"));
				var contacts = new Dictionary<IdentityApp, string>();
				foreach (var contact in Provider._Suggested) {
					if (contact.Invite) {
						var id = new IdentityApp(contact.Raw,string.Empty); 
						contacts[id] = contact.Name;
					}
				}
				foreach (var contact in Provider._Contacts) {
					if (contact.Invite) {
						var id = new IdentityApp(contact.Raw,string.Empty); 
						contacts[id] = contact.Name;
					}
				}
				if (progressTask.Task.IsCanceled) {
					GA.TrackEvent(GA.Category.INVITES, 
						GA.Action.SKIP_SIGNUPCONTACTS);
					return;
				}
				if (_IntroFlow) {
					GA.TrackEvent(GA.Category.INVITES, 
						GA.Action.INVITE_IN_SIGNUPCONTACTS, 
						null,
						contacts.Count);
				}
				foreach (var net in contacts) {
					GA.TrackEvent(
						GA.Category.IDENTITIES,  
						GA.Action.INVITE_FRIEND);
				}
				await ActionUtility.AddContactsAsync(contacts, true, DisplayIdentityType.ImportFriendsInvite);
				progressTask.TrySetResult(true);
			}).Unwrap();
		}

		public override void OnBackPressed()
		{
			if (!_IntroFlow && _AllowSend) {
				ExceptionSupport.DieOnException(PlatformTasks.ConfirmationDialog(
					this,
					Vernacular.Catalog.GetString("Invite Friends"),
					Vernacular.Catalog.GetString("Invite selected friends?"),
					Vernacular.Catalog.GetString("Skip"),
					Vernacular.Catalog.GetString("Invite")
				).ContinueWith( t => {
					if (!t.IsCanceled && t.Result) { // invite
						var task = InviteTask();
						ExceptionSupport.DieOnException(task.ContinueWith( t1 => {
							var msg = Vernacular.Catalog.Format(Vernacular.Catalog.GetPluralString("{0} friend invited","{0} friends invited",Provider._InviteCount),Provider._InviteCount);
							PlatformTasks.Toast(this, msg, false);
							GoBack();
						}));
                    } else {
                         GoBack();
                    }
				}));
			} else {
		        GoBack();
			}
		}

		private void GoBack() {
			Finish();
	        OverridePendingTransition(Resource.Animation.enter_from_left, Resource.Animation.exit_to_right);
		}

		public void AddContactWithEmail(string email) {
			var intent = new Intent(this, typeof(AddNewContactActivity));
			intent.PutExtra("AddNewContact.Email", email);
			StartActivity(intent);
		}

		public void AddContactWithPhone(string phone) {
			var intent = new Intent(this, typeof(AddNewContactActivity));
			intent.PutExtra("AddNewContact.Phone", phone);
			StartActivity(intent);
		}

		public void ShowSend(bool allowSend) {
			this._AllowSend = allowSend;
			SupportInvalidateOptionsMenu();
		}
		#endregion

	}
}
#endif
