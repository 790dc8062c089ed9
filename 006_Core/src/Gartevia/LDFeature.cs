/*
 * An empty data contract deriving from LDEnum, with no members of its own.
 */
using System.Runtime.Serialization;


namespace Gartevia
{
	[DataContract]
	public class LDFeature : LDEnum
	{
	}
}
