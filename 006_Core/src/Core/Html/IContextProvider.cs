namespace Core.Html
{
    /// <summary>
    /// A screen that view models and platform tasks can reach a context through: the app's
    /// activities, fragments and services implement it (App.Droid.BaseActivity,
    /// ViewModelFragment, OobService, ...), and IContextProviderExtensions.GetContext turns it
    /// into the Activity that shows dialogs and starts intents.
    /// </summary>
    public interface IContextProvider
    {
    }
}
