namespace Core
{
	/// <summary>
	/// What the badges screens show of one badge: its name, what earns it, its picture and
	/// whether the user has it ("acquired").
	/// </summary>
	public class Badge
	{
		readonly BadgeManager.BadgeType _Type;

		public Badge(BadgeManager.BadgeType type, string title, string description, string image)
		{
			_Type = type;
			Title = title;
			Description = description;
			Url = PlatformUtils.GetAssetUrl("Badges/" + image);
		}

		public int Type { get { return (int)_Type; } }

		public string Title { get; private set; }

		public string Description { get; private set; }

		public string Url { get; private set; }

		public string Acquired
		{
			get { return BadgeManager.Instance.IsBadgeAccomplished(_Type) ? "acquired" : string.Empty; }
		}
	}
}
