/*
 * Message carrying an instance token, a type and JSON text, which ToString renders as
 * token:type:json.
 */
using System;
using System.Text;

namespace Core.Html
{
	public class DdxMessage {
		public delegate void Delegate(IHtmlProvider provider, string command, object args = null);
		public string InstanceToken;
		public string JsonData;
		public string Type;
		public DdxMessage () {}
		/// <summary>
		/// Only the token is taken from the provider; Type and JsonData are left for the caller to
		/// set.
		/// </summary>
		public DdxMessage (IHtmlProvider provider) {
			this.InstanceToken = provider.InstanceToken;
		}

		/// <summary>
		/// Fields are joined as they stand, and a null field adds nothing: token "a", type null,
		/// data "{}" gives "a::{}".
		/// </summary>
		public override string ToString ()
		{
			var sb = new StringBuilder ();
			sb.Append (InstanceToken);
			sb.Append (":");
			sb.Append (Type);
			sb.Append (":");
			sb.Append (JsonData);
			return sb.ToString ();
		}
	}
}
