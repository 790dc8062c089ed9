namespace Core.Model
{
	/// <summary>
	/// An object that marks a favorite feed of the device's account.
	/// </summary>
	public interface IFavoriteFeedObj : IObj
	{
	}
}
