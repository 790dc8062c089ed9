/*
 * Declares two plain data types with no logic of their own: a holder for a nearby player's profile
 * details, and a static class of named string values.
 */
using Android.Graphics;
using Xamarin;
using Xamarin.Auth;
using Gartevia;
using Newtonsoft.Json;

namespace Core {
    /// <summary>
    /// Profile and Account can be both read and set, while the other four values can only be set,
    /// each into its own private field that nothing in this class reads back.
    /// </summary>
    public class NearbyGamerProfile {
        public Gartevia.LDContactProfile Profile { get; set; }
        long winCount;
        public long WinCount { set { this.winCount = value; } }
        public string Account { get; set; }
        string globalRank;
        public string GlobalRank { set { this.globalRank = value; } }
        string localRank;
        public string LocalRank { set { this.localRank = value; } }
        string locationName;
        public string LocationName { set { this.locationName = value; } }
    }

    /// <summary>
    /// Each member is a public static field rather than a const, so its string value can be
    /// reassigned at run time and every reader sees the change.
    /// </summary>
    public static class GamePref {
        /// <summary>
        /// Field names match their string values, except Latitude, Longitude and Ticks, which hold
        /// the short lowercase strings "lat", "lng" and "ticks".
        /// </summary>
        public static string Latitude = "lat";
        public static string Longitude = "lng";
        public static string Ticks = "ticks";

        public static string SidebarChallenges = "SidebarChallenges";
        public static string ReadChallengeRequestsTime = "ReadChallengeRequestsTime";
        public static string UnreadChallenges = "UnreadChallenges";
        public static string UnreadCompletedChallenges = "UnreadCompletedChallenges";
        public static string GamesBeta = "GamesBeta";
        public static string GameChallenges = "GameChallenges";
        public static string HighscoreToken = "HighscoreToken";
        public static string MatchToken = "MatchToken";

        public static string GameId = "GameId";
        public static string OpponentId = "OpponentId";
        public static string ChallengeId = "ChallengeId";
        public static string ChallengeData = "ChallengeData";

        public static string AnyGameInteraction = "AnyGameInteraction";
    }
}
