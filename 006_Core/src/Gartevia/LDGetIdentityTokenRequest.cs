/*
 * Carries a single scope string, under key "s", as the whole body of an identity-token request.
 */
using Xamarin.Auth;
using Newtonsoft.Json;
using System.Net.Http;

namespace Gartevia
{
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetIdentityTokenRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="s")]
		public string ScopeString;

		public LDGetIdentityTokenRequest()
		{
		}
	}
}
