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
