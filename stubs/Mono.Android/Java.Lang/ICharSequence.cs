// Stand-in for Java.Lang.ICharSequence (java.lang.CharSequence) and the string helpers
// Xamarin.Android adds for it.
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Conversions between .NET strings and Java char sequences keep null arrays and null elements
    /// null.
    /// </summary>
    public interface ICharSequence : IJavaObject
    {
        int Length();
        char CharAt(int index);
        ICharSequence SubSequence(int start, int end);
        string ToString();
    }

    public static class StringExtensions
    {
        public static ICharSequence ToJavaString(this string value) => value == null ? null : new String(value);
    }

    public static class CharSequence
    {
        public static ICharSequence[] ArrayFromStringArray(string[] values) =>
            values?.Select(v => (ICharSequence)(v == null ? null : new String(v))).ToArray();

        public static string[] ArrayToStringArray(ICharSequence[] values) =>
            values?.Select(v => v?.ToString()).ToArray();
    }
}
