using System.Threading.Tasks;
using Android.Widget;
using Core.Html;

namespace Core
{
    public partial class PlatformBinding<TNativeBinding>
    {
        /// <summary>
        /// A confirmation dialog with a check box under its message (the option, checked as
        /// optionDefault says): the result tells whether the user confirmed and whether the option
        /// was checked then. Dismissing the dialog cancels the task.
        /// </summary>
        public Task<DialogResult> ConfirmWithOption(string title, string message, string optionText, bool optionDefault,
            string cancelTitle, string confirmTitle)
        {
            var completion = new TaskCompletionSource<DialogResult>();
            Dispatch(b => {
                var context = b.GetContext();
                var option = new CheckBox(context) { Text = optionText, Checked = optionDefault };
                var fragment = new PromptForConfirmationDialogFragment(
                    title, message, cancelTitle, confirmTitle, false, option);
                ExceptionSupport.DieOnException(
                    fragment.Task.ContinueWith(t => {
                        if (t.IsCanceled)
                            completion.TrySetCanceled();
                        else
                            completion.TrySetResult(new DialogResult { IsConfirmed = t.Result, OptionSelected = option.Checked });
                    }, TaskContinuationOptions.ExecuteSynchronously));
                fragment.Show(context.FragmentManager, "dialog");
            });
            return completion.Task;
        }
    }
}
