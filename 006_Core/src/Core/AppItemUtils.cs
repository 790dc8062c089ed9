/*
 * Queues persistent requests that change the local app table. PinApp and UnpinApp hand the shared
 * pipeline's message sender a PinAppHandler. The handler carries the item and the wanted flag,
 * while AddIntegratedHandler carries a batch of apps. Both handlers do their work in
 * RequestAboutToBeScheduled: they write through the storage context they are given and chain the
 * app-updated notification onto the commit task. Perform and RequestCompleted do nothing.
 */
using System;
using System.Collections.Generic;
using Core.Messaging;
using Core.Model;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Diagnostics.Contracts;
using Core.App;

namespace Core
{
	public class AppItemUtils
	{

		public static async void PinApp(AppItem app)
		{
			await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new PinAppHandler() { App = app, PinState = true });
		}

		public static async void UnpinApp(AppItem app)
		{
			await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new PinAppHandler() { App = app, PinState = false });
		}
			
		[DataContract]
		public class PinAppHandler : IPersistentRequestHandler
		{
			public static readonly string HandlerType = "ACTION_PIN_APP";

			public string Type
			{
				get { return HandlerType; }
			}

			[DataMember][Obfuscation(Exclude=true)] public AppItem App { get; set; }
			[Obfuscation(Exclude=true)] public bool PinState { get; set; }

			public async Task<object> Perform(GarteviaClient client)
			{
				// nothing to do here for the moment
				return null;
			}
			
			public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext storage, Task commit)
			{
				// The lookup only confirms that the row exists. The row written below is the App
				// object itself, so the stored item takes every value this handler carries.
				AppItem dbItem = storage.GetObjectByKey<AppItem>(App.ItemId);

				bool delta = false;
				string json = JsonUtils.SerializeObject(App.AppInfo);
				if (dbItem == null)
				{
					throw new InvalidProgramException("Trying to pin/unpin an app that does not exist in the database!  Do not do this, add this app to the database somewhere");
				}

                 App.Pinned = PinState;
				storage.UpdateObject(App);
				delta = true;

				if (delta)
				{
                        // The notification is chained onto the commit task, so it runs only after
                        // that task has finished and not while the write is pending.
                        commit.ContinueWith(t =>
                        {
                            AppPipelineProvider.Instance.EventCoordinator.NotifyAppItemUpdated();
                        });
				}
					
			}
				

			public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> pending)
			{
				// nothing to do here
			}

			public async void RequestCompleted(object result, YeouijuStorageContext storage, Task commit)
			{
				return;
			}


			public long Slice
			{
				get
				{
					// Adds the hash of the item id to the flag's hash, which is 1 for true and 0
					// for false, as an int before widening to long. It reads App.Pinned, which
					// RequestAboutToBeScheduled sets to PinState, so for an item whose flag
					// changes the value differs before and after that call.
					return App.ItemId.GetHashCode () + App.Pinned.GetHashCode ();
				}
			}
		}

		[DataContract]
		public class AddIntegratedHandler : IPersistentRequestHandler
		{
			public static readonly string HandlerType = "ADD_INTEGRATED_APP_TO_LOCAL_DB";

			public string Type
			{
				get { return HandlerType; }
			}

			[DataMember]
			[Obfuscation(Exclude=true)] public List<AppItem> Apps { get; set; }

			public async Task<object> Perform(GarteviaClient client)
			{
				// nothing to do here for the moment
				return null;
			}

			public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext storage, Task commit)
			{
				bool delta = false;
				// A new id is inserted, marked integrated and stamped with its AppInfo JSON. An
				// existing row only has its Json replaced, and only when the text differs.
				// Example: with one new app and one unchanged app, one insert happens, delta
				// becomes true and one notification follows.
				foreach (var app in Apps)
				{
					AppItem dbItem = storage.GetObjectByKey<AppItem>(app.ItemId);
					string json = JsonUtils.SerializeObject(app.AppInfo);

					if (dbItem == null)
					{
						app.Json = json;
						app.IsIntegrated = true;
						storage.InsertObject(app);
						delta = true;
					}
					else
					{
						if (!json.Equals(dbItem.Json))
						{
							dbItem.Json = json;
							storage.UpdateObject(dbItem);
							delta = true;
						}
					}
				}

				if (delta)
				{
					commit.ContinueWith(t =>
					{
							AppPipelineProvider.Instance.EventCoordinator.NotifyAppItemUpdated();							
					});
				}
			}

			public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> pending)
			{
				// nothing to do here
			}

			public async void RequestCompleted(object result, YeouijuStorageContext storage, Task commit)
			{
				return;
			}


			public long Slice
			{
				get
				{
					// Every AddIntegratedHandler shares this one value, whichever apps it carries.
					return HandlerType.GetHashCode ();
				}
			}
		}
	}
}
