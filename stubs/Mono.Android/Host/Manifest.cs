// Stands in for the Android host: the app's manifest, as the build writes it from the manifest
// attributes ([Activity], [Service], [BroadcastReceiver], their [IntentFilter]s and [MetaData]) of
// the app's assembly and the libraries it references, and the system's resolution of an intent
// against it. An intent that names its component finds it by its .NET name or its Java name
// ([Register], the attribute's Name); one that names none goes to a component whose intent filter
// takes its action, categories, data scheme and host (one of "*.host" takes its subdomains) and
// MIME type (an activity's filter holds the DEFAULT category). A component declared Enabled = false
// takes nothing unless the app enables it (PackageManager.SetComponentEnabledSetting); one of
// another package is another app's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

namespace Android.Host
{
    sealed class Manifest
    {
        public sealed class Component
        {
            public Type Type;
            public string Name;
            public bool Enabled;
            public IntentFilterAttribute[] Filters;

            public ComponentName ComponentName => new ComponentName(AndroidHost.PackageName, Type.FullName);

            public bool IsEnabled
            {
                get
                {
                    var state = AndroidHost.Application.PackageManager.GetComponentEnabledSetting(ComponentName);
                    return state == ComponentEnabledState.Default ? Enabled : state == ComponentEnabledState.Enabled;
                }
            }
        }

        public readonly List<Component> Activities = new List<Component>();
        public readonly List<Component> Services = new List<Component>();
        public readonly List<Component> Receivers = new List<Component>();
        public readonly Type Launcher;

        public Manifest(Assembly app)
        {
            var assemblies = new[] { app }.Concat(app.GetReferencedAssemblies().Select(Assembly.Load)
                .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "Mono.Android")));
            foreach (var t in assemblies.SelectMany(Types).Where(t => !t.IsAbstract))
            {
                var activity = t.GetCustomAttribute<ActivityAttribute>(false);
                var service = t.GetCustomAttribute<ServiceAttribute>(false);
                var receiver = t.GetCustomAttribute<BroadcastReceiverAttribute>(false);
                var c = new Component
                {
                    Type = t,
                    Name = activity?.Name ?? service?.Name ?? receiver?.Name ?? t.GetCustomAttribute<RegisterAttribute>(false)?.Name?.Replace('/', '.'),
                    Enabled = activity?.Enabled ?? service?.Enabled ?? receiver?.Enabled ?? false,
                    Filters = t.GetCustomAttributes<IntentFilterAttribute>(false).ToArray(),
                };
                if (activity != null && typeof(Activity).IsAssignableFrom(t))
                    Activities.Add(c);
                else if (service != null && typeof(Android.App.Service).IsAssignableFrom(t))
                    Services.Add(c);
                else if (receiver != null && typeof(BroadcastReceiver).IsAssignableFrom(t))
                    Receivers.Add(c);
                if (activity?.MainLauncher == true)
                    Launcher = t;
            }
        }

        static Type[] Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        // The enabled components of a kind that take the intent (for an activity or a service, the first is the one).
        public IEnumerable<Component> Resolve(List<Component> kind, Intent intent)
        {
            if (intent.ComponentType != null)
                return kind.Where(c => c.Type == intent.ComponentType && c.IsEnabled);
            var own = AndroidHost.PackageName;
            if (intent.Component != null)
            {
                var name = intent.Component.ClassName ?? "";
                if (name.StartsWith("."))
                    name = intent.Component.PackageName + name;
                return intent.Component.PackageName != null && intent.Component.PackageName != own ? new Component[0]
                    : kind.Where(c => (c.Type.FullName == name || c.Name == name) && c.IsEnabled);
            }
            if (intent.Package != null && intent.Package != own)
                return new Component[0];
            var type = intent.Type;
            if (type == null && intent.Data?.Scheme == ContentResolver.SchemeContent)
                type = AndroidHost.Application.ContentResolver.GetType(intent.Data);
            return kind.Where(c => c.Filters.Any(f => Matches(f, intent, type) && (kind != Activities || (f.Categories ?? new string[0]).Contains(Intent.CategoryDefault))) && c.IsEnabled)
                .OrderByDescending(c => c.Filters.Max(f => f.Priority));
        }

        static bool Matches(IntentFilterAttribute f, Intent intent, string type)
        {
            if (intent.Action != null ? !f.Actions.Contains(intent.Action) : f.Actions.Length == 0)
                return false;
            if ((intent.Categories ?? new string[0]).Any(c => !(f.Categories ?? new string[0]).Contains(c)))
                return false;
            var schemes = Both(f.DataScheme, f.DataSchemes);
            var hosts = Both(f.DataHost, f.DataHosts);
            var types = Both(f.DataMimeType, f.DataMimeTypes);
            var scheme = intent.Data?.Scheme;
            if (schemes.Length > 0)
            {
                if (!schemes.Contains(scheme) || (hosts.Length > 0 && !hosts.Any(h => HostMatches(h, intent.Data.Host))))
                    return false;
            }
            else if (scheme != null && !(types.Length > 0 && (scheme == ContentResolver.SchemeContent || scheme == "file")))
                return false;
            return types.Length == 0 ? type == null : type != null && types.Any(t => MimeMatches(t, type) || MimeMatches(type, t));
        }

        // A host "*" takes any host; one that starts with "*." any subdomain of the rest, as Android's filters do.
        static bool HostMatches(string pattern, string host) => pattern == "*" || pattern == host
            || (pattern.StartsWith("*.") && host != null && host.EndsWith(pattern.Substring(1), StringComparison.Ordinal));

        static string[] Both(string one, string[] many) => (many ?? new string[0]).Concat(one == null ? new string[0] : new[] { one }).ToArray();

        static bool MimeMatches(string pattern, string type) =>
            pattern == "*/*" || pattern == type || (pattern.EndsWith("/*") && type.StartsWith(pattern.Substring(0, pattern.Length - 1)));
    }
}
