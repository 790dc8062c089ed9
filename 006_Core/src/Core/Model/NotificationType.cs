/*
 * Notification categories are numbered from 1, which leaves the zero default without a name.
 */
namespace Core.Model
{
	public enum NotificationType
	{
		App = 1,
		Friend = 2,
		Like = 3,
		Cloud = 4,
		Challenge = 5,
	}
}
