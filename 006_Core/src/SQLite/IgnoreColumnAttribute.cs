// The sqlite-net fork's IgnoreColumn, written over the sqlite-net-pcl package: the package leaves
// out of the table every property carrying its IgnoreAttribute or one derived from it.
namespace SQLite
{
	[System.AttributeUsage(System.AttributeTargets.Property)]
	public class IgnoreColumnAttribute : IgnoreAttribute
	{
	}
}
