/*
 * Adds a pending message id and a pending send hash, both nullable, to a persistent request.
 */
using Core.Messaging;
using Core.Model;
using SQLite;

namespace Core.Messaging
{
	public interface IPersistentMessageRequestHandler : IPersistentRequestHandler
	{
		long? PendingMessageId { get; }
		long? PendingHashForSend { get; }		
	}
}
