using System;

namespace Core
{
    /// <summary>
    /// Reporting through a Progress&lt;T&gt; the code holds as the class (the blob and sticker
    /// downloads): the class reports only through its IProgress&lt;T&gt; interface.
    /// </summary>
    public static class ProgressExtensions
    {
        public static void Report<T>(this Progress<T> progress, T value)
        {
            ((IProgress<T>)progress).Report(value);
        }
    }
}
