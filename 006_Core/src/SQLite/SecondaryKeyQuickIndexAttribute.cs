// The sqlite-net fork's quick index, written over the sqlite-net-pcl package: a numeric column
// holding the secondary key's hash, looked up together with the key. It is an index, so the
// package creates it.
namespace SQLite
{
	[System.AttributeUsage(System.AttributeTargets.Property)]
	public class SecondaryKeyQuickIndexAttribute : IndexedAttribute
	{
	}
}
