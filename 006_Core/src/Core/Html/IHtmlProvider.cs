using System;
using System.Text;

namespace Core.Html
{
	/// <summary>
	/// Supplies the HTML for an embedded page and exchanges DdxMessage objects with it; ToUi is
	/// the web view's way to send to the page.
	/// </summary>
	public interface IHtmlProvider : IDisposable
	{
		DdxMessage.Delegate ToUi { get; set; }
		string AbsoluteUrl { get; }
		string InstanceToken { get; }
		void CopyBaseHtmlTo(StringBuilder stream);
		void FromUi(DdxMessage message);
		void WillShow();
		void WillHide();
		void PreLoad();
	}
}
