namespace Core
{
	/// <summary>
	/// The screen UserProfileViewModel opens a chat through (implemented by the app's
	/// ContactListFragment, HomeActivityPhone and HomeActivityTablet).
	/// </summary>
	public interface IUserProfileContext
	{
		bool IsDestroyed { get; }

		void StartChat(long feedId);
	}
}
