namespace Core.Model
{
	/// <summary>
	/// An object that marks a favorite person of the device's account.
	/// </summary>
	public interface IFavoritePersonObj : IObj
	{
	}
}
