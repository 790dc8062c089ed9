// Stand-in for Android.Content.TrimMemory and ComponentLevel (the older name of the same levels):
// how hard the system asks a component to free memory.
namespace Android.Content
{
    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5,
    }

    public enum ComponentLevel
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
    }
}
