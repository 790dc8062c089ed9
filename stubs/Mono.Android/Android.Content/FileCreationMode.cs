// Stand-in for Android.Content.FileCreationMode and Bind (the flags of Context.OpenFileOutput,
// GetSharedPreferences and BindService).
using System;

namespace Android.Content
{
    [Flags]
    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        MultiProcess = 4,
        Append = 32768,
    }

    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1,
        DebugUnbind = 2,
        NotForeground = 4,
        Important = 64,
    }
}
