// Stand-in for Java.Lang.Reflect.Field and Method (java.lang.reflect): a member of a Java class,
// here a member of the .NET type that stands for it.
using System;
using System.Reflection;

namespace Java.Lang.Reflect
{
    public sealed class Field : Java.Lang.Object
    {
        readonly FieldInfo _Field;

        internal Field(FieldInfo field) { _Field = field; }

        public string Name => _Field.Name;

        public bool Accessible { get; set; }

        public Java.Lang.Object Get(Java.Lang.Object obj) => Android.OS.Bundle.Wrap(_Field.GetValue(obj));

        public int GetInt(Java.Lang.Object obj) => Convert.ToInt32(_Field.GetValue(obj));

        public void Set(Java.Lang.Object obj, Java.Lang.Object value) => _Field.SetValue(obj, value);
    }

    public sealed class Method : Java.Lang.Object
    {
        readonly MethodInfo _Method;

        internal Method(MethodInfo method) { _Method = method; }

        public string Name => _Method.Name;

        public bool Accessible { get; set; }

        public Java.Lang.Object Invoke(Java.Lang.Object receiver, params Java.Lang.Object[] args) =>
            Android.OS.Bundle.Wrap(_Method.Invoke(receiver, args));
    }
}
