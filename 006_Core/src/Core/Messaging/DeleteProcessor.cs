/*
 * Fills the message-processor contract for the Yeouiju storage context with empty bodies: the
 * constructor keeps nothing from the client, the batch hooks do nothing, and a processed message
 * leaves storage unchanged.
 */
using System.Threading.Tasks;
using Core.Protocol;
using System.Collections.Concurrent;

namespace Core.Messaging
{
    internal class DeleteProcessor : IMessageProcessor<YeouijuStorageContext>
    {
        #region Construction
        public DeleteProcessor(YeouijuClient client)
        {
        }
        #endregion

        #region Message Batching
        public void BeginBatch(YeouijuStorageContext storage, Task commit)
        {
        }

        public void EndBatch(YeouijuStorageContext storage)
        {
        }
        #endregion

        public void ProcessMessage(YeouijuStorageContext storage, YJPersistedObjectData obj)
        {

        }

        public void PostBatch()
        {
        }
        
    }
}
