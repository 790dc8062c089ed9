
namespace Core.Model
{
	/// <summary>
	/// An app card that is an RDL card: sent as an app object under the "rdl" type.
	/// </summary>
	public interface IRDLObj : IAppObj
	{
	}
}
