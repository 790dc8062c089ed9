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

		/// <summary>
		/// A mark at a nesting level (the steps inside a step), logged indented by its level.
		/// </summary>
		public static void DumpTime(int level, string label)
		{
			Logger.WriteLine("[time] {0}{1} at {2} ms", new string(' ', 2 * level), label, _Watch.ElapsedMilliseconds);
		}
	}
}
