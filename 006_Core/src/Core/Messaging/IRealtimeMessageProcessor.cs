/*
 * Takes realtime messages one at a time, with no storage context or batch.
 */
using Core.Model;

using Gartevia;

namespace Core.Messaging
{
	public interface IRealtimeMessageProcessor
	{
		void ProcessMessage(LDRealtimeMessage msg);
	}
}
