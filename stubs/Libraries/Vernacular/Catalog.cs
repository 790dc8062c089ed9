// Replaces the Vernacular localization library's Catalog (not served by any registry):
// it holds no translations, so every lookup answers the message it was given, in the
// singular or plural form the count asks for. The translator comments are kept by the
// callers only for translators and change nothing here.
using System;
using System.Globalization;

namespace Vernacular
{
    public static class Catalog
    {
        public static string GetString(string message, string comment = null)
        {
            return message;
        }

        // Marks a message that is not sent to translators; it reads the same as GetString.
        public static string DisabledGetString(string message, string comment = null)
        {
            return message;
        }

        public static string GetPluralString(string singularMessage, string pluralMessage, int n, string comment = null)
        {
            return n == 1 ? singularMessage : pluralMessage;
        }

        public static string Format(string format, params object[] args)
        {
            if (format == null)
                return null;
            return String.Format(CultureInfo.CurrentCulture, format, args);
        }

        // Drops what was looked up for the former language; with no translations held,
        // there is nothing to drop.
        public static void Reset()
        {
        }
    }
}
