// The sqlite-net fork's ModificationTimestamp, written over the sqlite-net-pcl package: marks the
// column that holds when its row was last written.
namespace SQLite
{
	[System.AttributeUsage(System.AttributeTargets.Property)]
	public class ModificationTimestampAttribute : System.Attribute
	{
	}
}
