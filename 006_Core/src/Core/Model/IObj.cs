/*
 * Base shape of every model object. It holds ids for the object, its feed, sender, outgoing record
 * and message, two timestamps, a type, a raw payload and parsed JSON. Renderable has only a
 * getter, so each implementation decides it.
 */
using System;
using System.Collections.Generic;

using SQLite;

namespace Core.Model
{
	public interface IObj
	{
		long Id { get; set; }
		string AppIdentifier { get; set; }
		long FeedId { get; set; }
		long SenderId { get; set; }
		long Timestamp { get; set; }
		long ServerTimestamp { get; set; }
		long OutgoingId { get; set; }
		long? MessageId { get; set; }
		string Type { get; set; }
		byte[] Payload { get; set; }
		Dictionary<string, object> Json { get; set; }
		bool? Ack { get; set; }		
		bool Renderable { get; }
		string Callback{ get; set; }
	}	
}
