using Core.QuadeliaModel;

namespace Core.Messaging
{
    /// <summary>
    /// The page consumer of the Yeouiju client. Only its feed-state repair is called: the client
    /// that created consumers (YeouijuClient) is not in the build.
    /// </summary>
    public class YeouijuMessageConsumer
    {
        /// <summary>
        /// Creates whichever of the feed row and the feed's sync state is missing for the key.
        /// </summary>
        public static void EnsureFeedAndState(YeouijuStorageContext storage, string feedKey)
        {
            if (storage.GetObjectByKey<AppModel.Feed>(feedKey) == null)
                storage.InsertObject(new AppModel.Feed { Identifier = feedKey, Expired = true });
            if (storage.GetObjectByKey<MFeedState>(feedKey) == null)
            {
                var state = new MFeedState { Key = feedKey };
                state.SetupSync();
                storage.InsertObject(state);
            }
        }
    }
}
