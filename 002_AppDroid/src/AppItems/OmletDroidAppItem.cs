using Core;
using Core.Model;

namespace App.Droid
{
	/// <summary>
	/// An app item of the Android app: the drawer's and the games list's own items derive from it
	/// and say what a click does through OnClick.
	/// </summary>
	public class OmletDroidAppItem : ElvoraAppItem
	{
		public OmletDroidAppItem(AppItem item)
			: base(item)
		{
		}
	}
}
