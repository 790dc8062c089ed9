// Stand-in for Mono.Android.Export's Java.Interop.ExportAttribute: exports a managed method to
// Java under a name (for a web view's script bridge). Kept as a plain attribute.
using System;

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }

        public ExportAttribute(string name) { Name = name; }

        public string Name { get; }

        public string SuperArgumentsString { get; set; }

        public Type[] Throws { get; set; }
    }
}
