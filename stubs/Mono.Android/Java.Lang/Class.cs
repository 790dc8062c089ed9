// Stand-in for Java.Lang.Class: a Java class object, here standing for a .NET type.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public sealed class Class : Object
    {
        Class(Type type) { Type = type; }

        public Type Type { get; }

        public string Name => Type?.FullName;

        public string SimpleName => Type?.Name;

        public static Class FromType(Type type) => type == null ? null : new Class(type);

        public static Class ForName(string className)
        {
            var t = Type.GetType(className);
            if (t == null)
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    if ((t = a.GetType(className)) != null)
                        break;
            return FromType(t);
        }

        public override string ToString() => "class " + Name;
        public override bool Equals(object obj) => obj is Class c && c.Type == Type;
        public override int GetHashCode() => Type?.GetHashCode() ?? 0;
    }
}
