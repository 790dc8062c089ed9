/*
 * Drives the screen for adding one contact. The constructor reads the contact principal from the
 * native binding once, and CheckNoContactFound turns the _IsSelf and _Error flags into an alert
 * followed by closing the screen. The static AddNewContact performs the add and routes to the next
 * native screen. It builds its own PlatformBinding from the binding it is given, so it needs no
 * instance.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Core.AppModel;
using Core.Html;
using Core.Protocol;
using PhoneNumbers;
using Vernacular;

namespace Core.Screens
{
	public class AddNewContactHtmlProvider : SimpleHtmlProvider<AddNewContactHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			string ContactPrincipal();
			
			void ShowContactAdded(Identity identity);
			void ShowInviteContact(Identity identity);
			void FinishActivity();
		}
		
		public AddNewContactHtmlProvider(INativeBinding binding): base ("AddNewContact")
		{
			Binding = new PlatformBinding<INativeBinding> (binding);
			// Read once here, so later changes on the native side are not seen.
			ContactPrincipal = binding.ContactPrincipal();
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }
		
		public string ContactPrincipal { get; private set; }

		public override void WillShow()
		{
		}
		
		public override void WillHide()
		{
		}
		
		/// <summary>
		/// Checked in this order by CheckNoContactFound, so when both are true only the self-add
		/// alert is shown; neither is assigned in this class.
		/// </summary>
		public bool _IsSelf = false;
		public bool _Error = false;	
			
		[DdxBridged]
		protected void CheckNoContactFound()
		{
			
			// With neither flag set nothing is shown and the screen stays open; otherwise closing
			// waits for the alert task to finish.
			if (_IsSelf)
			{
				Binding.AlertDialog(Catalog.GetString("That's you!"), Catalog.GetString("You can't add yourself.", "https://assets.example/translation/2014_June_V1/AddNewContactHtmlProvider_67.jpg")).ContinueWith(t => FinishActivity());
			}
			else if (_Error)
			{
				Binding.AlertDialog(Catalog.GetString("Uh Oh"), Catalog.GetString("There was a problem trying to add that contact...")).ContinueWith(t => FinishActivity());
			}
		}
	
		/// <summary>
		/// Adds the person the screen was opened for as a contact, by email, else phone number,
		/// else Omlet ID, then shows what follows: the contact added when they have the app, the
		/// invite screen when they don't. A failed add is told, and the screen closes.
		/// </summary>
		public static async Task AddNewContact(INativeBinding binding, string name, string email, string phone, string omletId)
		{
			// Email wins over phone, and phone over the ID; for example, with both email and phone
			// non-null, the phone is ignored.
			RawIdentity raw;
			if (email != null)
				raw = RawIdentity.Create(email, RawIdentity.IdentityType.Email);
			else if (phone != null)
				raw = RawIdentity.Create(phone, RawIdentity.IdentityType.PhoneNumber);
			else
				raw = RawIdentity.Create(omletId, RawIdentity.IdentityType.OmletId);

			var platform = new PlatformBinding<INativeBinding>(binding);
			Identity identity = null;
			// A thrown add is logged and leaves identity null, so it joins the null-result path
			// below.
			try
			{
				identity = await ActionUtility.AddContactAsync(name, new IdentityApp(raw, ""), false, DisplayIdentityType.ExplicitShow);
			}
			catch (Exception e)
			{
				Logger.WriteLine("Adding a new contact failed: {0}", e);
			}
			if (identity == null)
			{
				// The alert is awaited, so FinishActivity is dispatched only after the alert task
				// completes.
				await platform.AlertDialog(Catalog.GetString("Uh Oh"), Catalog.GetString("There was a problem trying to add that contact..."));
				platform.Dispatch(b => b.FinishActivity());
			}
			else if (identity.HasApp)
			{
				platform.Dispatch(b => b.ShowContactAdded(identity));
			}
			else
			{
				platform.Dispatch(b => b.ShowInviteContact(identity));
			}
		}

		[DdxBridged]
		protected void FinishActivity()
		{
			Binding.Dispatch(b=>b.FinishActivity());
		}
	}
}
