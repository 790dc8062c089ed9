namespace App.Droid
{
	/// <summary>
	/// The app's own intent names as the screens that send and receive them spell them: the
	/// add-members screen's action (AddFeedMemberActivity's filter) and the extras it and the
	/// chat settings read, and the chat's mime type (FeedActivity's filter).
	/// </summary>
	public static class Intents
	{
		public static class Action
		{
			public const string ADD_MEMBERS = "zaldaria.intent.action.ADD_MEMBERS";
		}

		public static class Extra
		{
			public const string FEED_ID = "zaldaria.intent.extra.FEED_ID";
			public const string DEFAULT_IDENTITIES = "defaultIdentities";
			public const string PROMPT_REUSE_EXISTING = "zaldaria.intent.extra.PROMPT_REUSE_EXISTING";
		}

		public static class Type
		{
			public const string CHAT = "vnd.zaldaria/group";
		}
	}
}
