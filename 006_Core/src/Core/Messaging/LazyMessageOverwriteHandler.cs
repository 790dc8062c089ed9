/*
 * Makes subclasses fill in their request from storage before the base class's scheduling step
 * runs, by calling PopulateRequest with the same storage and commit task first.
 */
using System.Threading.Tasks;

using Core.Model;


namespace Core.Messaging {

    public abstract class LazyMessageOverwriteHandler: MessageOverwriteHandler {

        protected abstract void PopulateRequest(YeouijuStorageContext storage, Task commit);


        public override void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext storage, Task commit) {
            PopulateRequest(storage, commit);
            base.RequestAboutToBeScheduled(client, outgoing, storage, commit);
        }
    }

}
