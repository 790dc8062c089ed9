/*
 * Plain holder for an integer code and a message, set through public fields.
 */
namespace Core.Html
{
	public class PageLoadErrorEventArgs {
		public int Code;
		public string Message;
		
		public PageLoadErrorEventArgs () {}
	}
}
