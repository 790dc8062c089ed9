/*
 * Wraps a ready-made list of nearby item containers as a list view model, passing null to the base
 * and assigning Items directly.
 */
using System.Collections.Generic;
using Core.Model;

namespace Core
{
    public class HotspotClusterViewModel : ViewModelList<Gartevia.LDNearbyItemContainer>
    {
        private readonly bool _IgnoreJoined;
        public HotspotClusterViewModel(List<Gartevia.LDNearbyItemContainer> nearbyFeeds, bool ignoreJoined = false)
            : base(null)
        {
            this.Items = nearbyFeeds;
            this._IgnoreJoined = ignoreJoined;
        }        
        public string LocalizedFeedCount{
            // For example, three items give "3 chats".
            get { return Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} chats"), Items.Count.ToString()); }
        }
    }
}
