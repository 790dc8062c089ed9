using System.Globalization;

namespace Core
{
	/// <summary>
	/// The region a two-letter country code names (its ISO name, whether it measures in metric);
	/// an unknown code throws, and PlatformUtils then falls back to "US".
	/// </summary>
	public class OmletRegionInfo : RegionInfo
	{
		public OmletRegionInfo(string country) : base(country)
		{
		}
	}
}
