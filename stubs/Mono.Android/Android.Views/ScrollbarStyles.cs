// Stand-in for Xamarin.Android's Android.Views.ScrollbarStyles: where a view draws its scroll bars.
namespace Android.Views
{
    public enum ScrollbarStyles
    {
        InsideOverlay = 0,
        InsideInset = 16777216,
        OutsideOverlay = 33554432,
        OutsideInset = 50331648,
    }
}
