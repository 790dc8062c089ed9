using System;

namespace Core
{
	/// <summary>
	/// Runs an action on the UI thread (DispatchAdapter over the main looper).
	/// </summary>
	public interface IDispatchOnUIThread
	{
		void Invoke(Action action);
	}
}
