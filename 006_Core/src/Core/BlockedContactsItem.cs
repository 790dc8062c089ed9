/*
 * Blocked-contact row whose DisplayName and DisplayPrincipal return their own backing values when
 * set, and otherwise fall back to the inherited ContactName and ContactPrincipal.
 */
using Core.Model;
using static Core.AppModel.AppStorageContext;

namespace Core
{
    public class BlockedContactsItem : ContactItemParameters
    {
        private string _DisplayPrincipal;
        private string _DisplayName;

        public BlockedContactsItem()
        {
        }

        public string DisplayName
        {
            get { return _DisplayName ?? ContactName; }
        }

        public string DisplayPrincipal
        {
            get { return _DisplayPrincipal ?? ContactPrincipal; }
        }
    }
}
