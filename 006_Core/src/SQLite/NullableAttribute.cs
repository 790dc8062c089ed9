// The sqlite-net fork's Nullable, written over the sqlite-net-pcl package: the column may hold
// NULL. The package already lets every column that is neither a primary key nor [NotNull] hold
// NULL, so this only states it.
namespace SQLite
{
	[System.AttributeUsage(System.AttributeTargets.Property)]
	public class NullableAttribute : System.Attribute
	{
	}
}
