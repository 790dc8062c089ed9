/*
 * Forwards each message in a storage batch to the shared location monitor as a nearby item. The
 * begin, end and post batch hooks are empty, so no state is kept between messages or batches.
 */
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
            LocationMonitor.SharedInstance.HandleNearbyItem (msg);
        }

        public void EndBatch(AppStorageContext storage){
        }

        public void PostBatch(){

        }
    }
}
