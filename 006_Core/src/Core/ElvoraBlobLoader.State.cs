namespace Core
{
    public partial class ElvoraBlobLoader
    {
        /// <summary>
        /// Progress notes of the loader's downloads, written to the log.
        /// </summary>
        static class State
        {
            public static void StatusUpdate(object source, string format, params object[] args)
            {
                Logger.WriteLine(format, args);
            }
        }
    }
}
