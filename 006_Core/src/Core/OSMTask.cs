using System.Threading.Tasks;

namespace Core
{
	/// <summary>
	/// Starts background work on the thread pool whatever scheduler the caller runs on, so it
	/// leaves the UI and message processor threads.
	/// </summary>
	public static class OSMTask
	{
		public static readonly TaskFactory Factory = new TaskFactory(TaskScheduler.Default);
	}
}
