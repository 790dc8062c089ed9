using System.Threading.Tasks;

using Core.AppModel;
using Core.Protocol;
using Core.Messaging;

namespace Core.App
{
    /// <summary>
    /// Processor to notify about document updates
    /// </summary>
    public class DocumentUpdateProcessor : IMessageProcessor<AppStorageContext> 
    {
        public DocumentUpdateProcessor ()
        {

        }

        public void BeginBatch(AppStorageContext storage, Task commit){
        }

        public void ProcessMessage(AppStorageContext storage, YJPersistedObjectData msg){
            // The feed carried by the message is what gets announced; it is passed on as is, with
            // no null check here, one notification per message.
            var doc = msg.Feed;

            AppPipelineProvider.Instance.EventCoordinator.NotifyDocumentUpdated(doc);
        }

        public void EndBatch(AppStorageContext storage){
        }

        public void PostBatch(){

        }
    }
}
