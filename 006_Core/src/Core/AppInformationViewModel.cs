namespace Core
{
	/// <summary>
	/// The view model of the (pre-2.0) app information screen, which holds one but reads nothing
	/// from it.
	/// </summary>
	public class AppInformationViewModel : ViewModel
	{
	}
}
