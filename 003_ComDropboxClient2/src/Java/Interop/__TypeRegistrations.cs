/*
 * Lets the Android runtime turn Java class names from two Dropbox packages into managed types.
 * RegisterPackages hands TypeManager each package prefix paired with its lookup delegate. Each
 * delegate builds its own "javaName:managedName" table on its first call, then resolves the name
 * through Lookup.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {

		static string[] package_com_dropbox_client2_mappings;
		static string[] package_com_dropbox_client2_session_mappings;

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
					new string[] {
						"com/dropbox/client2",
						"com/dropbox/client2/session",
					},
					new Converter<string, Type>[] {
						lookup_com_dropbox_client2_package,
						lookup_com_dropbox_client2_session_package,
					});
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			string managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			// A Java name missing from the table gives null rather than an exception. Type.GetType
			// also returns null when the managed name cannot be loaded.
			if (managedType == null)
				return null;
			return Type.GetType (managedType);
		}

		static Type lookup_com_dropbox_client2_package (string klass)
		{
			// The table is built on the first lookup only. For example, "Session$AccessType" is
			// paired with Com.Dropbox.Client2.Session.SessionAccessType.
			if (package_com_dropbox_client2_mappings == null) {
				package_com_dropbox_client2_mappings = new string[] {
					"com/dropbox/client2/ProgressListener$ProgressHttpEntity$CountingOutputStream:Com.Dropbox.Client2.ProgressListener/CountingOutputStream",
				};
			}

			return Lookup (package_com_dropbox_client2_mappings, klass);
		}

		static Type lookup_com_dropbox_client2_session_package (string klass)
		{
			if (package_com_dropbox_client2_session_mappings == null) {
				package_com_dropbox_client2_session_mappings = new string[] {
					"com/dropbox/client2/session/Session$AccessType:Com.Dropbox.Client2.Session.SessionAccessType",
					"com/dropbox/client2/session/Session$ProxyInfo:Com.Dropbox.Client2.Session.SessionProxyInfo",
				};
			}

			return Lookup (package_com_dropbox_client2_session_mappings, klass);
		}
	}
}
