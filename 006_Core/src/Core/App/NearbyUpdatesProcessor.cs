using System.Threading.Tasks;

using Core.AppModel;
using Core.Nearby;
using Core.Protocol;
using Core.Messaging;

namespace Core.App
{
    /// <summary>
    /// Processor to hand nearby items to the location monitor
    /// </summary>
    class NearbyUpdatesProcessor : IMessageProcessor<AppStorageContext> 
    {

        public NearbyUpdatesProcessor ()
        {

        }

        public void BeginBatch(AppStorageContext storage, Task commit){

        }

        public void ProcessMessage(AppStorageContext storage, YJPersistedObjectData msg){
            // Each nearby item is passed straight to the shared location monitor; batch begin, end
            // and post steps do nothing, so items are never grouped or deferred.
            LocationMonitor.SharedInstance.HandleNearbyItem (msg);
        }

        public object ProcessMessage(AppStorageContext storage, Core.Model.Feed feed, Gartevia.LDMessage msg, Core.Model.MMessage reference){
            // The pipeline hands messages in this form; the object is the message body in its feed.
            ProcessMessage(storage, new YJPersistedObjectData { Feed = feed.Identifier, Message = msg.Body });
            return null;
        }

        public void ProcessDeleteMessage(AppStorageContext storage, Core.Model.Feed feed, Gartevia.LDMessage msg, Core.Model.MMessage reference){
        }

        public void EndBatch(AppStorageContext storage){
        }

        public void PostBatch(){

        }
    }
}
