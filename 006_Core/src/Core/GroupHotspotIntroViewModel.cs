/*
 * Holds the localized text for an intro screen about nearby chats and about needing an ID before
 * using them, each string fetched from the Vernacular catalog on every read. It keeps no state and
 * has no behaviour beyond these getters.
 */
using System.Text;
using Core.Model;
using Gartevia;
using Core.Messaging;

namespace Core
{
    public class GroupHotspotIntroViewModel : ViewModel
    {
        public GroupHotspotIntroViewModel() : base()
        {
        }
        
        public string LocalizedBroadcastTitle{
            get { return Vernacular.Catalog.GetString("Make friends nearby!"); }
        }
        public string LocalizedBroadcastText{
            get { return Vernacular.Catalog.GetString("Nearby chats are the easiest way to connect with the people around you. See the chats that people have broadcasted near you, or start your own."); }
        }
        public string LocalizedMoreIntroTitle{
            get { return Vernacular.Catalog.GetString("Why Elvora ID?"); }
        }
        public string LocalizedMoreIntroText{
            get { return Vernacular.Catalog.GetString("Use your Elvora ID to join nearby chats without sharing your email or phone number. With Elvora ID, your friends can also add you to their contact."); }
        }
        public string LocalizedHintText{
            get { return Vernacular.Catalog.GetString("You need to create an Elvora ID to use this feature."); }
        }
        public string LocalizedHintText2{
            // The asterisk is added outside the catalog lookup, so it is the same in every
            // language and never part of the translated text.
            get { return "*" + Vernacular.Catalog.GetString("You can only set your Elvora ID once."); }
        }
        public string LocalizedCreate{
            get { return Vernacular.Catalog.GetString("Create"); }
        }
        public string LocalizedCancel{
            get { return Vernacular.Catalog.GetString("Cancel"); }
        }
    }
}
