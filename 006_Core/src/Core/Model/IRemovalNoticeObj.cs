
/*
 * Notice that names both the removed account and the account that removed it.
 */
namespace Core.Model
{
	public interface IRemovalNoticeObj : IObj
	{
		string RemovedAccount { get; set; }
		string RemoverAccount { get; set; }
	}
}
