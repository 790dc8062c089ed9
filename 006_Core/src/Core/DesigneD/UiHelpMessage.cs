namespace Core.DesigneD
{
    /// <summary>
    /// A help message by its key, and how it is laid out on screen.
    /// </summary>
    public class UiHelpMessage
    {
        public enum LayoutOptions
        {
            Toast,
        }

        public UiHelpMessage(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }

        public LayoutOptions Layout { get; set; }
    }
}
