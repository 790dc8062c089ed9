namespace Core
{
    /// <summary>
    /// Progress notes of the app's background work (ElvoraBlobLoader's downloads), written to the log.
    /// </summary>
    public static class State
    {
        public static void StatusUpdate(object source, string format, params object[] args)
        {
            Logger.WriteLine(format, args);
        }
    }
}
