// Stand-in for Xamarin.Android's Android.Runtime.ResourceIdManager. UpdateIdValues finds the app's
// generated Resource class (a top-level Resource with a static UpdateIdValues) and calls its
// UpdateIdValues once, which writes the app's ids into the Resource classes of the libraries it
// uses. The host calls it when the application starts (Application, AndroidHost.Attach); the
// Resource classes call it from their type initializers. Ids and names: see AppResourceFiles.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        static readonly object Gate = new object();
        static bool _Updated;

        public static void UpdateIdValues()
        {
            MethodInfo update;
            lock (Gate)
            {
                if (_Updated)
                    return;
                // Looked for again on a later call while the app's assembly is not loaded yet.
                update = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic)
                    .SelectMany(Android.Views.AppResourceFiles.LoadableTypes)
                    .Where(t => t.Name == "Resource" && !t.IsNested)
                    .Select(t => t.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null))
                    .FirstOrDefault(m => m != null);
                if (update == null)
                    return;
                _Updated = true;
            }
            // Outside the lock: the Resource classes' type initializers it sets off call back here.
            update.Invoke(null, null);
        }
    }
}
