using System;
using System.Threading.Tasks;

namespace App.Droid
{
	/// <summary>
	/// A "Just a moment..." progress dialog over an activity for as long as a piece of work runs:
	/// shown by ShowLongRunning, closed when the returned object is disposed.
	/// </summary>
	public static class LongRunning
	{
		public static IDisposable ShowLongRunning(this Android.App.Activity activity)
		{
			return new Indicator(Core.PlatformTasks.ProgressDialog((Core.Html.IContextProvider)activity, string.Empty,
				Vernacular.Catalog.GetString("Just a moment...")));
		}

		class Indicator : IDisposable
		{
			readonly TaskCompletionSource<bool> _Dialog;

			public Indicator(TaskCompletionSource<bool> dialog)
			{
				_Dialog = dialog;
			}

			public void Dispose()
			{
				_Dialog.TrySetResult(true);
			}
		}
	}
}
