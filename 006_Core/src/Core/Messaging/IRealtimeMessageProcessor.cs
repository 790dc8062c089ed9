using Core.Common;
using Core.Design;
using Core.Model;
using Core.Model.Json6;
using Core.Model.Json6.Local;
using Core.Services;

using Gartevia;

namespace Core.Messaging
{
	/// <summary>
	/// Processes realtime messages one LDRealtimeMessage at a time.
	/// </summary>
	public interface IRealtimeMessageProcessor
	{
		void ProcessMessage(LDRealtimeMessage msg);
	}
}
