/*
 * Declares an activity whose OnCreate looks up a fixed list of UI texts through
 * Vernacular.Catalog.GetString and discards every result. The activity never sets content or
 * finishes. The calls therefore matter only as GetString call sites listing these texts, plus
 * whatever the catalog does on lookup.
 */
using Android.App;
using Android.OS;
using System.Linq;
using Core.Model;
using Core;
using Android.Content;
using Android.Media;
using ZXing.Mobile;
using Android.Locations;

namespace App.Droid
{
    /// <summary>
    /// With no intent filter declared, this activity is reached only through an explicit intent.
    /// </summary>
    [Activity(Label = "TranslationOnly")]
    public class TranslationOnly :Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Runs the normal activity setup before the lookups.
            base.OnCreate(bundle);

            // Short menu and screen labels. Only the lookup happens; nothing is shown.
            Vernacular.Catalog.GetString ("Send");
            Vernacular.Catalog.GetString ("SMS");
            Vernacular.Catalog.GetString ("Omlet Chat");
            Vernacular.Catalog.GetString ("Omlet Editor");
            Vernacular.Catalog.GetString ("Settings");
            Vernacular.Catalog.GetString ("Stickers");
            // The second argument, where given, is passed to GetString along with the text.
            Vernacular.Catalog.GetString ("Sticker Store",
                "https://translations.example/translation/2014_June_V1/Strings_10.jpg");
            Vernacular.Catalog.GetString ("SMS Settings");
            Vernacular.Catalog.GetString ("Omlet MMS");
            Vernacular.Catalog.GetString ("Omlet Data");
            Vernacular.Catalog.GetString ("Omlet Network");
            Vernacular.Catalog.GetString ("Notifications");
            Vernacular.Catalog.GetString ("Go");
            // The trailing dots are part of the text, so they are looked up as written.
            Vernacular.Catalog.GetString ("Retrieving Location...");
            Vernacular.Catalog.GetString ("Apps");
            Vernacular.Catalog.GetString ("Share with...");
            Vernacular.Catalog.GetString ("Done");
            Vernacular.Catalog.GetString ("Identities");
            Vernacular.Catalog.GetString ("Add contacts");
            // Contact management labels. Several carry the extra second argument as well.
            Vernacular.Catalog.GetString ("Add chat member",
                "https://translations.example/translation/2014_June_V1/Strings_23.jpg");
            Vernacular.Catalog.GetString ("Add new contact",
                "https://translations.example/translation/2014_June_V1/Strings_24.jpg");
            Vernacular.Catalog.GetString ("Address Book",
                "https://translations.example/translation/2014_June_V1/Strings_25.jpg");
            Vernacular.Catalog.GetString ("Blocked contacts",
                "https://translations.example/translation/2014_June_V1/Strings_26.jpg");
            // The same text BroadcastSettingMenuActivity uses for its Title.
            Vernacular.Catalog.GetString ("Dialog");
            Vernacular.Catalog.GetString ("Delete Group");
            Vernacular.Catalog.GetString ("Add From Directory");
            Vernacular.Catalog.GetString ("Choose a Sticker",
                "https://translations.example/translation/2014_June_V1/Strings_30.jpg");
            // Picture editing and sign-up screen labels follow. The confirm and sign-up pairs each
            // carry a second argument.
            Vernacular.Catalog.GetString ("Edit Picture");
            Vernacular.Catalog.GetString ("Confirm Email",
                "https://translations.example/translation/2014_June_V1/Strings_32.jpg");
            Vernacular.Catalog.GetString ("Email Sign Up",
                "https://translations.example/translation/2014_June_V1/Strings_33.jpg");
            Vernacular.Catalog.GetString ("Facebook");
            Vernacular.Catalog.GetString ("Conversation");
            Vernacular.Catalog.GetString ("Omlet");
            Vernacular.Catalog.GetString ("Let's get you started",
                "https://translations.example/translation/2014_June_V1/Strings_37.jpg");
            Vernacular.Catalog.GetString ("Sign Up",
                "https://translations.example/translation/2014_June_V1/Strings_38.jpg");
            Vernacular.Catalog.GetString ("Gif Viewer");
            Vernacular.Catalog.GetString ("Chats Nearby");
            Vernacular.Catalog.GetString ("More Apps");
            Vernacular.Catalog.GetString ("Confirm Phone",
                "https://translations.example/translation/2014_June_V1/Strings_42.jpg");
            Vernacular.Catalog.GetString ("Phone Sign Up",
                "https://translations.example/translation/2014_June_V1/Strings_43.jpg");
            Vernacular.Catalog.GetString ("Profile");
            Vernacular.Catalog.GetString ("Chats");
            // "Settings" appears a second time. The repeat adds only another identical lookup.
            Vernacular.Catalog.GetString ("Settings");
            // Navigation labels follow.
            Vernacular.Catalog.GetString ("Gallery");
            Vernacular.Catalog.GetString ("App");
            Vernacular.Catalog.GetString ("What's up?",
                "https://translations.example/translation/2014_June_V1/Strings_50.jpg");
            Vernacular.Catalog.GetString ("Cloud storage");
            Vernacular.Catalog.GetString ("Favorites");
            Vernacular.Catalog.GetString ("New Chat",
                "https://translations.example/translation/2014_June_V1/Strings_53.jpg");
            Vernacular.Catalog.GetString ("Details",
                "https://translations.example/translation/2014_June_V1/Strings_54.jpg");
            Vernacular.Catalog.GetString ("New Hotspot",
                "https://translations.example/translation/2014_June_V1/Strings_55.jpg");
            Vernacular.Catalog.GetString ("Show as list");
            Vernacular.Catalog.GetString ("Save");
            Vernacular.Catalog.GetString ("Share");
            Vernacular.Catalog.GetString ("Next");
            Vernacular.Catalog.GetString ("Where are you?",
                "https://translations.example/translation/2014_June_V1/Strings_61.jpg");
            Vernacular.Catalog.GetString ("Import Chat Data");
            Vernacular.Catalog.GetString ("Make a sticker");
            // In this call and the "Or" call below, the second argument is a plain-language note
            // about how the text is meant.
            Vernacular.Catalog.GetString ("PicSay", "PicSay is the name of a third party photo editor App");
            Vernacular.Catalog.GetString ("Add to chat");
            Vernacular.Catalog.GetString ("Move");
            Vernacular.Catalog.GetString ("Zoom in/out");
            Vernacular.Catalog.GetString ("Access chat data");
            Vernacular.Catalog.GetString ("Read and write to your conversations");
            Vernacular.Catalog.GetString ("Google");
            Vernacular.Catalog.GetString ("Or", "As in do you want 'option A' or 'option B'?");
            Vernacular.Catalog.GetString ("Add friend");
            Vernacular.Catalog.GetString ("User not found.");
            // The labels from here on come mostly in state pairs such as Add/Added,
            // Invite/Invited, Hide/Show in contacts, and Block/Unblock, one for each state of a
            // toggle.
            Vernacular.Catalog.GetString ("OK");
            Vernacular.Catalog.GetString ("Add");
            Vernacular.Catalog.GetString ("Added");
            Vernacular.Catalog.GetString ("Invite");
            Vernacular.Catalog.GetString ("Invited");
            Vernacular.Catalog.GetString ("Hide in contacts");
            Vernacular.Catalog.GetString ("Show in contacts");
            Vernacular.Catalog.GetString ("Block");
            Vernacular.Catalog.GetString ("Unblock");
            // Labels for contact pickers, favorites and message entry follow.
            Vernacular.Catalog.GetString ("Report this person");
            Vernacular.Catalog.GetString ("Connect");
            Vernacular.Catalog.GetString ("Choose a contact");
            Vernacular.Catalog.GetString ("Choose a group");
            Vernacular.Catalog.GetString ("Find your friends");
            Vernacular.Catalog.GetString ("Favorite");
            Vernacular.Catalog.GetString ("Remove from favorites");
            // This is the last lookup, and the method then ends without any further step.
            Vernacular.Catalog.GetString ("Add a message");
        }
    }
}
