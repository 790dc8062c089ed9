using System;
using Core.Model;

namespace Core.Messaging
{
    /// <summary>
    /// A client of the identity provider of its own, used one request at a time and waited on
    /// (the account screen's identity removal): the app's service configuration and this device's
    /// key; disposing it closes its socket.
    /// </summary>
    public partial class WsRpcClient<RequestContainer, ResponseContainer> : IDisposable
    {
        public class SyncResponse
        {
            public Gartevia.LDAccountDetailsResponse IdentityRemoveReport;
        }

        public WsRpcClient()
            : this("idp", "/device", GarteviaClient.LoadServiceConfiguration(),
                   App.Shared.Storage.Locked(sc => sc.Messaging.Device.DeviceKey),
                   new WsRpcEncoder<RequestContainer, ResponseContainer>())
        {
        }

        /// <summary>
        /// Opens the connection and waits until the provider has authenticated this device.
        /// </summary>
        public void Connect()
        {
            IncrementInterest();
            _Authenticated.Task.Wait();
        }

        /// <summary>
        /// Removes the identity from this device's account (the provider's unlink request) and
        /// reports how it went: Stat OK, or Error with the refusal's message.
        /// </summary>
        public SyncResponse SendRequest(Gartevia.LDIdentityRemoveReportRequest request)
        {
            var report = new Gartevia.LDAccountDetailsResponse();
            try
            {
                Call(new Gartevia.LDUnlinkIdentityRequest
                {
                    Identity = Gartevia.LDIdentity.Create(request.Principal),
                    Account = AppSupport.Shared.MyAccount,
                }).Wait();
                report.Stat = Gartevia.LDNotificationStat.OK;
            }
            catch (AggregateException e)
            {
                report.Stat = Gartevia.LDNotificationStat.Error;
                report.ErrorMessage = e.InnerException.Message;
            }
            return new SyncResponse { IdentityRemoveReport = report };
        }

        public void Dispose()
        {
            Abort();
        }
    }
}
