/*
 * Serves the user's own profile screen. It reads the default identity from shared storage, opens a
 * name prompt whose result it discards, passes logout on to SettingsViewModel, and supplies the
 * screen's localized labels.
 */
using System;
using System.Threading.Tasks;
using Core.Html;
using Vernacular;

namespace Core
{
    /// <summary>
    /// View model behind the user's own profile screen: the side menu's name, Omlet ID and update
    /// handling, the user's identity, the screen's labels and the settings' logout.
    /// </summary>
    public class PersonalProfileViewModel : SidebarViewModel
    {
        public PersonalProfileViewModel()
        {
        }

        public Model.Identity Identity
        {
            // Read inside the storage lock on every get, so each call returns whatever the store
            // holds at that moment.
            get { return App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity); }
        }

        public void ChooseProfileName(IContextProvider ctx)
        {
            // Passes a callback that ignores the chosen name, so any handling of that name is left
            // to the inherited overload.
            ChooseProfileName(ctx, name => { });
        }

        public Task LogOut(IContextProvider ctx, Action completeLogout)
        {
            // A new SettingsViewModel is created on each call only to run its logout; the returned
            // task is that logout's task.
            return new SettingsViewModel().LogOut(ctx, completeLogout);
        }

        public string LocalizedName { get { return Catalog.GetString("Name"); } }

        public string LocalizedOmletId { get { return Catalog.GetString("Omlet ID"); } }

        public string LocalizedOmletIdFlavorText { get { return Catalog.GetString("Your Omlet ID is the easiest way for your friends to find you on Omlet."); } }

        public string LocalizedTapToSetOmletId { get { return Catalog.GetString("Tap to set your Omlet ID"); } }

        public string LocalizedQRCode { get { return Catalog.GetString("My QR Code"); } }

        public string LocalizedAccounts { get { return Catalog.GetString("Connected accounts"); } }

        public string LocalizedAccountsFlavorText { get { return Catalog.GetString("Friends find you on Omlet by the accounts you connect."); } }

        public string LocalizedLogout { get { return Catalog.GetString("Log out"); } }
    }
}
