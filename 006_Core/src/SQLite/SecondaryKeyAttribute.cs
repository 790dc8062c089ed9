// The sqlite-net fork's secondary key, written over the sqlite-net-pcl package: the column a
// storage context looks rows up by (GetObjectByKey). It is an index, so the package creates it.
using System.IO;
using System.Runtime.CompilerServices;

namespace SQLite
{
	/// <summary>
	/// The index takes its own name, built from the declaring file and the property, so it never
	/// merges with an [Indexed] or [Unique] index the same column also carries (the package
	/// refuses to merge a unique and a plain index). Index names are global to a database: tables
	/// inheriting one declaration (StoreItem's) share the name, so only the first one created gets
	/// this index; their quick index still serves the lookup.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Property)]
	public class SecondaryKeyAttribute : IndexedAttribute
	{
		public SecondaryKeyAttribute([CallerFilePath] string file = "", [CallerMemberName] string property = "")
			: base(Path.GetFileNameWithoutExtension(file.Replace('\\', '/')) + "_" + property + "_SK", 0)
		{
		}
	}
}
