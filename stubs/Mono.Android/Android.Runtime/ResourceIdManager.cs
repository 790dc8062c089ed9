// Stand-in for Xamarin.Android's Android.Runtime.ResourceIdManager. The ids in the app's Resource
// classes are final here (nothing to refresh); it also maps ids to their entry names and back,
// from the nested classes (Resource.String, Resource.Id, …) of the loaded assemblies' Resource types.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        static readonly object Gate = new object();
        static Dictionary<int, string> _Names;
        static Dictionary<string, int> _Ids;
        static int _AssemblyCount;

        public static void UpdateIdValues() { }

        static void Load()
        {
            lock (Gate)
            {
                // Read again when assemblies were loaded since (the app's may come after the first ask).
                var count = AppDomain.CurrentDomain.GetAssemblies().Length;
                if (_Names != null && count == _AssemblyCount)
                    return;
                _AssemblyCount = count;
                var names = new Dictionary<int, string>();
                var ids = new Dictionary<string, int>(StringComparer.Ordinal);
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (asm.IsDynamic)
                        continue;
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                    foreach (var t in types)
                    {
                        if (t.Name != "Resource" || t.IsNested)
                            continue;
                        foreach (var kind in t.GetNestedTypes())
                            foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                            {
                                if (f.FieldType != typeof(int))
                                    continue;
                                var id = (int)f.GetValue(null);
                                names[id] = f.Name;
                                ids[kind.Name.ToLowerInvariant() + "/" + f.Name] = id;
                            }
                    }
                }
                _Ids = ids;
                _Names = names;
            }
        }

        internal static string EntryName(int id)
        {
            Load();
            return _Names.TryGetValue(id, out var n) ? n : null;
        }

        internal static int IdOf(string type, string name)
        {
            Load();
            return name != null && type != null && _Ids.TryGetValue(type.ToLowerInvariant() + "/" + name, out var id) ? id : 0;
        }
    }
}
