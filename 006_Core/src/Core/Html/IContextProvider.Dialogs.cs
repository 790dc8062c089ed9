using System;
using System.Threading.Tasks;

namespace Core.Html
{
    /// <summary>
    /// The dialogs and messages a view model shows on its screen, over PlatformTasks.
    /// </summary>
    public partial interface IContextProvider
    {
        /// <summary>
        /// Asks a yes/no question (PlatformTasks.ConfirmationDialog): true for confirmTitle.
        /// </summary>
        Task<bool> ConfirmationDialog(string title, string message, string cancelTitle = "Cancel", string confirmTitle = "OK")
        {
            return PlatformTasks.ConfirmationDialog(this, title, message, cancelTitle, confirmTitle);
        }

        /// <summary>
        /// Offers two answers: true for the first, false for the second.
        /// </summary>
        Task<bool> ShowChoiceDialog(string title, string message, string firstChoice, string secondChoice)
        {
            return PlatformTasks.ConfirmationDialog(this, title, message, secondChoice, firstChoice);
        }

        /// <summary>
        /// A notice with the one button the action names (OK).
        /// </summary>
        Task ShowConfirmationDialog(string title, string message, PlatformTasks.DialogAction action)
        {
            return PlatformTasks.ConfirmationDialog(this, title, message, null, action.ToString());
        }

        Task ShowAlertDialog(string title, string message)
        {
            return PlatformTasks.AlertDialog(this, title, message);
        }

        /// <summary>
        /// Tells of an error where no dialog can be shown (see PlatformCanShowRichUI): logs it with
        /// its exception and shows the message as a long toast.
        /// </summary>
        Task ShowErrorMessage(string message, int code, string title = null, Exception ex = null)
        {
            Logger.WriteLine("Error {0} {1}: {2} {3}", code, title, message, ex);
            PlatformTasks.Toast(this, message, true);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sends a text message into the feed (Sendable.SendTextToFeed).
        /// </summary>
        Task SendTextMessage(string text, long feedId)
        {
            return Sendable.SendTextToFeed(text, feedId, this);
        }
    }
}
