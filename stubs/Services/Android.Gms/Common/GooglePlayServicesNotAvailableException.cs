// Stand-in for Google Play services' GooglePlayServicesNotAvailableException: what a maps or
// services call throws when the services are not on the device.
namespace Android.Gms.Common
{
    public class GooglePlayServicesNotAvailableException : Java.Lang.Exception
    {
    }
}
