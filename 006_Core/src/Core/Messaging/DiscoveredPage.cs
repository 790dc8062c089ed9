using Core.QuadeliaModel;

namespace Core.Messaging
{
    /// <summary>
    /// A page of a feed learned of outside a batch, waiting for the message processor to record
    /// it (with the identity state that came with it, if any) in its next batch.
    /// </summary>
    public class DiscoveredPage
    {
        public string PageKey;
        public string FeedKey;
        public string Identity;
        public long Priority;
        public MIdentityState IdentityState;
    }
}
