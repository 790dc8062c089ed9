using System;
using System.Text;

namespace Core.Html
{
	/// <summary>
	/// Supplies the HTML for an embedded page and exchanges DdxMessage objects with it; ToUi can
	/// only be set, never read back.
	/// </summary>
	public interface IHtmlProvider : IDisposable
	{
		DdxMessage.Delegate ToUi { set; }
		string AbsoluteUrl { get; }
		string InstanceToken { get; }
		void CopyBaseHtmlTo(StringBuilder stream);
		void FromUi(DdxMessage message);
		void WillShow();
		void WillHide();
		void PreLoad();
	}
}
