namespace Core.MapService
{
    /// <summary>
    /// A map service as offered in the settings: which provider, the name shown for it, and
    /// whether it is offered at all.
    /// </summary>
    public class MapServiceProviderItem
    {
        public MapServiceProviderItem(MapServiceProvider provider, string displayText, bool enabled)
        {
            Provider = provider;
            DisplayText = displayText;
            Enabled = enabled;
        }

        public MapServiceProvider Provider { get; private set; }

        public string DisplayText { get; private set; }

        public bool Enabled { get; private set; }
    }
}
