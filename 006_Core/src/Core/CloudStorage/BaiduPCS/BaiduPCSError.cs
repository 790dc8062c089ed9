using System.Runtime.Serialization;

namespace Core.CloudStorage.BaiduPCS
{
	/// <summary>
	/// The body Baidu PCS sends with a failed request: its own error code and message.
	/// </summary>
	[DataContract]
	public class BaiduPCSError
	{
		[DataMember(Name = "error_code")]
		public int Code;
		[DataMember(Name = "error_msg")]
		public string Message;
	}
}
