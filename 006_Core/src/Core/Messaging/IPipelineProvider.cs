/*
 * Supplies a pipeline's realtime and persistent processors and builds its storage context from an
 * SQLite connection. The context type must be YeouijuStorageContext or a subtype.
 */
using Core.Model;
using Core.Messaging;
using System.Collections.Concurrent;
using SQLite;

namespace Core.Messaging
{
	public interface IPipelineProvider<TStorageContext> where TStorageContext : YeouijuStorageContext
	{
		IRealtimeMessageProcessor RealtimeProcessor { get; }
		IMessageProcessor<TStorageContext> PersistentProcessor { get; }

		TStorageContext CreateStorageContext(SQLiteConnection conn);

		void Start ();
	}
}
