// Stand-in for Xamarin.Android's Android.Text.SpanTypes: how a span grows when text is inserted at its ends.
using System;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
    }
}
