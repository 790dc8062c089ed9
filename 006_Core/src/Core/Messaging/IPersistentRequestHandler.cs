/*
 * Contract for an outgoing request kept in storage. It is notified when it is about to be
 * scheduled, when it is placed on a send queue, and when it completes with a result. Perform runs
 * the request against the client.
 */
using System;
using Core.Messaging;
using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace Core.Messaging
{
	public interface IPersistentRequestHandler
	{
        long Slice { get; }
		Task<object> Perform(GarteviaClient client);
		void RequestAboutToBeScheduled (GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext store, Task commit);
		void RequestScheduledOnQueue (GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> lockedQueuedHandlers);
		void RequestCompleted (object result, YeouijuStorageContext store, Task commit);
		string Type { get; }
	}
}
