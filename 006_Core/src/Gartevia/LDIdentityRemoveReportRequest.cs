using Core;

namespace Gartevia
{
    /// <summary>
    /// The account screen's request to remove an identity from the account; the client sends it
    /// as the provider's LDUnlinkIdentityRequest (WsRpcClient.SendRequest).
    /// </summary>
    public class LDIdentityRemoveReportRequest
    {
        public RawIdentity Principal;
    }
}
