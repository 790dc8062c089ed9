/*
 * Exposes two static translated labels, one for requests and one for waiting challenges. Each is
 * looked up through Catalog on every read and can be used without creating an instance.
 */
using Gartevia;
using Core.Http;
using Vernacular;
using Core.Html;
using Newtonsoft.Json.Linq;
using Core.Model;

namespace Core
{
	public class ChallengeRequestPageViewModel : ViewModel
	{
		static public string LocalizedRequests { get { return Catalog.GetString("REQUESTS", "https://translations.example/translation/2015_August_V1/Games/ChallengeRequestPageViewModel_LocalizedRequests.png"); } }
		static public string LocalizedWaiting { get { return Catalog.GetString ("WAITING", "https://translations.example/translation/2015_August_V1/Games/ChallengeRequestPageViewModel_LocalizedWaiting.png"); } }
	}
}
