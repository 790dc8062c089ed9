/*
 * Handles a page-complete message by reading an optional change key from its body and then
 * updating or removing the page's stored state. The constructor and batch hooks do nothing, so
 * each message is applied on its own inside ProcessMessage.
 */
using System;
using System.Threading.Tasks;
using Core.Protocol;
using System.Collections.Concurrent;

namespace Core.Messaging
{
    internal class PageCompleteProcessor : IMessageProcessor<YeouijuStorageContext>
    {
        #region Construction
        public PageCompleteProcessor(YeouijuClient client)
        {
        }
        #endregion

        #region Message Batching
        public void BeginBatch(YeouijuStorageContext storage, Task commit)
        {
        }
        #endregion

        public void ProcessMessage(YeouijuStorageContext storage, YJPersistedObjectData obj)
        {
            // -1 means the page is not accessible; only an 8-byte body replaces it, read as a
            // machine-order Int64.
            long updated = -1;
            if (obj.Message.Length == 8)
            {
                updated = BitConverter.ToInt64(obj.Message, 0);
            }

            Core.YeouijuModel.MPageState page = storage.GetObjectByKey<Core.YeouijuModel.MPageState>(obj.Page);

            if (updated == -1)
            {
                Logger.WriteLine("Page not accessible: {0}", obj.Page);
                // A page with no stored state, or with no next link and no holes, is deleted;
                // otherwise it is kept but no longer fetched.
                if (page == null || (page.Next == 0 && page.Holes == null))
                {
                    storage.Messaging.DeletePage(obj.Page);
                }
                else
                {
                    page.ShouldFetch = false;
                    storage.UpdateObject(page, null);
                }
            }
            else if (page != null)
            {
                // Example: a stored ChangeKey of 40 and a body holding 42 saves 42.
                if (page.ChangeKey != updated)
                {
                    page.ChangeKey = updated;
                    storage.UpdateObject(page, null);
                }

                if (page.Complete && page.ShouldFetch)
                {
                    page.ShouldFetch = false;
                    storage.UpdateObject(page, null);
                }
            }
        }

        public void EndBatch(YeouijuStorageContext storage)
        {
        }

        public void PostBatch()
        {
        }
    }
}
