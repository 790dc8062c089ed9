/*
 * Builds two RPC client tasks lazily: the identity client waits for a private key set through
 * PrivateKey, and the cluster client also waits for an identity set through AccountCluster, so
 * neither task finishes until its values are supplied. Service configuration is read once in the
 * constructor, from a file named by APP_SERVICE_CONFIG or else from an embedded resource. The
 * constructor also creates a message processor, consumer, sender and blob processor, each given
 * this client. StartDataSync starts those four once, and StopDataSync stops them and waits for
 * their tasks.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Messaging
{
    public class GarteviaIsShort : Exception
    {
    }

    public partial class GarteviaClient : IDisposable
    {
        private Task _MessageConsumerTask;
        private Task _BlobProcessorTask;
        private Task _MessageSenderTask;
        private Task _MessageProcessorTask;

        public GarteviaBlobProcessor BlobProcessor { get; private set; }
        public GarteviaMessageConsumer MessageConsumer { get; private set; }
        public GarteviaMessageProcessor MessageProcessor { get; private set; }
        public GarteviaMessageSender MessageSender { get; private set; }

        /// <summary>
        /// Completed by the PrivateKey setter. TrySetResult keeps the first value and quietly
        /// ignores later ones, so the key cannot be replaced once set.
        /// </summary>
        private readonly TaskCompletionSource<byte[]> _PrivateKey =
            new TaskCompletionSource<byte[]>();

        private readonly Gartevia.ClusterIdentities _Configuration;

        /// <summary>
        /// Follows the same one-shot rule as the key: the first ClientIdentity assigned wins, and
        /// GetAccountClusterAsync returns this task.
        /// </summary>
        private readonly TaskCompletionSource<ClientIdentity> _AccountCluster =
            new TaskCompletionSource<ClientIdentity>();

        public readonly WsRpcEncoder<Gartevia.LDDeviceToIdpRequestContainer,
            Gartevia.LDDeviceToIdpResponseContainer> IdpEncoder =
                new WsRpcEncoder<Gartevia.LDDeviceToIdpRequestContainer,
                    Gartevia.LDDeviceToIdpResponseContainer>();

        public readonly WsRpcEncoder<Gartevia.LDDeviceToClusterRequestContainer,
            Gartevia.LDDeviceToClusterResponseContainer> MsgEncoder =
                new WsRpcEncoder<Gartevia.LDDeviceToClusterRequestContainer,
                    Gartevia.LDDeviceToClusterResponseContainer>();

        public Task<WsRpcClient<Gartevia.LDDeviceToIdpRequestContainer,
            Gartevia.LDDeviceToIdpResponseContainer>> IdpClient { get; private set; }

        public Task<WsRpcClient<Gartevia.LDDeviceToClusterRequestContainer,
            Gartevia.LDDeviceToClusterResponseContainer>> MsgClient { get; private set; }

        public byte[] PrivateKey
        {
            set { _PrivateKey.TrySetResult(value); }
        }

        public GarteviaClient()
        {
            _Configuration = LoadServiceConfiguration();
            IdpClient = Task.Run(async () =>
            {
                // Task.Run moves this wait off the caller's thread, so the constructor returns at
                // once and IdpClient stays incomplete until a key is set.
                var privateKey = await _PrivateKey.Task;
                return new WsRpcClient<Gartevia.LDDeviceToIdpRequestContainer,
                    Gartevia.LDDeviceToIdpResponseContainer>(
                        "idp", "/device", _Configuration, privateKey, IdpEncoder);
            });
            MsgClient = Task.Run(async () =>
            {
                var privateKey = await _PrivateKey.Task;
                // Both the key and the identity must be set, in either order, before the cluster
                // client is built. Its first argument comes from identity.Cluster, where the
                // identity client passes the fixed name "idp".
                var identity = await _AccountCluster.Task;
                return new WsRpcClient<Gartevia.LDDeviceToClusterRequestContainer,
                    Gartevia.LDDeviceToClusterResponseContainer>(
                        identity.Cluster, "/device", _Configuration, privateKey, MsgEncoder);
            });
            MessageProcessor = new GarteviaMessageProcessor(this);
            MessageConsumer = new GarteviaMessageConsumer(this);
            MessageSender = new GarteviaMessageSender(this);
            BlobProcessor = new GarteviaBlobProcessor(this);
        }

        public ClientIdentity AccountCluster
        {
            set { _AccountCluster.TrySetResult(value); }
        }

        public Task<ClientIdentity> GetAccountClusterAsync()
        {
            return _AccountCluster.Task;
        }

        public class ClientIdentity
        {
            public string Account;
            public string Cluster;
        }

        public async void StartDataSync()
        {
            // The sender task stands for the whole set being started, so a second call starts
            // nothing.
            if (_MessageSenderTask != null)
                return;

            _MessageSenderTask = MessageSender.Start();
            _MessageProcessorTask = MessageProcessor.Start();
            _BlobProcessorTask = BlobProcessor.Start();
            _MessageConsumerTask = MessageConsumer.Start();
        }

        public void Dispose()
        {
        }

        public async Task StopDataSync()
        {
            Logger.WriteLine("Halting data sync\n{0}", Environment.StackTrace);
            // The sender task also tells whether the four were ever started; if it is null, there
            // is nothing to stop or await.
            if (_MessageSenderTask == null)
            {
                Logger.WriteLine("was never started");
                return;
            }

            MessageSender.Stop();
            MessageProcessor.Stop();
            BlobProcessor.Stop();
            MessageConsumer.Stop();

            // Completes only after all four tasks end; if any of them faulted, awaiting here
            // rethrows that exception.
            await Task.WhenAll(
                _MessageConsumerTask, _MessageSenderTask, _BlobProcessorTask, _MessageProcessorTask);
        }

        public void SetPipelineProvider<TStorageContext>(IPipelineProvider<TStorageContext> provider)
            where TStorageContext : YeouijuStorageContext
        {
            MessageProcessor.SetPipelineProvider(provider);
        }

        public static Gartevia.ClusterIdentities LoadServiceConfiguration()
        {
            // A service on another machine (or a local stand-in) is named by a file of the same
            // shape, given in APP_SERVICE_CONFIG.
            var path = Environment.GetEnvironmentVariable("APP_SERVICE_CONFIG");
            if (!String.IsNullOrEmpty(path))
                using (var f = System.IO.File.OpenRead(path))
                    return new Gartevia.ClusterIdentities(f);
            // Single throws unless exactly one manifest resource name contains "pk.json", so
            // adding a second matching resource breaks loading.
            using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                Assembly.GetExecutingAssembly().GetManifestResourceNames().Single(x => x.Contains("pk.json"))))
            {
                return new Gartevia.ClusterIdentities(s);
            }
        }
    }
}
