/*
 * Prepares the first-run profile screen. The constructor waits for a default identity to appear in
 * shared storage, keeps its name and thumbnail hash as the initial values, and on iOS lowers the
 * notification buzz frequency. SetProfile then saves the chosen name and picture and imports
 * contacts in ContactImportMode. When there was no name before, it also sets a preference after a
 * successful import.
 */
using System;
using System.Threading.Tasks;
using Core.Html;
using Core.Model;
using Core.App;

namespace Core
{
	using Catalog = Vernacular.Catalog;

	public class CreateProfileViewModel : ViewModel
	{
		public CreateProfileViewModel ()
		{ 
			ContactImportMode = ContactManager.ContactUploadMode.BlockingImport;
			var identity = Shared.Storage.Locked (delegate (AppModel.AppStorageContext sc) {
				return sc.App.DefaultIdentity;
			});

			// Polls up to 100 times, 100 ms apart, so the wait lasts about 10 seconds at most.
			// Each round reads DirectDevice under the storage lock, then reads the identity again.
			for(int i = 0; i < 100 && identity == null; i++)
			{
				System.Threading.Thread.Sleep(100);
				Shared.Storage.Locked (delegate(AppModel.AppStorageContext sc) {
					return sc.Messaging.DirectDevice;
				});
				identity = Shared.Storage.Locked (delegate (AppModel.AppStorageContext sc) {
					return sc.App.DefaultIdentity;
				});
			}

			// Reached when the identity is still missing after the polling loop. The screen cannot
			// be built without it.
			if (identity == null)
				throw new Exception ("default identity cannot be null");

			InitialName = identity.Name;
			InitialProfileHash = identity.ThumbnailHash;

			// A missing name marks a profile that has never been set. The same null check in
			// SetProfile decides whether the preference is written.
			if (InitialName == null) {
				ActionUtility.CreatePlayground();
			}

			// GA data showed that there hardly any messages sent within this mode, hence requested reducing the buzz frequency to 1 min.
			if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS) {
				// The value is in seconds; the control message gets 60 * 1000 = 60000 ms.
				long BUZZ_FREQUENCY = 60;
				AppPreferences.Load ("notifications").Edit ().Set ("BuzzFrequency", BUZZ_FREQUENCY).Save ();
				Messaging.Pipeline.SharedInstance.Client.MessageSender.SendControlMessage (new Gartevia.LDSetDingTimeoutRequest {
					DingTimeoutMillis = BUZZ_FREQUENCY * 1000
				});    
			}
		}

		public string InitialName { get; private set; }

		public byte[] InitialProfileHash { get; private set; }


		public ContactManager.ContactUploadMode ContactImportMode { get; set; }

		public async Task<bool> SetProfile (IContextProvider ctx, string name, byte[] profileHash)
		{
			// The profile change is not awaited and its exceptions are ignored. The returned value
			// depends only on FindFriends.
			ExceptionSupport.IgnoreExceptions (ActionUtility.ChangeProfile (name, profileHash), true);
			bool ok = await ContactManager.Instance.FindFriends (ctx, ContactImportMode, false, true);

			if (ok && InitialName == null) {
				AppPreferences.Load().Edit().Set("showSayhiScreen", true).Save();
			}
			return ok;
		} 

		public string LocalizedSetYourName { get { return Catalog.GetString ("Set your name","https://translations.example/translation/2014_June_V1/FirstIdentityHtmlProvider_250.jpg"); } }
		public string LocalizedWelcomeToOmlet { get { return Catalog.GetString ("Welcome to Omlet"); } }
		public string LocalizedSetYourStuff { get { return Catalog.GetString ("Set your name and picture"); } }

		public string LocalizedNext { get { return Catalog.GetString ("Next"); } }
	}
}
