/*
 * Defines two reporting requests: one uploads a batch of client events under "e", the other
 * gathers events for an app over a Start to End window at a given Zoom. Start and End are
 * nullable, so either may stay null, while Zoom is a plain int that reads 0 when absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartevia
{
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDReportSummaryEventsRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="e")]
		public List<LDClientEvent> Events;

		public LDReportSummaryEventsRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGatherEventsByAppRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")]
		public LDItemId ItemId;

		[System.Runtime.Serialization.DataMember(Name="p")]
		public string PackageId;

		[System.Runtime.Serialization.DataMember(Name="s")]
		public long? Start;

		[System.Runtime.Serialization.DataMember(Name="e")]
		public long? End;

		[System.Runtime.Serialization.DataMember(Name="z")]
		public int Zoom;

		public LDGatherEventsByAppRequest()
		{
		}
	}
}
