using System.Threading.Tasks;

namespace Core
{
	/// <summary>
	/// Where the app starts its background work: OSMTask.Factory runs each job on the thread pool,
	/// off the UI thread.
	/// </summary>
	public static class OSMTask
	{
		public static readonly TaskFactory Factory = new TaskFactory(TaskScheduler.Default);
	}
}
