using System;

namespace Core
{
	/// <summary>
	/// Static hub for usage tracking. Callers never talk to an analytics library directly; they go
	/// through the replaceable EventTracker and SetCustomDimension hooks, so the platform layer
	/// decides where events end up.
	/// </summary>
	public static class GA
	{
		public delegate void EventTrackingCallback (string category, string action, string label, long? value);
		public delegate void SetCustomDimensionCallback (int dimension, string value);

		/// <summary>
		/// Nothing in this class reads or writes Tracker; it is only a place to hold a platform
		/// tracker object.
		/// </summary>
		public static object Tracker;

		/// <summary>
		/// Categories are sent as their enum names via ToString, so renaming a member changes the
		/// reported category string. Reordering members does not.
		/// </summary>
		public enum Category {
			Send,
			Exception,
			Sharing,
			Onboarding,
			MakeSticker,
			Invitation,
			App,
			UI,
			EditPicture,
			Remessaging,
			SignIn,
			OmletID,
			FirstChat,
			Games,
			Settings,
			EasterEgg,
		}

		/// <summary>
		/// Free-text action with a typed category; it forwards to the string overload like every
		/// other overload.
		/// </summary>
		public static void TrackEvent(Category category, string action, string label = null, long? value = null)
		{
			TrackEvent(category.ToString(), action, label, value);
		}
		
		public static void TrackEvent(Category category, Action action, string label = null, long? value = null)
		{
			// label is already a string, so ToString only copies it through; null stays null and
			// is passed on as "no label".
			TrackEvent(category.ToString(), action.ToString(), (label == null) ? null : label.ToString(), value);
		}

		/// <summary>
		/// BackLabels member names match three Action members exactly, so the label string reads
		/// the same as the matching action name.
		/// </summary>
		public static void TrackEvent(Category category, Action action, BackLabels label, long? value = null)
		{
			TrackEvent(category.ToString(), action.ToString(), label.ToString(), value);
		}

		/// <summary>
		/// Every overload ends here. A null hook means tracking is off and the event is dropped
		/// without error.
		/// </summary>
		public static void TrackEvent(string category, string action, string label = null, long? value = null)
		{
			// Someone can assign null to EventTracker, and calling a null delegate would throw
			// NullReferenceException.
			if (EventTracker == null)
				return;
			
			EventTracker (category, action, label, value);
		}

		/// <summary>
		/// Both hooks start as empty delegates, so events are discarded until the platform assigns
		/// a real callback.
		/// </summary>
		public static EventTrackingCallback EventTracker = delegate(string a, string b, string c, long? d) {};
		/// <summary>
		/// There is no null check on this hook at any call site in this file, so assigning null to
		/// it is not guarded here.
		/// </summary>
		public static SetCustomDimensionCallback SetCustomDimension = delegate(int a, string b) {};
		
		public enum BackLabels {
			ExitWithAndroidBack,
			ExitWithOmletBack,
			ExitWithOmletHamburger,
		}

		/// <summary>
		/// Actions are reported by their enum names, so renaming a member splits its history under
		/// a new action string. Appending or reordering members is harmless.
		/// </summary>
		public enum Action {
			ShowScreen,
			Text,
			PictureFromAlbum,
			PictureFromCamera,
			VoiceNote,
			JiffyGif,
			JiffyVid,
			Barcode,
			GifSearch,
			ImageWebSearch,
			MagicTextSearch,
			Sticker,
			PhotoComment,
			FallbackGifSearch,
			FallbackImageWebSearch,
			AppFromIntent,
			LocationFromIntent,
			FileFromIntent,
			LbcFromIntent,
			StickerFromIntent,
			FromUriForIntent,
			RdlFromIntent,
			CustomObjFromIntent,
			MultipleFromIntent,
			PictureFromIntent,
			GifFromIntent,
			TextFromIntent,
			VideoFromIntent,
			HighscoreFromIntent,
			FromDocController,
			FromPasteboard,
			FromPasteboardWithFeed,
			CreateHotspot,
			MakeHotspot,
			MakeHotspotFailed,
			JoinHotspot,
			JoinFeed,
			ShareFeed,
			CancelledJoinFeed,
			ShareAlbum,
			ShareAlbumToFlickr,
			ShareAlbumToFacebook,
			Badge,
			MakeStickerFromStickerTray,
			MakeStickerFromAppDrawer,
			MakeStickerFromGallery,
			MakeStickerFromFeedMenu,
			ImplicitAdd,
			ExplicitInvite,
			FacebookInvite,
			DrawerAppLaunched,
			DrawerAppLaunchedFromMore,
			IntroSlide,
			InviteSkipped,
			InitialInvite,
			AddressBookDenied,
			AddressBookUploaded,
			AddressBookUploadedInBackground,
			FriendChatPrompt,
			FriendChatPromptAccepted,
			FriendChatPromptDeclined,
			FriendJoinedNotification,
			LearnMore,
			LearnMoreSwipe,
			AddFriendFromContacts,
			AddFriendFromContactsPhone,
			AddFriendFromContactsTablet,
			AddFriendFromAddMember,
			InviteFriendWithSms,
			InviteFriendWithEmail,
			FeedObjOptionsOpened,
			FeedObjOptionsSelected,
			FeedListOptionsOpened,
			FeedListOptionsSelected,
			FeedSettingsOpened,
			FeedSettingsOptions,
			GalleryMenu,
			ContactProfile,
			EditPictureFromFeedMenu,
			EditPictureFromAppDrawer,
			EditPictureFromGallery,
			PromptReviewConfirmed,
			PromptReviewRemind,
			PromptReviewRejected,
			FeedbackClicked,
			FeedbackWithOmletTeam,
			FeedbackEmail,
			MessageViewed,
			MessageClicked,
			BadFeedsFound,
			BadTutorial,
			NullFeedInPageRefresher,
			DatabaseCorruption,
			DatabaseCorruptionWhileRecovering,
			Eula,
			PrivacyPolicy,
			StartedSignupFromBrandIntro,
			SignupShowOmletIntro,
			SignupHideFacebook,
			SignupShowFacebook,
			SignupSpecificPhone,
			SignupGoogleOnly,
			SignupFeature,
			SignupVariant,
			StartedPhoneSignup,
			StartedAlternativeSignup,
			StartedFacebookSignupFromMainScreen,
			StartedGoogleSignupFromMainScreen,
			StartedGalvorioSignupFromMainScreen,
			StartedFacebookSignup,
			StartedGoogleSignup,
			StartedEmailSignup,
			GoogleAccount,
			EmailAccount,
			FacebookAccount,
			PhoneAccount,
			ResendPin,
			MigratedYeouiju,
			ErrorGoogleYeouijuException,
			ErrorGooglePlayServicesAvailability,
			ErrorGoogleUserRecoverableAuthException,
			CloudStorage,
			TryCreateOmletID,
			CreatedOmletID,
			CancelOmletID,
			AddFriendByOmletID,
			UnavailableOmletId,
			AlreadyHaveOmletId,
			BadOmletId,
			CreateOmletIDFromLookup,
			FindFriendsByLookup,
			FindFacebookFriends,
			FindAddressBookFriends,
			FindAddressBookFriendsFromContacts,
			ShowMyQRCode,
			ScanFriendQRCode,
			AddRecommendedFriend,
			FriendLookup,
			CreateFirstChat,
			OpenFirstChat,
			SendTextInFirstChat,
			GifSearchInFirstChat,
			SendStickerInFirstChat,
			PictureFromAlbumInFirstChat,
			PictureFromCameraInFirstChat,
			EnableScreenshotShareNotification,
			DisableScreenshotShareNotification,
			JoinGamesBeta,
			OpenOmletArcade,
			ExitWithAndroidBack,
			ExitWithOmletBack,
			ExitWithOmletHamburger,
			SelectGame,
			SeeChallenges,
			GameListAction,
			StartHighscore,
			StartChallenge,
			ViewGlobalLeaderboard,
			ViewLocalLeaderboard,
			GameDetailsAction,
			FindNextChallenger,
			SelectChallenger,
			ChallengersViewed,
			ChallengeSent,
			NearbyChallengeAction,
			ShareScore,
			LocalLeaderboardPlayAgain,
			LocalLeaderboardClose,
			ReplayCount,
			LocalLeaderboardAction,
			SeeChallengeDetails,
			SelectReceivedChallenge,
			OpenChallengeCount,
			ChallengesAction,
			EnableChallenges,
			DisableChallenges,
			MyOmletProfileClicked,
			MyGamerProfileStartGame,
			MyGamerProfileGameLeaderboard,
			MyGamerProfileViewRecords,
			MyGamerProfileViewBestScores,
			SelectCompletedChallenge,
			MyGamerProfileAction,
			StartChatWithChallenger,
			ViewChallengerProfile,
			ReplayChallenge,
			CompletedChallengeAction,
			ChallengeAccepted,
			ChallengeRejected,
			ChallengeReceivedAction,
			GamerProfileViewOmletProfile,
			GamerProfileChat,
			GamerProfileChallenge,
			GamerProfileAction,
			ShowFacebookPage,
			ShowTwitterPage,
			ShowFAQ,
			NewYears,
			SeeChallengesSent,
			SeeChallengesReceived,
			OpenChallengeReceivedCount,
			OpenChallengeSentCount,
			SelectChallengeSent,
		}
	}
}
