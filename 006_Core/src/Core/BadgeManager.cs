/*
 * Tracks which achievement badges the user has earned, stores them in app preferences, and queues
 * newly earned ones for display. One lazily created instance holds a bool per badge type, which
 * LoadBadges fills from a comma-separated list of enum names when the instance is first requested.
 * TrySetBadgeAccomplished marks and queues a badge and raises notification and analytics events,
 * but it does not write preferences. That write happens in SaveBadges, which runs from
 * MarkBadgeViewed or after a load that met unparseable entries. The static BadgeForType maps a
 * type to the title, description and image shown for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Core.App;

namespace Core
{
	public class BadgeManager
	{
		/// <summary>
		/// Name of the preferences store that both LoadBadges and SaveBadges open; changing it
		/// means badges saved earlier are no longer read.
		/// </summary>
		private const string BadgesPreferences = "badgesPreferences";
		/// <summary>
		/// Key inside that store whose value is the comma-joined list of earned badge names, for
		/// example "FirstTime,GifGiver".
		/// </summary>
		private const string Pref_Badges = "Badges";

		/// <summary>
		/// Backing field for Instance, null until Instance is first read.
		/// </summary>
		private static BadgeManager _Instance;
		/// <summary>
		/// Indexed by (int)BadgeType, so its length is TOTAL_BADGES (16), and entry i is true once
		/// badge i is earned; this class only ever turns entries from false to true.
		/// </summary>
		private bool[] _Badges;
		/// <summary>
		/// Badges awarded in this session that have not yet been passed to MarkBadgeViewed, in
		/// award order; the already-earned check in TrySetBadgeAccomplished means each type appears
		/// here at most once.
		/// </summary>
		private List<BadgeType> _PendingAchievements;

		private BadgeManager ()
		{
			// Must be allocated before LoadBadges, because loading writes straight into this
			// array.
			_Badges = new bool[(int)BadgeType.TOTAL_BADGES];
			_PendingAchievements = new List<BadgeType>();
			// Runs only here, so stored preferences are read once for the life of the singleton
			// and later outside changes to them are not picked up.
			LoadBadges();
		}

		/// <summary>
		/// Created on first access and reused afterwards, so every caller shares the same badge
		/// array and pending queue.
		/// </summary>
		public static BadgeManager Instance { get { return _Instance ?? (_Instance = new BadgeManager()); } }

		/// <summary>
		/// Numeric values are indexes into _Badges, while persistence stores member names. Renaming
		/// a member therefore makes its stored entries unparseable, and they are dropped on the
		/// next load. Reordering changes the indexes but not the stored data.
		/// </summary>
		[DataContract]
		public enum BadgeType
		{
			FirstTime,
			GifGiver,
			StickyFingers,
			Photographer,
			WebSurfer,
			FaceToFace,
			Destroyer,
			LinkedUp,
			CoolKid,
			DebbieDowner,
			ListenUp,
			Bookface,
			AntiSocial,
			Shopped,
			Cloud9,
			StickerMaker,
			/// <summary>
			/// Not a real badge: its value (16) is the count of the members above it, used as the
			/// array length and loop bound, so it must stay last.
			/// </summary>
			TOTAL_BADGES
		}

		/// <summary>
		/// Builds a new Badge on every call from the type, its title and description text obtained
		/// through Vernacular.Catalog.DisabledGetString, and an image file name. Image names do not
		/// follow enum order, so each case pairs them explicitly. All sixteen real types have a
		/// case.
		/// </summary>
		public static Badge BadgeForType(BadgeType badgeType)
		{
			switch (badgeType)
			{
			case BadgeType.FirstTime:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("First Timer",
						                                                      "Name of badge awarded after you have signed up for Omlet. When saying \"First Timer\" you're referring to the user as a first timer, since it's their first time in the app. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations.  ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_75.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Successfully opened the app",
						                 "Description for the \"First Timer\" Badge.; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_75_2.jpg"),
					                 "badges-01.png");
				}
			case BadgeType.GifGiver:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("GIF Giver",
						                                                      "Name of badge awarded after you've sent a GIF into a chat. \"GIF Giver\" is a play on Gift Giver (someone who gives presents) because GIF and Gift are one letter apart. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_77_2.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Send a GIF",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_77.jpg"),
					                 "badges-02.png");
				}
			case BadgeType.Photographer:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Photographer",
						                                                      "Name of badge awarded for sending a picture in a chat. \"Photographer\" is a noun for a person who takes photos. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_81_2.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Send a photo",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_81.jpg"),
					                 "badges-10.png");
				}
			case BadgeType.WebSurfer:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Web Surfer",
						                                                      "Name of badge awarded for sharing a web link in to a chat.  \"Web Surfer\" comes from the English phrase \"surfing the web.\" It means to browse the web. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_83.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Share a web story link",
						                 "When you send a link in a chat, Omlet sends it as a web story, which means it looks better than just a link; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_83_2.jpg"),
					                 "badges-11.png");
				}
			case BadgeType.FaceToFace:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Face to Face",
						                                                      "Name of badge awarded for broadcasting a chat. \"Face to Face\" is used in English when someone wants to meet in person, rather than talk over the phone. i.e. \"Let's meet face to face to discuss this.\" We chose this because \"broadcasted chats\" are location based chats - meaning that other people nearby you can join. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_85_2.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Broadcast a chat nearby",
						                 "Nearby; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_85.jpg"),
					                 "badges-12.png");
				}
			case BadgeType.Destroyer:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Destroyer",
						                                                      "Name of badge awarded when you delete something from a chat. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_87_2.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Delete something from a chat",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_87.jpg"),
					                 "badges-23.png");
				}
			case BadgeType.LinkedUp:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Linked Up",
						                                                      "Name of badge awarded when you've added a second identity to your account. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations.  ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_89_2.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Add a second identity",
						                 "Action required to earn a badge; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_89.jpg"),
					                 "badges-17.png");
				}
			case BadgeType.CoolKid:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Cool Kid",
						                                                      "Name of badge awarded when you've added five people to a chat. \"Cool Kid\" in English means a popular kid/well-liked kid. Cool in this case is not referring to the temperature. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations.  ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_93_2.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Add 5 friends to chats",
						                 "Action required to earn a badge. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_93.jpg"),
					                 "badges-22.png");
				}
			case BadgeType.DebbieDowner:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Debbie Downer",
						                                                      "Name of badge awarded when you unlike something in a chat. \"Debbie Downer\" was the name of an SNL character who would always say things that would bring everyone else's moods down.\n\n(i.e. a group of people are at breakfast at Disney World:\nJimmy: \"I love Mickey's Steak and eggs!\"\nDebbie Downer: \"Ever since they found mad cow disease in the US, I'm not taking any chances.\") \n\nRemember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_95.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Unlike something",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_95_2.jpg"),
					                 "badges-25.png");
				}
			case BadgeType.StickyFingers:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Sticky Fingers",
						                                                      "Name of badge awarded after you've sent a sticker. \"Sticky Fingers\" is a play on words since sticker is very close to sticky. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_97_2.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Send a sticker",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_97.jpg"),
					                 "badges-04.png");
				}
			case BadgeType.ListenUp:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Listen Up",
						                                                      "Name of badge awarded for sending a voice note into a chat. \"Listen up\" is what someone would say when they have an announcement to make. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_99_2.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Send a voice note",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_99.jpg"),
					                 "badges-05.png");
				}
			case BadgeType.Bookface:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Bookface",
						                                                      "Name of badge awarded for adding your Facebook account to your identities. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_101.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Connect a Facebook account",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_101_2.jpg"),
					                 "badges-19.png");
				}
			// The displayed title differs from the enum name, but persistence keeps using the name
			// "AntiSocial".
			case BadgeType.AntiSocial:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Quiet Time",
						                                                      "Name of badge awarded when you've turned off notifications for a chat. Quiet Time is something that is said when you want everyone to be silent. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_103.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Turn off notifications",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_103_2.jpg"),
					                 "badges-26.png");
				}
			case BadgeType.Shopped:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Shopped",
						                                                      "Name of badge awarded for editing a photo. \"Shopped\" comes from Photoshopped, meaning that when a picture has been edited using Photoshop (an Adobe product for editing photos). Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations. ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_105_2.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Edit a photo",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_105.jpg"),
					                 "badges-08.png");
				}
			case BadgeType.Cloud9:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Cloud 9",
						                                                      "Name of badge awarded when you've connected to cloud storage. \"Cloud 9\" is a phrase in English that means that a person is really happy (i.e. Bob just got a promotion and he said he's floating on Cloud 9). We use this because it is a play on words for \"cloud.\" Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations.; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_107.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Connect to cloud storage",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_107_2.jpg"),
					                 "badges-20.png");
				}
			case BadgeType.StickerMaker:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Sticker Snipper",
						                                                      "Name of badge awarded after you've made a custom sticker. \"Sticker Snipper\" is a title for a person, meaning you're calling the person a \"Sticker Snipper.\" \"Snipper\" comes from the word \"snip\" which means to cut something. Remember badge names are supposed to be fun and make sense in all languages and therefore do not need to be direct translations.  ; https://l10n-shots.example/translation/2014_June_V1/BadgeManager_109.jpg"),
					                 Vernacular.Catalog.DisabledGetString("Make a sticker",
						                 "https://l10n-shots.example/translation/2014_June_V1/BadgeManager_109_2.jpg"),
					                 "badges-09.png");
				}
			// Reached for TOTAL_BADGES or any cast value outside the enum; returns a placeholder
			// with the locked image instead of throwing.
			default:
				{
					return new Badge(badgeType, Vernacular.Catalog.DisabledGetString("Unknown Badge",
							"Unknown Accomplishment badge name."), 
						Vernacular.Catalog.DisabledGetString("Uh Oh", null),
						"badges-locked.png");
				}
			}
		}

		/// <summary>
		/// Reads the stored list and sets the matching array entries. A piece that Enum.Parse
		/// rejects with ArgumentException (an unknown name, or the empty middle of
		/// "FirstTime,,Shopped") is skipped and marks the data as corrupted. That triggers a
		/// rewrite keeping only recognized names: "FirstTime,Bogus" sets index 0 and is saved back
		/// as "FirstTime".
		/// </summary>
		private void LoadBadges()
		{
			AppPreferences preferences = AppPreferences.Load(BadgesPreferences);
			string badgesString = preferences.Get<string>(Pref_Badges, string.Empty);
			// The guard is needed because "".Split(',') yields one empty element, which Enum.Parse
			// would reject, flagging corruption and causing a needless save.
			string[] badges = badgesString.Length > 0 ? badgesString.Split(',') : new string[0];

			bool badgesCorrupted = false;
			foreach (var badge in badges)
			{
				try
				{
					// This Enum.Parse overload matches member names case-sensitively, so
					// "firsttime" counts as corrupted.
					BadgeType badgeType = (BadgeType)Enum.Parse(typeof(BadgeType), badge);
					_Badges[(int)badgeType] = true;
				} 
				catch (ArgumentException)
				{
					badgesCorrupted = true;
				}
			}
			// Writing only after a bad entry leaves clean stored data untouched at startup.
			if (badgesCorrupted)
			{
				SaveBadges();
			}
		}

		/// <summary>
		/// Rewrites the whole list rather than appending: every true entry's enum name, in enum
		/// order, joined by commas. Award order is lost, so earning Shopped then FirstTime saves
		/// "FirstTime,Shopped". With nothing earned, the stored value becomes an empty string,
		/// which LoadBadges treats as no badges.
		/// </summary>
		private void SaveBadges()
		{
			var badgesList = new List<string>();
			for (int i = 0; i < (int)BadgeType.TOTAL_BADGES; i++)
			{
				if (_Badges [i])
				{
					BadgeType badgeType = (BadgeType)i;
					badgesList.Add (badgeType.ToString ());
				}
			}

			// Reopens the store, then Edit, Set and Save commit the single key.
			AppPreferences preferences = AppPreferences.Load (BadgesPreferences);
			var editor = preferences.Edit ();
			editor.Set<string> (Pref_Badges, string.Join (",", badgesList.ToArray ()));
			editor.Save ();
		}

		/// <summary>
		/// Reflects in-memory state, including badges awarded this session before they are saved;
		/// an argument outside 0..15 throws IndexOutOfRangeException.
		/// </summary>
		public bool IsBadgeAccomplished(BadgeType badge)
		{
			return _Badges[(int)badge];
		}

		/// <summary>
		/// Returns false with no side effects when the badge is already earned, so callers can
		/// invoke it on every qualifying action and the events fire only the first time. Otherwise
		/// it marks, queues, notifies and logs, then returns true. Nothing is persisted here; the
		/// badge reaches preferences when SaveBadges next runs, normally via MarkBadgeViewed.
		/// </summary>
		public bool TrySetBadgeAccomplished(BadgeType badgeType)
		{
			if (IsBadgeAccomplished(badgeType))
			{
				return false;
			}

			_Badges[(int)badgeType] = true;
			// Stays queued for GetPendingBadgeAchievement until MarkBadgeViewed removes it.
			_PendingAchievements.Add(badgeType);

			// The badge is marked and queued before this call, so any handler run during it
			// already sees the new badge through IsBadgeAccomplished and
			// GetPendingBadgeAchievement.
			AppPipelineProvider.Instance.EventCoordinator.NotifyBadgeAccomplished(badgeType);
			GA.TrackEvent(GA.Category.Onboarding, GA.Action.Badge, badgeType.ToString(), null);
			return true;
		}

		/// <summary>
		/// Peeks at the most recently awarded unviewed badge without removing it, so repeated calls
		/// return the same value. Example: after GifGiver then Shopped it returns Shopped; after
		/// MarkBadgeViewed(Shopped) it returns GifGiver; with an empty queue it returns null.
		/// </summary>
		public BadgeType? GetPendingBadgeAchievement()
		{
			if (_PendingAchievements.Count == 0)
			{
				return null;
			}
			return _PendingAchievements.Last();
		}

		/// <summary>
		/// Saves first, so every earned badge is persisted, including others still queued, before
		/// this one leaves the queue. List.Remove deletes the first match and returns false rather
		/// than throwing when the badge is not queued.
		/// </summary>
		public void MarkBadgeViewed(BadgeType badge)
		{
			SaveBadges();
			try
			{
				_PendingAchievements.Remove(badge);
			}
			catch (Exception ex)
			{
				Logger.WriteLine("Failed to remove badge {0}", ex);
			}
		}
	}
}
