/*
 * Exposes one AppStoragePaths, created once when AppUtils is first initialized.
 */
namespace Core
{
	public static partial class AppUtils
	{
		public static readonly AppStoragePaths SharedInstance = new AppStoragePaths();
	}
}
