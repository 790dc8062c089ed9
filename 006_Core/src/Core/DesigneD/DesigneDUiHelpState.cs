using System;
using System.Threading.Tasks;

namespace Core.DesigneD
{
    /// <summary>
    /// The help messages screens show the user along the way (the sign-up's "PhonePIN1",
    /// "EmailMobileLink2"), each by its key. The project carries no text for these keys, so a
    /// message is not put on screen: PresentMessage answers true, nothing being left up to wait
    /// for, and the dismissal callback is not called.
    /// </summary>
    public class DesigneDUiHelpState
    {
        public static readonly DesigneDUiHelpState Shared = new DesigneDUiHelpState();

        /// <summary>
        /// Shows the message; true when nothing of it stays on screen, false when it does, in
        /// which case dismissed is called once the user has seen it.
        /// </summary>
        public Task<bool> PresentMessage(UiHelpMessage message, Action dismissed)
        {
            Logger.WriteLine("Help message {0} has no text to show", message.Key);
            return Task.FromResult(true);
        }
    }
}
