/*
 * Holds an account's available and used space as two settable longs, filled by the constructor.
 */
namespace Core {
	public class CloudQuota {
		public CloudQuota( long spaceAvailable, long spaceUsed )
		{
			SpaceAvailable = spaceAvailable;
			SpaceUsed = spaceUsed;
		}
		public long SpaceAvailable { get; set; }
		public long SpaceUsed { get; set; }
	}
}
