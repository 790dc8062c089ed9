/*
 * Registers an empty package-mapping table and maps a Java type name to its .NET type.
 */
using Android.Runtime;
namespace Java.Interop {
	internal class __TypeRegistrations {
		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (new string[] {}, new global::System.Converter<string, global::System.Type> [] {  });
		}

		private static global::System.Type Lookup (string [] mappings, string javaType)
		{
			string t = TypeManager.LookupTypeMapping (mappings, javaType);
			// Unmapped Java names give null, not an exception.
			if (t == null) return null;
			return global::System.Type.GetType (t);
		}
	}
}
