/*
 * Holds a download's progress as a float percentage, set at construction.
 */
namespace Core
{
	public class DownloadProgress
	{
		public DownloadProgress(float percent)
		{
			ProgressPercent = percent;
		}

		public float ProgressPercent;
	}
}
