/*
 * Reply contract holding a single flag, serialized under the key "ShouldCreate".
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Xml.Serialization;

namespace Core.Protocol
{
	[DataContract]
	public class YJShouldCreatePlaygroundResponse
	{
		[DataMember(Name="ShouldCreate")]
		public bool ShouldCreate;
	}
}
