/*
 * Supplies the localized text for the screen where a user picks an Omlet ID, looking each string
 * up through Catalog every time a property is read. It also defines OmletIdResult, which pairs a
 * success flag with a message to show.
 */
using Core;
using Core.Html;
using Core.Protocol;
using Vernacular;
using Identity = Core.Protocol.YJIdentity;

namespace App.Droid
{
    public partial class AddOmletIdViewModel : ViewModel
    {
        /// <summary>
        /// In the two-argument GetString calls, the second argument is a note for translators that
        /// describes where the text appears. It is not shown to the user.
        /// </summary>
        public string LocalizedOmletIdMsg_Invalid { get { return Catalog.GetString ("Omlet ID must be 6-20 characters long. (letters a-z, numbers 0-9, dot, and underscore)", "An error message that is shown when a user chooses an Omlet ID, if it includes characters that are not allowed"); } }
        public string LocalizedOmletIdHeader { get { return Catalog.GetString ("Pick Omlet ID"); } }
        public string LocalizedInputOmletIdMessage {  get { var omletIdFirstMsg = Catalog.GetString("Your Omlet ID is the easiest way for your friends to find you on Omlet. Share it with people that want to add you on Omlet."); return Catalog.GetString("Use your Omlet ID to join nearby chats without disclosing your email or phone number. Your friends can add you as a contact by Omlet ID."); } }
        public string LocalizedOmletIdLabel { get { return Catalog.GetString("Omlet ID"); } }
        public string LocalizedConfirmInput { get { return Catalog.GetString("OK"); } }
        public string LocalizedCancelInput { get { return Catalog.GetString("Cancel"); } }
        /// <summary>
        /// The placeholder shows the same 6-20 length range stated in the invalid-ID message above,
        /// so the two strings should be changed together.
        /// </summary>
        public string LocalizedInputPlaceholder { get {return Catalog.GetString("6-20 characters");} }
        public string LocalizedOmletIdMsg_AlreadyHave { get { return Catalog.GetString ("You already have Omlet ID!"); } }
        public string LocalizedOmletIdMsg_Exist { get { return Catalog.GetString ("Omlet ID is already taken, please try another."); } }
        public string LocalizedOmletIdMsg_SomethingWrong { get { return Catalog.GetString ("Something went wrong. Please try again later."); } }
        public string LocalizedBadOmletId { get { return Catalog.GetString ("Bad Omlet ID", "Invalid Omlet ID"); } }
        public string LocalizedOmletIdMsg_FirstWordInvalid { get { return Catalog.GetString ("Omlet ID must start with letter (a-z) or number (0-9)", "An error message that is shown when a user chooses an Omlet ID, if the first character is a special character."); } }
        public string LocalizedUpdateAccount { get { return Catalog.GetString ("Updating identities...", "update user's accounts"); } }

        public AddOmletIdViewModel () : base()
        {
        }

        /// <summary>
        /// Holds the outcome of an Omlet ID attempt. IsSuccess tells which kind of outcome it is,
        /// and Msg holds text to display, such as one of the localized messages above. Both
        /// properties have public setters, so a result can be changed after it is built.
        /// </summary>
        public class OmletIdResult
        {
            public OmletIdResult (bool isSuccess, string msg)
            {
                IsSuccess = isSuccess;
                Msg = msg ;
            }
            public bool IsSuccess {get;set;}
            public string Msg {get;set;}
        }
    }
}
