// Stand-in for Java.Lang.ClassLoader: what loads a Java class; here the .NET types loaded.
namespace Java.Lang
{
    public class ClassLoader : Object
    {
        internal ClassLoader() { }

        public static ClassLoader SystemClassLoader { get; } = new ClassLoader();

        public Class LoadClass(string name) => Class.ForName(name);
    }
}
