using Gartevia;
using Core.Messaging;

namespace Core.CloudStorage.BaiduPCS
{
	public static class SharedBaiduPCSUtil
	{
		/// <summary>
		/// Queues a request for a fresh token on the message processor thread and returns at once;
		/// the new token arrives later through the cloud config.
		/// </summary>
		public static void RequestServerToRefreshToken(LDCloudConfig config)
		{
			Logger.WriteLine("baidu pcs send token refreshing request to server");
			Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
				Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread(storage, commit, new LDRefreshCloudConfigRequest())
			);
		}
	}
}
