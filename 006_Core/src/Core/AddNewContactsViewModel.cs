using System.Collections.Generic;
using Core.App;
using Core.Util;

namespace Core
{
	/// <summary>
	/// The recommended friends of the add-contacts screen: people with the app (or a pending
	/// invite) who are not shown in the contact list, most messaged first; reloaded whenever the
	/// identity set changes.
	/// </summary>
	public class AddNewContactsViewModel : ViewModelList<AddNewContactsViewModel.ContactItem>
	{
		public class ContactItem : AppModel.AppStorageContext.ContactItemParameters
		{
			public string DisplayName { get { return ContactName; } }

			public string DisplayPrincipal { get { return ContactPrincipal; } }
		}

		private LimitedActionRunner _Reloader;

		public AddNewContactsViewModel() : base(null)
		{
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += OnIdentityChanged;
			_Reloader = new LimitedActionRunner(80, Reload);
			_Reloader.Execute();
		}

		protected override void OnDetach()
		{
			AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= OnIdentityChanged;
			_Reloader.Dispose();
		}

		private void OnIdentityChanged(object sender, EventCoordinator.IdentityChangedEventArgs args)
		{
			_Reloader.Execute();
		}

		private void Reload()
		{
			List<ContactItem> items;
			lock (Shared.Storage)
			{
				items = Shared.Storage.App.GetUnfriendedContacts<ContactItem>();
			}
			Items = items;
		}
	}
}
