
/*
 * Renderable membership notice that names the account which did the adding.
 */
namespace Core.Model
{
	public interface IMembershipObj : IRenderableObj, IObj
	{
		string AdderAccount { get; set; }
	}
}
