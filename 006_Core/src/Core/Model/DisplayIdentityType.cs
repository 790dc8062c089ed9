/*
 * Four visibility states, each implicit or explicit, plus NotSet as the zero default.
 */
namespace Core.Model
{
	public enum DisplayIdentityType
	{
		NotSet = 0,
		ImplicitHide = 1,
		ExplicitHide = 2,
		ImplicitShow = 3,
		ExplicitShow = 4,
	}
}
