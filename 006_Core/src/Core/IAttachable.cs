namespace Core
{
	/// <summary>
	/// Something a screen attaches while it is shown and detaches when it goes away (ViewModel).
	/// </summary>
	public interface IAttachable
	{
		void Attach();

		void Detach();
	}
}
