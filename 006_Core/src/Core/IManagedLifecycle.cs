namespace Core
{
	/// <summary>
	/// A screen that reports where it is in its lifecycle: the app's BaseActivity,
	/// BaseSherlockActivity and BaseHtmlProviderFragment implement it, and PlatformBinding
	/// dispatches nothing to one that is destroyed.
	/// </summary>
	public interface IManagedLifecycle
	{
		bool IsResumed { get; }

		bool IsDestroyed { get; }
	}
}
