// Stand-in for Xamarin.Android's Android.Runtime.ResourceIdManager. The ids in the app's Resource
// classes are final here (no packaged app to match them against), so there is nothing to refresh.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
