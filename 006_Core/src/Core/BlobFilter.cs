namespace Core
{
	/// <summary>
	/// The transform a blob processor applies to a downloaded blob before handing out its path. Its
	/// name is also the first part of a filtered blob url ("LongEdge/640/..."), so names must stay
	/// as they are. LongEdge scales the long edge to the first filter parameter; Circle crops to a
	/// circle of that diameter.
	/// </summary>
	public enum BlobFilter
	{
		None,
		LongEdge,
		Circle,
	}
}
