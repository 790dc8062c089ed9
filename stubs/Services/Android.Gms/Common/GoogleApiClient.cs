// Stand-in for Google Play services' Android.Gms.Common.Apis: the client through which the
// app reaches the services' APIs. With no Google Play services on this machine, Connect
// never connects: the connection-failed listeners hear SERVICE_MISSING on the main thread.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Common.Apis
{
    public interface IGoogleApiClientConnectionCallbacks : IJavaObject
    {
        void OnConnected(Bundle connectionHint);

        void OnConnectionSuspended(int cause);
    }

    public interface IGoogleApiClientOnConnectionFailedListener : IJavaObject
    {
        void OnConnectionFailed(ConnectionResult result);
    }

    public interface IResultCallback : IJavaObject
    {
        void OnResult(Java.Lang.Object result);
    }

    public interface IPendingResult : IJavaObject
    {
        void SetResultCallback(IResultCallback callback);
    }

    // One of the services' APIs, as named to GoogleApiClientBuilder.AddApi.
    public sealed class Api : Java.Lang.Object
    {
        public Api(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public interface IGoogleApiClient : IJavaObject
    {
        bool IsConnected { get; }

        void Connect();

        void Disconnect();
    }

    public class GoogleApiClientBuilder : Java.Lang.Object
    {
        readonly Context _Context;
        readonly List<Api> _Apis = new List<Api>();
        readonly List<IGoogleApiClientConnectionCallbacks> _ConnectionCallbacks = new List<IGoogleApiClientConnectionCallbacks>();
        readonly List<IGoogleApiClientOnConnectionFailedListener> _FailedListeners = new List<IGoogleApiClientOnConnectionFailedListener>();

        public GoogleApiClientBuilder(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            _Context = context;
        }

        public GoogleApiClientBuilder AddApi(Api api)
        {
            _Apis.Add(api);
            return this;
        }

        public GoogleApiClientBuilder AddConnectionCallbacks(IGoogleApiClientConnectionCallbacks listener)
        {
            _ConnectionCallbacks.Add(listener);
            return this;
        }

        public GoogleApiClientBuilder AddOnConnectionFailedListener(IGoogleApiClientOnConnectionFailedListener listener)
        {
            _FailedListeners.Add(listener);
            return this;
        }

        public IGoogleApiClient Build()
        {
            if (_Apis.Count == 0)
                throw new InvalidOperationException("must call addApi() to add at least one API");
            // The connection callbacks are not handed to the client, so OnConnected and
            // OnConnectionSuspended are never called. The real client calls OnConnected once it
            // has connected.
            return new Client(_FailedListeners);
        }

        sealed class Client : Java.Lang.Object, IGoogleApiClient
        {
            readonly List<IGoogleApiClientOnConnectionFailedListener> _FailedListeners;
            bool _Connecting;

            public Client(List<IGoogleApiClientOnConnectionFailedListener> failedListeners)
            {
                _FailedListeners = new List<IGoogleApiClientOnConnectionFailedListener>(failedListeners);
            }

            public bool IsConnected
            {
                get { return false; }
            }

            public void Connect()
            {
                if (_Connecting)
                    return;
                _Connecting = true;
                new Handler(Looper.MainLooper).Post(() => {
                    // A Disconnect before this posted step runs clears the flag, so that connect
                    // attempt reports no failure at all.
                    if (!_Connecting)
                        return;
                    _Connecting = false;
                    var result = new ConnectionResult(ConnectionResult.ServiceMissing, null);
                    foreach (var listener in _FailedListeners)
                        listener.OnConnectionFailed(result);
                });
            }

            public void Disconnect()
            {
                _Connecting = false;
            }
        }
    }
}
