using System;
using System.Linq;
using System.Threading.Tasks;
using Core.Html;
using Vernacular;

namespace Core
{
    /// <summary>
    /// View model behind the screen an add-me link opens: who the link stands for, before the
    /// user adds them.
    /// </summary>
    public class PromptAddFriendViewModel : ViewModel
    {
        /// <summary>
        /// An add-me link and the name of the person it stands for.
        /// </summary>
        public class AddMeLink
        {
            public string Link;
            public string Name;
        }

        /// <summary>
        /// The picture of the person the last link read stands for.
        /// </summary>
        public byte[] CurrentProfileHash { get; private set; }

        public string LocalizedAddContact { get { return Catalog.GetString("Add Contact"); } }

        /// <summary>
        /// The person of an add-me link, from the profile the service keeps for the account the
        /// link names ("a"); null when the link names none or the service knows no such account.
        /// </summary>
        public async Task<AddMeLink> GetInfoTask(IContextProvider context, string link)
        {
            var account = CommonUtils.ParseQueryString(new Uri(link).Query).FirstOrDefault(p => p.Key == "a").Value;
            if (string.IsNullOrEmpty(account))
                return null;
            var profile = await GamesUtil.GetAccountProfile(account);
            if (profile == null)
                return null;
            CurrentProfileHash = profile.ProfileDecryptedHash;
            return new AddMeLink { Link = link, Name = profile.Name };
        }
    }
}
