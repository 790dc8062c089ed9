/*
 * Records whether the user takes part in SMS by queuing a persistent SMS_PARTICIPATION request and
 * saving the opt-out flag under "smsOptOut". The flag is written locally straight away, and
 * written again into the request's store when the request completes.
 */
using System;
using System.Collections.Generic;
using Gartevia;
using Core.Model;
using System.Runtime.Serialization;
using Core.Messaging;
using System.Threading.Tasks;

namespace Core
{
	public static class OobUtils
	{
		public static void SetSmsAvailability(
			bool available)
		{
			// The server request and the stored setting both carry an opt-out flag, the inverse of
			// the availability passed in.
			var optOut =
				!available;

			var obj =
				new SetSmsParticipationHandler
				{
					OptOut = optOut
				};

			// Exceptions from the scheduling task are ignored, so the local setting below is
			// written whether or not scheduling succeeds.
			Pipeline.
				SharedInstance.Client.MessageSender.
				ScheduleMessage(obj, false).
				IgnoreExceptions(true);

			// Locking the shared storage serializes this write with other code that locks the same
			// object.
			lock (App.Shared.Storage) {
				AppUtils.SetSetting(App.Shared.Storage, "smsOptOut", optOut);
			}
		}

		[DataContract]
		public class SetSmsParticipationHandler
			: IPersistentRequestHandler
		{
			public static readonly string HandlerType = "SMS_PARTICIPATION";

			/// <summary>
			/// Only OptOut is a data member, so it is the only state this handler carries into its
			/// serialized form.
			/// </summary>
			[DataMember]
			public bool OptOut;

			public async Task<object> Perform(
				GarteviaClient client)
			{
				var c = await client.MsgClient;
				var outData =
					new LDSetSmsParticipationRequest {
						OptOut = OptOut,
					};

				c.Call(outData);
				return null;
			}

			public void RequestAboutToBeScheduled(
				GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext store, Task commit)
			{
			}

			public void RequestScheduledOnQueue(
				GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> pending)
			{
			}

			public void RequestCompleted(
				object result, YeouijuStorageContext store, Task commit)
			{
				// The store is cast to the app's storage context so the shared setting helper can
				// write to it.
				AppUtils.SetSetting((AppModel.AppStorageContext)store, "smsOptOut", OptOut);
			}

			public long Slice {
				// Type is a constant, so every instance of this handler reports the same Slice.
				get { return Type.GetHashCode(); }
			}

			public string Type {
				get { return HandlerType; }
			}
		}
	}
}
