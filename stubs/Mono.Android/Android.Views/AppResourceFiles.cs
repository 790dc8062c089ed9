// Part of the stand-in for Android's resource system: what aapt compiles into the app package.
// Here the app's resource files are read as they are, from a folder: $APP_RESOURCES_DIR, else
// Resources/ beside the assembly that holds the app's Resource class. An id is turned into its
// name (and back) through the app's generated Resource class (Resource.Layout, Resource.Id, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Views
{
    internal static class AppResourceFiles
    {
        static readonly object _Lock = new object();
        static readonly Dictionary<string, Dictionary<string, int>> _ByName = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<string, Dictionary<int, string>> _ById = new Dictionary<string, Dictionary<int, string>>();
        static Dictionary<string, string> _Strings;
        static int _AssemblyCount;
        static string _Folder;

        // The resource folder: the one that holds layout/, values/, menu/...
        internal static string Folder
        {
            get
            {
                lock (_Lock)
                {
                    if (_Folder != null)
                        return _Folder;
                    var fromEnv = Environment.GetEnvironmentVariable("APP_RESOURCES_DIR");
                    if (!string.IsNullOrEmpty(fromEnv))
                        return _Folder = fromEnv;
                    var layout = ResourceClasses("Layout").FirstOrDefault();
                    var baseDir = layout != null && !string.IsNullOrEmpty(layout.Assembly.Location)
                        ? Path.GetDirectoryName(layout.Assembly.Location)
                        : AppContext.BaseDirectory;
                    return _Folder = Path.Combine(baseDir, "Resources");
                }
            }
        }

        // The name of a resource id of a kind ("Layout", "Id", "String", "Menu"...), or null.
        internal static string NameOf(string kind, int id)
        {
            string name;
            return Table(kind, out _).TryGetValue(id, out name) ? name : null;
        }

        // The name of a resource id of any kind (styleable indexes aside), or null.
        internal static string NameOf(int id)
        {
            var kinds = ResourceClasses(null).Select(t => t.Name).Where(k => k != "Styleable").Distinct().ToList();
            return kinds.Select(k => NameOf(k, id)).FirstOrDefault(n => n != null);
        }

        // The id that the app's Resource class gives a name of a kind, or 0.
        internal static int IdOf(string kind, string name)
        {
            Dictionary<string, int> byName;
            Table(kind, out byName);
            int id;
            return name != null && byName.TryGetValue(name, out id) ? id : 0;
        }

        // The file res/<folder>/<name>.xml, or null when there is none.
        internal static XDocument Load(string folder, string name)
        {
            if (name == null)
                return null;
            // The package holds resource files under lower-case names; the Resource class keeps the casing.
            var path = Path.Combine(Folder, folder, name + ".xml");
            if (!File.Exists(path))
                path = Path.Combine(Folder, folder, name.ToLowerInvariant() + ".xml");
            return File.Exists(path) ? XDocument.Load(path) : null;
        }

        // The picture file of a drawable: res/drawable*/<name>.<png|jpg|gif|webp>, or null.
        internal static string FindDrawable(string name)
        {
            if (name == null || !Directory.Exists(Folder))
                return null;
            foreach (var dir in Directory.GetDirectories(Folder, "drawable*").OrderBy(d => d, StringComparer.Ordinal))
            {
                foreach (var ext in new[] { ".png", ".jpg", ".gif", ".webp" })
                {
                    var path = Path.Combine(dir, name + ext);
                    if (File.Exists(path))
                        return path;
                }
            }
            return null;
        }

        // What a resource reference ("@string/x") or a literal in a resource file stands for.
        internal static string ResolveText(string value)
        {
            if (value == null || !value.StartsWith("@string/", StringComparison.Ordinal))
                return value;
            return GetString(value.Substring("@string/".Length));
        }

        internal static string GetString(string name)
        {
            lock (_Lock)
            {
                if (_Strings == null)
                {
                    _Strings = new Dictionary<string, string>();
                    var values = Path.Combine(Folder, "values");
                    if (Directory.Exists(values))
                    {
                        foreach (var file in Directory.GetFiles(values, "*.xml"))
                        {
                            // A dimension is kept as "dimen/<name>".
                            foreach (var s in XDocument.Load(file).Root.Elements().Where(e => e.Name == "string" || e.Name == "dimen"))
                            {
                                var key = (string)s.Attribute("name");
                                if (key != null)
                                    _Strings[(s.Name == "dimen" ? "dimen/" : "") + key] = Unescape(s.Value);
                            }
                        }
                    }
                }
                string text;
                return _Strings.TryGetValue(name, out text) ? text : null;
            }
        }

        // "@+id/name" or "@id/name" to the value of Resource.Id.name (0 when the app has none);
        // "@android:id/name" to the platform's id, Android.Resource.Id's field of that name
        // (android:id/text1 is Android.Resource.Id.Text1).
        internal static int ResolveId(string value)
        {
            if (value == null)
                return 0;
            var slash = value.IndexOf('/');
            if (slash < 0 || !value.StartsWith("@", StringComparison.Ordinal))
                return 0;
            var name = value.Substring(slash + 1);
            if (value.StartsWith("@android:", StringComparison.Ordinal))
                return (int?)typeof(global::Android.Resource.Id).GetField(char.ToUpperInvariant(name[0]) + name.Substring(1))?.GetValue(null) ?? 0;
            return IdOf("Id", name);
        }

        static string Unescape(string text)
        {
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                text = text.Substring(1, text.Length - 2);
            return text.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\t", "\t");
        }

        // The ids of a kind, both ways, from the Resource+<kind> classes of the loaded assemblies
        // (made again when more assemblies are loaded).
        static Dictionary<int, string> Table(string kind, out Dictionary<string, int> byName)
        {
            lock (_Lock)
            {
                var count = AppDomain.CurrentDomain.GetAssemblies().Length;
                if (count != _AssemblyCount)
                {
                    _ByName.Clear();
                    _ById.Clear();
                    _AssemblyCount = count;
                }
                Dictionary<int, string> byId;
                if (!_ById.TryGetValue(kind, out byId))
                {
                    byId = new Dictionary<int, string>();
                    byName = new Dictionary<string, int>();
                    foreach (var type in ResourceClasses(kind))
                    {
                        foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            if (field.FieldType != typeof(int))
                                continue;
                            var value = (int)field.GetValue(null);
                            if (!byName.ContainsKey(field.Name))
                                byName[field.Name] = value;
                            if (!byId.ContainsKey(value))
                                byId[value] = field.Name;
                        }
                    }
                    _ById[kind] = byId;
                    _ByName[kind] = byName;
                }
                byName = _ByName[kind];
                return byId;
            }
        }

        // The nested classes Resource+<kind> (every kind when null) of the loaded assemblies, the
        // app's (the biggest) first.
        static IEnumerable<Type> ResourceClasses(string kind)
        {
            var suffix = ".Resource+" + kind;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(LoadableTypes)
                .Where(t => t.FullName != null && (kind == null ? t.IsNested && t.DeclaringType.Name == "Resource" && !t.DeclaringType.IsNested : t.FullName.EndsWith(suffix, StringComparison.Ordinal)))
                .OrderByDescending(t => t.GetFields(BindingFlags.Public | BindingFlags.Static).Length);
        }

        internal static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            var name = assembly.GetName().Name;
            if (name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal) || name == "mscorlib" || name == "netstandard")
                return Type.EmptyTypes;
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
