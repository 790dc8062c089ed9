using Gartevia;

using Core.Model;
using Core.Protocol;
using Core.Util;

using C5;
using Newtonsoft.Json.Linq;

namespace Core.Messaging {
    /// <summary>
    /// Data structure that wraps an MOutgoing record together with the process
    /// to be used to send messages of that type. It's used by both inbound and
    /// outbound data processing.
    /// </summary>
    public class OutboundRequest {
        public MOutgoing Record;
        public IPersistentRequestHandler Handler;

        private ExponentialBackoff _Backoff;
        /// <summary>
        /// Created lazily on first use because it depends on the handler's slice, so requests
        /// sharing a slice get backoff built from the same value.
        /// </summary>
        public ExponentialBackoff Backoff {
            get {
                if (_Backoff == null) {
                    // Throws if Handler has not been assigned yet.
                    _Backoff = Pipeline.CreateBackoffForSlice(Handler.Slice);
                }
                return _Backoff;
            }
        }
    }
}
