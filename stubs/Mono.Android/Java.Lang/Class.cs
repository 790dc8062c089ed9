// Stand-in for Java.Lang.Class: a Java class object, here standing for a .NET type.
using System;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
    public sealed class Class : Object
    {
        Class(Type type) { Type = type; }

        public Type Type { get; }

        /// <summary>
        /// This is the .NET full name, with nested types joined by '+', not Java's binary name with
        /// '$'.
        /// </summary>
        public string Name => Type?.FullName;

        public string SimpleName => Type?.Name;

        public static Class FromType(Type type) => type == null ? null : new Class(type);

        public Class Superclass => FromType(Type?.BaseType);

        /// <summary>
        /// This is always the system loader here, whatever loaded the type.
        /// </summary>
        public ClassLoader ClassLoader => ClassLoader.SystemClassLoader;

        // The .NET type of that name, or the one bound to that Java name ([Register]).
        public static Class ForName(string className)
        {
            var t = Type.GetType(className ?? "");
            var javaName = className?.Replace('.', '/');
            if (t == null)
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if ((t = a.GetType(className)) != null)
                        break;
                    if (a.IsDynamic)
                        continue;
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, x => x != null); }
                    t = Array.Find(types, x => x.GetCustomAttribute<RegisterAttribute>(false)?.Name == javaName);
                    if (t != null)
                        break;
                }
            if (t == null)
                throw new ClassNotFoundException(className);
            return FromType(t);
        }

        const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        public Java.Lang.Reflect.Field GetDeclaredField(string name)
        {
            var f = Type?.GetField(name, Declared);
            if (f == null)
                throw new NoSuchFieldException(name);
            return new Java.Lang.Reflect.Field(f);
        }

        public Java.Lang.Reflect.Method GetDeclaredMethod(string name, params Class[] parameterTypes)
        {
            var types = Array.ConvertAll(parameterTypes ?? new Class[0], c => c.Type);
            var m = Type?.GetMethod(name, Declared, null, types, null);
            if (m == null)
                throw new NoSuchMethodException(name);
            return new Java.Lang.Reflect.Method(m);
        }

        /// <summary>
        /// Says "class" for interfaces too, where Java writes "interface".
        /// </summary>
        public override string ToString() => "class " + Name;
        public override bool Equals(object obj) => obj is Class c && c.Type == Type;
        public override int GetHashCode() => Type?.GetHashCode() ?? 0;
    }
}
