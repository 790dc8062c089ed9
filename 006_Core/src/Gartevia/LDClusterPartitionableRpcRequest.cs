/*
 * An empty data contract deriving from LDJSONLoggable; it declares no serialized members of its
 * own.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace Gartevia
{
	[DataContract]
	public class LDClusterPartitionableRpcRequest : LDJSONLoggable
	{
	}
}
