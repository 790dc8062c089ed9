using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;

namespace Core
{
	public static partial class SharedFacebookUtil
	{
		/// <summary>
		/// The signed-in Facebook user's profile (id, name, email, picture), with the stored
		/// access token.
		/// </summary>
		public static async Task<Profile> GetProfileAsync(CancellationToken cancellationToken)
		{
			var url = string.Format("https://graph.facebook.com/me?fields=id,name,email,picture&access_token={0}", AccessToken);
			using (var resp = await StallableHttp.Client.GetAsync(url, cancellationToken))
			{
				resp.EnsureSuccessStatusCode();
				return JsonUtils.DeserializeObject<Profile>(await resp.Content.ReadAsStringAsync());
			}
		}
	}
}
