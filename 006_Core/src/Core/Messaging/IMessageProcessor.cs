/*
 * Contract for handling persistent messages in a batch that is opened by BeginBatch with a commit
 * task and closed by EndBatch. PostBatch takes no storage context.
 */
using Core.Model;
using System.Threading.Tasks;

namespace Core.Messaging
{
	public interface IMessageProcessor <TStorageContext>
	{
		void BeginBatch(TStorageContext storage, Task commit);
		object ProcessMessage(TStorageContext storage, Feed feed, Gartevia.LDMessage msg, MMessage reference);
		void ProcessDeleteMessage(TStorageContext storage, Feed feed, Gartevia.LDMessage msg, MMessage reference);
		void EndBatch(TStorageContext storage);
		void PostBatch();
	}
}
