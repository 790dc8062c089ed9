// Stand-in for Xamarin.Android's manifest attributes in Android.Content ([BroadcastReceiver],
// [ContentProvider], [GrantUriPermission]): plain attributes a host runner reads by reflection.
using System;

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public string Permission { get; set; }
        public string Process { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ContentProviderAttribute : Attribute
    {
        /// <summary>
        /// A null authorities array becomes an empty one in this stub, whereas Xamarin.Android's
        /// constructor throws on null (and on an empty array).
        /// </summary>
        public ContentProviderAttribute(string[] authorities) { Authorities = authorities ?? new string[0]; }

        public string[] Authorities { get; }
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public bool GrantUriPermissions { get; set; }
        public string Permission { get; set; }
        public string ReadPermission { get; set; }
        public string WritePermission { get; set; }
        public bool Syncable { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class GrantUriPermissionAttribute : Attribute
    {
        public string Path { get; set; }
        public string PathPattern { get; set; }
        public string PathPrefix { get; set; }
    }
}
