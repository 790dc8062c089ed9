using System.Diagnostics;

namespace Core
{
	/// <summary>
	/// Start-up timing marks: DumpTime logs a label with the milliseconds since the first mark of
	/// the process.
	/// </summary>
	public static class OmletStopwatch
	{
		static readonly Stopwatch _Watch = Stopwatch.StartNew();

		public static void DumpTime(string label)
		{
			Logger.WriteLine("[time] {0} at {1} ms", label, _Watch.ElapsedMilliseconds);
		}
	}
}
