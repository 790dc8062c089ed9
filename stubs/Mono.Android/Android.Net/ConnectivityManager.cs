// Stand-in for Android.Net.ConnectivityManager and NetworkInfo: the device's network. The
// stand-in device is connected the way its host is: an active network when any of the host's
// interfaces is up (reported as Wi-Fi).
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Android.Runtime;

namespace Android.Net
{
    /// <summary>
    /// Any host interface that is up and not loopback counts as one Wi-Fi network. No
    /// ACCESS_NETWORK_STATE permission is checked, unlike Android.
    /// </summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        internal ConnectivityManager() { }

        protected ConnectivityManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                bool up;
                try
                {
                    up = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                }
                catch (NetworkInformationException)
                {
                    up = false;
                }
                return up ? new NetworkInfo(ConnectivityType.Wifi) : null;
            }
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type) { Type = type; }

        protected NetworkInfo(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ConnectivityType Type { get; }

        public string TypeName => Type == ConnectivityType.Wifi ? "WIFI" : "MOBILE";

        public bool IsConnected => true;

        public bool IsConnectedOrConnecting => true;

        public bool IsAvailable => true;

        public bool IsRoaming => false;
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        Ethernet = 9,
    }
}
