/*
 * Exception whose message names the feed passed in as a string.
 */
using System;

namespace Core
{
    public class NoLongerInFeedException : Exception
    {
        public NoLongerInFeedException (string feed)
            : base (String.Format ("No longer in feed {0}", feed))
        {
        }
    }
}
