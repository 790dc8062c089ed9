/*
 * Applies the user's own server-published profile. The device account's identity is updated with
 * the name, picture hash, version and app-time flag, and each identity setting is recorded with
 * the device account as inviter. The picture link is kept as a permanent JPEG blob source, and
 * feed names are updated for that member.
 */
namespace Core.App
{
	class ProfileProcessor
		: ObjectProcessor
	{
		public ProfileProcessor()
		{
		}



		public override object ProcessObject(AppModel.AppStorageContext storage, Model.Feed feed, Gartevia.LDMessage msg, Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			var profileObj = obj as Model.IProfileObj;

			if (profileObj.ProfileDetails == null)
			{
				return null;
			}

			var owner = RawIdentity.Create(msg.Owner, RawIdentity.IdentityType.Gartevia);
			if (owner.Type != RawIdentity.IdentityType.Server)
			{
				// only process server-published profiles
				return null;
			}
			if (msg.Feed.Account != storage.Messaging.Device.Account)
			{
				// only process own profiles
				return null;
			}

			var identity = ContactProcessor.AddOrUpdateIdentity(storage, _Commit, RawIdentity.Create(storage.Messaging.Device.Account, RawIdentity.IdentityType.Gartevia),
				profileObj.ProfileDetails.Name,
				GarteviaBlobProcessor.HashForGarteviaUrl(profileObj.ProfileDetails.ProfilePictureLink),
				profileObj.ProfileDetails.Version, storage.Messaging.Device.Account, false,
				profileObj.ProfileDetails.HasAppTime, Model.DisplayIdentityType.ExplicitShow,
				false, mute: false);
			foreach (var identitySetting in profileObj.ProfileDetails.IdentitySettings)
			{
				ContactProcessor.AddOrUpdateIdentity(storage, _Commit, identitySetting.Identity.ToRawIdentity(), inviter: storage.Messaging.Device.Account);
			}

			// A missing picture link skips the blob registration, though the identity update above
			// has already run with its hash.
			if (profileObj.ProfileDetails.ProfilePictureLink != null)
			{
				storage.Blob.EnsurePermanentBlobSource(profileObj.ProfileDetails.ProfilePictureLink, profileObj.ProfileDetails.ProfileDecryptedHash, "image/jpeg");
			}

			ActionUtility.UpdateFeedNamesWithMember(identity);

			return null;
		}
	}
}
