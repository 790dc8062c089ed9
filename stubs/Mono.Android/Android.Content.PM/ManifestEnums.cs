// Stand-in for Android.Content.PM's manifest enums: launch modes, screen orientations,
// configuration changes and permission protection levels.
using System;

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        ReverseLandscape = 8,
        ReversePortrait = 9,
        FullSensor = 10,
        UserLandscape = 11,
        UserPortrait = 12,
        FullUser = 13,
        Locked = 14,
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1,
        Mnc = 2,
        Locale = 4,
        Touchscreen = 8,
        Keyboard = 16,
        KeyboardHidden = 32,
        Navigation = 64,
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        /// <summary>
        /// Android's Density change (4096) has no member in this stub, so that bit cannot be named
        /// here.
        /// </summary>
        LayoutDirection = 8192,
        FontScale = 1073741824,
    }

    public enum Protection
    {
        Normal = 0,
        Dangerous = 1,
        Signature = 2,
        SignatureOrSystem = 3,
    }
}
