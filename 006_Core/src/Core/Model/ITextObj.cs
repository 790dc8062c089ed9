
/*
 * Renderable plain text; Text is its only member beyond the renderable base.
 */
namespace Core.Model
{
	public interface ITextObj : IRenderableObj, IObj
	{
		string Text { get; set; }
	}
}
