/*
 * Wraps a device-to-cluster request as a generic persistent handler. Create sets the slice from
 * the hash of the feed key, or -1 when there is none. Perform sends the request encoded over the
 * message client connection. RequestCompleted passes the result to NotifyResult after the commit
 * task finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web;

using Newtonsoft.Json;
using Core.Model;
using Core.App;

using Gartevia;

namespace Core.Messaging
{
	[DataContract]
	public class ControlMessageHandler : IPersistentRequestHandler
	{
		public static readonly string HANDLER_TYPE = "GENERIC";

		[IgnoreDataMember]
		public TaskCompletionSource<Object> NotifyResult;
		[DataMember]
		public LDDeviceToClusterRequestContainer Request;

		public static ControlMessageHandler Create(LDDeviceToClusterRequestContainer request, LDFeed sliceKey)
		{
			var ret = new ControlMessageHandler();
			if (sliceKey != null)
			{
				ret.Slice = CommonUtils.SafeHashCode(sliceKey);
			}
			else
			{
				ret.Slice = (-1);
			}
			ret.Request = request;
			return ret;
		}

		[IgnoreDataMember]
		public String Type { get { return HANDLER_TYPE; } }

		[DataMember]
		public Int64 Slice { get; set; }

		public async Task<Object> Perform(GarteviaClient client)
		{
			var connection = await client.MsgClient;
			return await connection.CallEncoded(Request);
		}

		public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext store, Task commit)
		{
		}

		public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> pending)
		{
		}

		public void RequestCompleted(Object result, YeouijuStorageContext store, Task commit)
		{
			if (NotifyResult != null)
			{
				commit.ContinueWith(t => NotifyResult.TrySetResult(result));
			}
		}
	}
}
