using System;
using System.Threading;

namespace Core
{
    /// <summary>
    /// A time limit for the requests made inside a using block: CancelToken, read in the block,
    /// is cancelled once the limit has passed (StallableHttp's stall token). Blocks nest; leaving
    /// one restores the enclosing block's token.
    /// </summary>
    public sealed class AutoResponseCanceller : IDisposable
    {
        static readonly AsyncLocal<CancellationTokenSource> _Current = new AsyncLocal<CancellationTokenSource>();

        readonly CancellationTokenSource _Source;
        readonly CancellationTokenSource _Enclosing;

        public AutoResponseCanceller(int milliseconds)
        {
            _Enclosing = _Current.Value;
            _Source = new CancellationTokenSource(milliseconds);
            _Current.Value = _Source;
        }

        public static CancellationToken CancelToken
        {
            get
            {
                var source = _Current.Value;
                return source == null ? CancellationToken.None : source.Token;
            }
        }

        public void Dispose()
        {
            _Current.Value = _Enclosing;
            _Source.Dispose();
        }
    }
}
