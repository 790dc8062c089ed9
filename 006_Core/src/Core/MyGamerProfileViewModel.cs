/*
 * Gives the UI the signed-in user's profile. The name and thumbnail hash are read from the app's
 * default identity under the storage lock, and the heading labels come from the localization
 * catalog.
 */
using Vernacular;
using Core.Model;

namespace Core
{
    public class MyGamerProfileViewModel : ViewModel
    {
        long _winCount;

        public MyGamerProfileViewModel()
        {
        }

        public long WinCount
        {
            set
            {
                _winCount = value;
            }
        }

        public byte[] ThumbnailHash
        {
            get
            {
                // Nothing is cached, so each get takes the storage lock and returns the current
                // default identity's value.
                return App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.ThumbnailHash);
            }
        }

        public string Name
        {
            get
            {
                return App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.Name);
            }
        }

        public string LocalizedBestScore
        {
            get
            {
                // The second argument is context for translators and is not shown to the user.
                return Catalog.GetString("BEST SCORES", "best score for each game ; https://translations.example/translation/2015_August_V1/Games/MyGamerProfileViewModel_LocalizedBestScore.png");
            }
        }

        public string LocalizedRecord
        {
            get
            {
                return Catalog.GetString("RECORD", "game record (win/tie/loss) ; https://translations.example/translation/2015_August_V1/Games/MyGamerProfileViewModel_LocalizedRecord.png");
            }
        }
    }
}
