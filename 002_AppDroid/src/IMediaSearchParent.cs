/*
 * Lets a media search child ask its parent for a top offset.
 */
namespace App.Droid
{
	public interface IMediaSearchParent
	{
		int GetTopOffset();
	}
}
