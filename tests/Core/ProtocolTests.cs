using System.Runtime.Serialization;
using Core;
using Core.Messaging;
using Gartevia;
using Xunit;

namespace Tests.Core
{
    public class ProtocolTests
    {
        // The frame WsRpcClient puts on the socket: "q" carries a request, "r" a response.
        [DataContract]
        class Frame
        {
            [DataMember(Name = "q")] public LDDeviceToClusterRequestContainer Request;
            [DataMember(Name = "r")] public LDDeviceToClusterResponseContainer Response;
        }

        [Fact]
        public void ARequestAndItsResponseCrossTheWireInTheClientsEncoding()
        {
            var encoder = new WsRpcEncoder<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer>();
            var request = encoder.EncodeCall(new LDGetDirtyFeedsRequest { Since = 1234 });
            request.SequenceNumber = 7;

            var sent = (Frame)JsonUtils.DeserializeSmile(JsonUtils.SerializeSmile(new Frame { Request = request }), typeof(Frame));
            Assert.Equal(7, sent.Request.SequenceNumber);
            Assert.Equal(1234, sent.Request.Inbox.GetDirtyFeeds.Since);

            var reply = new Frame
            {
                Response = new LDDeviceToClusterResponseContainer
                {
                    SequenceNumber = 7,
                    Inbox = new LDDeviceToClusterInboxResponseProtocol { DirtyFeeds = new LDDirtyFeedsResponse { Window = 30 } },
                },
            };
            var received = (Frame)JsonUtils.DeserializeSmile(JsonUtils.SerializeSmile(reply), typeof(Frame));
            Assert.Equal(7, received.Response.SequenceNumber);
            Assert.Equal(30, received.Response.Inbox.DirtyFeeds.Window);
        }
    }
}
