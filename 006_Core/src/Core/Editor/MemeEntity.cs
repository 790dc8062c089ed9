/*
 * Holds top and bottom caption text; Type stays None, while Position and Size stay null.
 */
namespace Core.Editor
{
	public class MemeEntity : Entity
	{
		public MemeEntity() { }

		public MemeEntity(string topText, string bottomText)
		{
			TopText = topText;
			BottomText = bottomText;
		}

		public string TopText { get; set; }
		
		public string BottomText { get; set; }
	}
}
