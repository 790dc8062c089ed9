/*
 * Exception thrown by the badge code; the wrapping constructor keeps the inner exception's
 * message.
 */
using System;

namespace App.Droid
{
    public class ShortcutBadgeException : Exception
    {
        public ShortcutBadgeException(string message) : base(message)
        {
        }

        public ShortcutBadgeException(Exception e) : base(e.Message, e)
        {
        }
    }
}
