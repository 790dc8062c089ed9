using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Html;

namespace Core
{
	/// <summary>
	/// A cancellable progress dialog for a long upload: shows the message with the percent done,
	/// and when the user cancels, shows the cancelling message and hands the cancellation on.
	/// </summary>
	public class AppProgress
	{
		readonly string _MessageFormat;
		readonly string _CancellingMessage;
		readonly Action<object> _OnCancel;
		int _Percent;
		Progress<string> _Message;
		TaskCompletionSource<bool> _Dialog;

		public AppProgress(int percent, string messageFormat, string cancellingMessage, Action<object> onCancel)
		{
			_Percent = percent;
			_MessageFormat = messageFormat;
			_CancellingMessage = cancellingMessage;
			_OnCancel = onCancel;
			CancelTokenSource = new CancellationTokenSource();
		}

		public CancellationTokenSource CancelTokenSource { get; private set; }

		/// <summary>
		/// Shows the dialog on the screen.
		/// </summary>
		public void New(IContextProvider context)
		{
			_Message = new Progress<string>();
			_Dialog = PlatformTasks.ProgressDialog(context, string.Empty, string.Format(_MessageFormat, _Percent), true, _Message);
			_Dialog.Task.ContinueWith(t => {
				((IProgress<string>)_Message).Report(_CancellingMessage);
				_OnCancel(this);
			}, TaskContinuationOptions.OnlyOnCanceled);
		}

		public void ShowPercent(int percent)
		{
			_Percent = percent;
			if (_Message != null)
				((IProgress<string>)_Message).Report(string.Format(_MessageFormat, percent));
		}

		/// <summary>
		/// Closes the dialog; the work is done.
		/// </summary>
		public void Done()
		{
			if (_Dialog != null)
				_Dialog.TrySetResult(true);
		}
	}
}
