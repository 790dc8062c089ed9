using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core
{
	/// <summary>
	/// A message ready to send (Sendable&lt;TObject&gt;, SendableVideo): into a feed, or directly to
	/// identities, naming the app it came from.
	/// </summary>
	public interface ISendable
	{
		string SourceAppId { set; }

		Task SendToFeedAsync(long feedId);

		Task SendDirectAsync(RawIdentity sender, IEnumerable<RawIdentity> recipients, string feedKind = null);
	}
}
