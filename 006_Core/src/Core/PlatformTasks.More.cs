using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Html;

namespace Core
{
	public static partial class PlatformTasks
	{
		/// <summary>
		/// The button a plain notice offers (IContextProvider.ShowConfirmationDialog).
		/// </summary>
		public enum DialogAction
		{
			OK
		}

		/// <summary>
		/// Lists the popup's choices under its title on the screen and runs the one picked; once the
		/// token is cancelled a pick runs nothing.
		/// </summary>
		public static Task PresentPopupAsync(IContextProvider context, PopupChoiceDialog popup, CancellationToken cancellationToken)
		{
			var labels = popup.Actions.Keys.ToArray();
			return OptionsSelection(context, popup.Title, labels).ContinueWith(t => {
				if (!cancellationToken.IsCancellationRequested)
					popup.Actions[labels[t.Result]]();
			}, cancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
		}

		/// <summary>
		/// A notice that the work behind a progress report is done.
		/// </summary>
		public static void ShowProgressToast(IContextProvider context, string message)
		{
			Toast(context, message, false);
		}

		/// <summary>
		/// Asks a question answered by one of two options, the first on the left: 0 for the
		/// first, 1 for the second. A cancelTitle or confirmTitle that is not empty labels that
		/// button in place of its option.
		/// </summary>
		public static async Task<int> MessageSelection(IContextProvider context, string title, string message, string titleIconPath, string cancelTitle, string[] options, string confirmTitle)
		{
			var first = string.IsNullOrEmpty(cancelTitle) ? options[0] : cancelTitle;
			var second = string.IsNullOrEmpty(confirmTitle) ? options[1] : confirmTitle;
			var choseSecond = await ConfirmationDialog(context, title, message, first, second, true, string.IsNullOrEmpty(titleIconPath) ? null : titleIconPath);
			return choseSecond ? 1 : 0;
		}

		/// <summary>
		/// Opens an e-mail to recipient with the text as its body.
		/// </summary>
		public static Task<bool> SendMail(IContextProvider context, string body, string recipient, string subject, string purpose)
		{
			return ComposeEmail(context, purpose, recipient, subject, body);
		}
	}
}
