// Stand-in for Xamarin.Android's Java.Interop.TypeManager: the map from Java class names to
// managed types that binding assemblies register (their __TypeRegistrations), one lookup per
// Java package.
using System;
using System.Collections.Generic;

namespace Java.Interop
{
    public static class TypeManager
    {
        static readonly object Gate = new object();
        static readonly Dictionary<string, List<Converter<string, Type>>> Packages = new Dictionary<string, List<Converter<string, Type>>>();

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            if (packages == null || lookups == null)
                return;
            lock (Gate)
                for (var i = 0; i < Math.Min(packages.Length, lookups.Length); i++)
                {
                    if (!Packages.TryGetValue(packages[i], out var list))
                        Packages[packages[i]] = list = new List<Converter<string, Type>>();
                    list.Add(lookups[i]);
                }
        }

        // The managed type name a "javaName:ManagedName" table gives a Java class, or null.
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            if (mappings == null || javaType == null)
                return null;
            var prefix = javaType + ":";
            foreach (var m in mappings)
                if (m != null && m.StartsWith(prefix, StringComparison.Ordinal))
                    return m.Substring(prefix.Length);
            return null;
        }

        // The managed type registered for a Java class name ("pkg/name/Class"), or null.
        public static Type GetJavaToManagedType(string javaType)
        {
            if (javaType == null)
                return null;
            var slash = javaType.LastIndexOf('/');
            var package = slash < 0 ? "" : javaType.Substring(0, slash);
            List<Converter<string, Type>> lookups;
            lock (Gate)
                if (!Packages.TryGetValue(package, out lookups))
                    return null;
            foreach (var lookup in lookups.ToArray())
            {
                var t = lookup(javaType);
                if (t != null)
                    return t;
            }
            return null;
        }
    }
}
