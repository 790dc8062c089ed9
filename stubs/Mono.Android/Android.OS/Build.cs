// Stand-in for Android.OS.Build: what device this is. The stand-in reports a generic device on
// API level 21 (Lollipop).
namespace Android.OS
{
    /// <summary>
    /// These are fixed values for a generic Lollipop device at API level 21. Nothing is read from
    /// hardware or system properties.
    /// </summary>
    public static class Build
    {
        public const string Unknown = "unknown";
        public static readonly string Manufacturer = "generic";
        public static readonly string Model = "stand-in";
        public static readonly string Brand = "generic";
        public static readonly string Device = "generic";
        public static readonly string Product = "stand-in";
        public static readonly string Fingerprint = "generic/stand-in/generic:5.0/LRX21/1:user/release-keys";
        public static readonly string Serial = Unknown;

        public static class VERSION
        {
            public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.Lollipop;
            public static readonly string Release = "5.0";
            public static readonly string Sdk = "21";
            public static readonly string Incremental = "1";
        }
    }

    public enum BuildVersionCodes
    {
        Base = 1,
        Donut = 4,
        Eclair = 5,
        Froyo = 8,
        Gingerbread = 9,
        GingerbreadMr1 = 10,
        Honeycomb = 11,
        HoneycombMr1 = 12,
        HoneycombMr2 = 13,
        IceCreamSandwich = 14,
        IceCreamSandwichMr1 = 15,
        JellyBean = 16,
        JellyBeanMr1 = 17,
        JellyBeanMr2 = 18,
        Kitkat = 19,
        KitkatWatch = 20,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        CurDevelopment = 10000,
    }
}
