/*
 * Supplies the localized text for a screen where the user picks an Omlet ID, along with a small
 * result type pairing a success flag with a message. Each property calls
 * Vernacular.Catalog.GetString every time it is read, so nothing is cached and no state is kept.
 */
using Gartevia;
using Core.Html;
using Core.Messaging;
using Core.Model;

namespace Core
{
	public class AddOmletIdViewModel : ViewModel
	{
		public AddOmletIdViewModel ()
		{
		}

		/// <summary>
		/// The message states the allowed length and character set, but nothing in this class
		/// checks an ID against it.
		/// </summary>
		public string LocalizedOmletIdMsg_Invalid {
			get {
				// The second argument is a translator note that gives context, not text shown to
				// the user.
				return Vernacular.Catalog.GetString ("Omlet ID must be 6-20 characters long. (letters a-z, numbers 0-9, dot, and underscore)",
					"An error message that is shown when a user chooses an Omlet ID, if it includes characters that are not allowed");				
			}
		}
		/// <summary>
		/// Carries the outcome of an ID attempt together with the message to show. Both properties
		/// stay settable after construction.
		/// </summary>
		public class OmletIdResult
		{
			public OmletIdResult(bool isSuccess, string msg){
				IsSuccess = isSuccess;
				Msg = msg;
			}
			public bool IsSuccess { get; set; }
			public string Msg{ get; set; }
		}

		public string LocalizedOmletIdHeader => Vernacular.Catalog.GetString ("Pick Omlet ID");
		public string LocalizedInputOmletIdMessage {
			get {
				var string1 = Vernacular.Catalog.GetString ("Your Omlet ID is the easiest way for your friends to find you on Omlet. Share it with people that want to add you on Omlet.");
				var string2 = Vernacular.Catalog.GetString ("Use your Omlet ID to join nearby chats without disclosing your email or phone number. Your friends can add you as a contact by Omlet ID.");
				return string2;
			}
		}
		public string LocalizedOmletIdLabel => Vernacular.Catalog.GetString ("Omlet ID");

		public string LocalizedConfirmInput => Vernacular.Catalog.GetString ("OK");

		public string LocalizedCancelInput => Vernacular.Catalog.GetString ("Cancel");

		public string LocalizedInputPlaceholder => Vernacular.Catalog.GetString ("6-20 characters");

		public string LocalizedOmletIdMsg_AlreadyHave => Vernacular.Catalog.GetString ("You already have Omlet ID!");

		public string LocalizedOmletIdMsg_Exist => Vernacular.Catalog.GetString ("Omlet ID is already taken, please try another.");

		public string LocalizedOmletIdMsg_SomethingWrong => Vernacular.Catalog.GetString ("Something went wrong. Please try again later.");

		/// <summary>
		/// Here the second argument is a short context note that helps translators tell this string
		/// apart from others.
		/// </summary>
		public string LocalizedBadOmletId => Vernacular.Catalog.GetString ("Bad Omlet ID", "Invalid Omlet ID");

		public string LocalizedUpdateAccount => Vernacular.Catalog.GetString (
			"Updating identities...", "update user's accounts");

	}
}
