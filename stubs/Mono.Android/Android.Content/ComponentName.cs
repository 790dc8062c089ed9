// Stand-in for Android.Content.ComponentName: a package and a class name.
using System;
using Android.Runtime;

namespace Android.Content
{
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }

        public ComponentName(Context pkg, string cls) : this(pkg?.PackageName, cls) { }

        /// <summary>
        /// Uses the .NET full type name here; Xamarin.Android uses the type's Java class name,
        /// which can differ.
        /// </summary>
        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName, cls?.FullName) { }

        public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg?.PackageName, cls?.Name) { }

        public string PackageName { get; }

        public string ClassName { get; }

        public string ShortClassName => ClassName != null && PackageName != null && ClassName.StartsWith(PackageName + ".") ? ClassName.Substring(PackageName.Length) : ClassName;

        public string FlattenToString() => PackageName + "/" + ClassName;

        public string FlattenToShortString() => PackageName + "/" + ShortClassName;

        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";
        public override bool Equals(object obj) => obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName;
        public override int GetHashCode() => (PackageName + "/" + ClassName).GetHashCode();
    }
}
