// Stand-in for Xamarin.Android's Android.Views.StatusBarVisibility: the system UI flags a view sets.
namespace Android.Views
{
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }
}
