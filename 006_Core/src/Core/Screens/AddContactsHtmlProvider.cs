/*
 * Backs the add-contacts screen. Localized strings and a display flag feed the page, and the
 * bridged methods either forward a tap to the native binding or prompt for text and check it
 * before dispatching. Contact text is tried as an email address first and as a phone number
 * second. The first form that parses is dispatched as AddContactWithEmail or AddContactWithPhone,
 * and then the page's clearContact is invoked. ID entry goes through ValidateOmletId, which
 * dispatches AddOmletId only after the format check passes. Rejected input ends in an alert
 * dialog.
 */
using System;
using System.Text;
using System.Web;
using Core.AppModel;
using Core.Html;
using Core.Protocol;
using PhoneNumbers;
using Vernacular;
namespace Core.Screens
{
	public class AddContactsHtmlProvider : SimpleHtmlProvider<AddContactsHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			void AddContactWithEmail (string email);
			void AddContactWithPhone (string phone);
			void AddOmletId (string omletId);
			void ShowAddressBook();
			void ShowFacebook();
			void LinkAccounts();
		}
		
		/// <summary>
		/// Identity used for display, whose text properties HTML-encode the contact's name and
		/// principal so they can be placed into page markup.
		/// </summary>
		public class PendingContact : Identity 
		{
			public string DisplayName { get { return HttpUtility.HtmlEncode (Name); } }
			public string DisplayPrincipal {
				get { 
					if (Principal != null)
					{
						// Principal holds a JSON array of strings, and only its first entry is
						// read, split on ':' into a prefix and a value; for example a first entry
						// "fb:123" yields "Facebook", while "x:a&b" yields the encoded "a&amp;b".
						var principals = JsonUtils.DeserializeObject<string[]>(Principal);
						var parts = principals[0].Split(':');
						if (parts[0] == "fb" ){  return "Facebook"; }
						return HttpUtility.HtmlEncode (parts[1]);
					}
					// Shown when the identity has no principal at all.
					return "???"; 
				} 
			}
		}
		
		public AddContactsHtmlProvider(INativeBinding binding): base ("AddContacts")
		{
			Binding = new PlatformBinding<INativeBinding> (binding);
		}
		
		public override PlatformBinding<INativeBinding> Binding { get; set; }
		
		public override void WillShow()
		{
		}
		
		public override void WillHide()
		{
		}
		
		public bool HideFacebookOption { get ;  set ; }
		/// <summary>
		/// CSS display value for the Facebook option: "none" when HideFacebookOption is set,
		/// otherwise "block".
		/// </summary>
		public string DisplayFacebookOption { get { return HideFacebookOption ? "none" : "block" ; } }
		
		public string LocalizedInviteEmailPhone { get { return Catalog.GetString("Invite an email or phone number", null); } }
		public string LocalizedAddOmletId { get { return Catalog.GetString("Invite an Omlet ID", null); } }
		public string LocalizedFindFriendFacebook { get { return Catalog.GetString("Invite Facebook friends", "https://assets.example/translation/2014_June_V1/AddContactsHtmlProvider_200.jpg"); } }
		public string LocalizedFindFriendAddressBook { get { return Catalog.GetString("Invite address book friends", "https://assets.example/translation/2014_June_V1/AddContactsHtmlProvider_206.jpg"); } }
		public string LocalizedHelpFindMe { get { return Catalog.GetString("Help Friends Find Me", null); } }
		public string LocalizedPhoneEmail { get { return Catalog.GetString("Enter friend's email or phone...", null); } }
		
		public string LocalizedBadContact { get { return Catalog.GetString("Bad Contact", "Invalid phone number, email, or facebook account ; https://assets.example/translation/2014_June_V1/AddContactsHtmlProvider_236.jpg"); } }
		public string LocalizedBadContactReInputEmail { get { return Catalog.GetString("Please enter an email or phone number.", "https://assets.example/translation/2014_June_V1/AddContactsHtmlProvider_242.jpg"); } }
		
		public string LocalizedBadOmletId { get { return Catalog.GetString("Bad Omlet ID", "Invalid Omlet ID"); } }
		public string LocalizedBadOmletIdFirstWordReInput { get { return Catalog.GetString("Omlet ID must start with letter (a-z) or number (0-9)", "An error message that is shown when a user chooses an Omlet ID, if the first character is a special character."); } }
		public string LocalizedBadOmletIdReInput { get { return Catalog.GetString("Omlet ID must be 6-20 characters long. (letters a-z, numbers 0-9, dot, and underscore)", "An error message that is shown when a user chooses an Omlet ID, if it includes characters that are not allowed"); } }
		public string LocalizedOmletIdMsg_SomethingWrong { get { return Catalog.GetString("Something went wrong. Please try again later.", null); } }

		[DdxBridged]
		protected void Load()
		{
		}
		
		[DdxBridged]
		protected void LinkAccounts()
		{
			Binding.Dispatch(b=>b.LinkAccounts());
		}
		
		[DdxBridged]
		protected void ShowAddressBook()
		{
			Binding.Dispatch (binding => binding.ShowAddressBook ());
		}
		
		[DdxBridged]
		protected void PromptEmailPhone()
		{
			// The entered text reaches ValidateContact only when the entry task completed
			// normally, so a cancelled or faulted prompt does nothing; the continuation task is
			// handed to ExceptionSupport.DieOnException.
			ExceptionSupport.DieOnException (Binding.StringEntry (Catalog.GetString("Please enter an email or phone number.", null), "", true, TextInputType.Text).ContinueWith(t=>{
				if (!t.IsCanceled && !t.IsFaulted)
				{
					var name = t.Result;
					ValidateContact(name);
				}
			}));
		}
		
		[DdxBridged]
		protected void AddOmletId()
		{
			// Same flow as PromptEmailPhone, but the entered text goes to ValidateOmletId.
			ExceptionSupport.DieOnException (Binding.StringEntry (Catalog.GetString("Please enter an Omlet ID.", null), "", true, TextInputType.Text).ContinueWith(t=>{
				if (!t.IsCanceled && !t.IsFaulted)
				{
					var name = t.Result;
					ValidateOmletId(name);
				}
			}));
		}
		
		[DdxBridged]
		protected void ShowFacebook()
		{
			Binding.Dispatch (binding => binding.ShowFacebook ());
		}
		
		/// <summary>
		/// contactText must not be null, because it is trimmed first; whitespace-only text is
		/// rejected before any parsing.
		/// </summary>
		[DdxBridged]
		protected void ValidateContact(string contactText)
		{
			Binding.HideKeyboard();
			
			// test for blank contact text
			if (0 == contactText.Trim().Length)
			{
				Binding.AlertDialog(LocalizedBadContact, LocalizedBadContactReInputEmail);
				return;
			}
			
			// test if valid email address
			try
			{
				// ParseEmailAddress signals a non-email by throwing FormatException, which moves
				// control to the phone branch below; whatever it returns is lowercased before
				// dispatch.
				var principal = PlatformUtils.ParseEmailAddress(contactText);
			
				// dispatch a message to the datamodel
				Binding.Dispatch(b=>b.AddContactWithEmail(principal.ToLower()));
				
				// The field is cleared only after a successful dispatch, so rejected text stays in
				// place beside the alert.
				ToUi.Invoke (this, "clearContact");
			}
			catch (FormatException) 
			{ 
				// test if valid phone number
				if (PhoneNumbers.PhoneNumberUtil.IsViablePhoneNumber(contactText))
				{
					// IsViablePhoneNumber is only a pre-check; NormalizePhone can still throw, and
					// any exception from it ends in the same bad-contact alert.
					try
					{
						var normalized = RawIdentity.NormalizePhone(contactText);
						
						// dispatch a message to the datamodel
						Binding.Dispatch(b=>b.AddContactWithPhone(normalized));
						
						ToUi.Invoke (this, "clearContact");
						
					}
					catch(Exception){
						Binding.AlertDialog(LocalizedBadContact, LocalizedBadContactReInputEmail);
					}
				}
				else
				{
							Binding.AlertDialog(LocalizedBadContact, LocalizedBadContactReInputEmail);
				}
			}
		}
		
		/// <summary>
		/// ValidateOmletIdFormat either returns the value to use or throws. A FormatException's
		/// message is shown to the user as it is, while any other exception gets its type name
		/// written to the console and a generic message.
		/// </summary>
		[DdxBridged]
		protected void ValidateOmletId(string omletId)
		{
			Binding.HideKeyboard();
			try
			{
				omletId = RawIdentity.ValidateOmletIdFormat(omletId);
			}
			catch(FormatException e){
				Binding.AlertDialog(LocalizedBadOmletId, e.Message);
				return;
			}
			catch(Exception e){
				Console.WriteLine(e.GetType().FullName);
				Binding.AlertDialog(LocalizedBadOmletId, LocalizedOmletIdMsg_SomethingWrong);	
				return;
			}
			
			// Reached only after the format check, and the checked value is lowercased before
			// dispatch.
			Binding.Dispatch(b=>b.AddOmletId(omletId.ToLower()));
		}
	}
}
