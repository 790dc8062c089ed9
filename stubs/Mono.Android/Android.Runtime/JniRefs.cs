// Part of the stand-in for the Java VM behind Xamarin.Android's JNIEnv: the table of references.
// A reference (a handle) points at what Java would hold: a string, an array, a class, or an
// instance (with its class name and fields). There is no Java code to run, so an instance only
// keeps what is stored in its fields.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    sealed class JavaClassRef
    {
        public JavaClassRef(string name) { Name = name; }
        public string Name { get; }
        public IntPtr Handle { get; set; }
        public readonly Dictionary<string, IntPtr> Members = new Dictionary<string, IntPtr>();
        public readonly Dictionary<IntPtr, object> StaticFields = new Dictionary<IntPtr, object>();
    }

    sealed class JavaInstance
    {
        public JavaInstance(JavaClassRef cls) { Class = cls; }
        public JavaClassRef Class { get; }
        public IntPtr Handle { get; set; }
        public readonly Dictionary<IntPtr, object> Fields = new Dictionary<IntPtr, object>();
    }

    static class JniRefs
    {
        static readonly object Gate = new object();
        static readonly Dictionary<IntPtr, object> Targets = new Dictionary<IntPtr, object>();
        static readonly Dictionary<string, JavaClassRef> Classes = new Dictionary<string, JavaClassRef>();

        public static IntPtr New(object target)
        {
            if (target == null)
                return IntPtr.Zero;
            var h = JavaObjects.NewHandle();
            lock (Gate)
                Targets[h] = target;
            return h;
        }

        public static object Resolve(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (Gate)
                if (Targets.TryGetValue(handle, out var t))
                    return t;
            return JavaObjects.Peek(handle);
        }

        // A string or an array reference goes; a class, an instance and a peer keep their one handle.
        public static void Delete(IntPtr handle)
        {
            lock (Gate)
                if (Targets.TryGetValue(handle, out var t) && !(t is JavaClassRef) && !(t is JavaInstance))
                    Targets.Remove(handle);
        }

        // A reference to a value read back out of Java (a field, an array item).
        public static IntPtr RefTo(object target)
        {
            switch (target)
            {
                case null: return IntPtr.Zero;
                case JavaInstance i: return i.Handle;
                case JavaClassRef c: return c.Handle;
                case IJavaObject peer when peer.Handle != IntPtr.Zero: return peer.Handle;
                default: return New(target);
            }
        }

        public static JavaInstance NewInstance(JavaClassRef cls)
        {
            var i = new JavaInstance(cls);
            i.Handle = New(i);
            return i;
        }

        public static JavaClassRef Class(string name)
        {
            name = (name ?? "java/lang/Object").Replace('.', '/');
            lock (Gate)
            {
                if (!Classes.TryGetValue(name, out var c))
                {
                    Classes[name] = c = new JavaClassRef(name);
                    c.Handle = JavaObjects.NewHandle();
                    Targets[c.Handle] = c;
                }
                return c;
            }
        }

        // What a handle's object is an instance of (for a managed peer, its [Register] name).
        public static JavaClassRef ClassOf(IntPtr handle)
        {
            switch (Resolve(handle))
            {
                case JavaInstance i: return i.Class;
                case string _: return Class("java/lang/String");
                case JavaClassRef _: return Class("java/lang/Class");
                case IJavaObject peer: return Class(JavaName(peer.GetType()));
                default: return Class("java/lang/Object");
            }
        }

        public static string JavaName(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                foreach (var a in t.GetCustomAttributes(typeof(RegisterAttribute), false))
                    return ((RegisterAttribute)a).Name;
            return type.FullName?.Replace('.', '/');
        }

        // The fields of whatever the handle stands for (a peer gets an instance of its own).
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, JavaInstance> PeerInstances =
            new System.Runtime.CompilerServices.ConditionalWeakTable<object, JavaInstance>();

        public static Dictionary<IntPtr, object> FieldsOf(IntPtr handle)
        {
            var target = Resolve(handle);
            if (target is JavaInstance i)
                return i.Fields;
            if (target is IJavaObject peer)
                return PeerInstances.GetValue(peer, p => new JavaInstance(ClassOf(handle))).Fields;
            return null;
        }
    }
}
