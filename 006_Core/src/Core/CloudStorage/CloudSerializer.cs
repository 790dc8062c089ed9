/*
 * Reads a JSON stream into a T by handing it to JsonUtils.DeserializeObject.
 */
using Core.CloudStorage;
using System.IO;

namespace Core.CloudStorage
{
	public static class CloudSerializer
	{
		public static T JsonDeserialize<T>( Stream response )
		{
			return JsonUtils.DeserializeObject<T>( response );
		}
	}
}
