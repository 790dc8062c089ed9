/*
 * Reads a text resource when constructed and splits it into slices: literal text, <% Name %>
 * fill-ins bound to a member, and <% Asset('path') %> fill-ins that are turned into an asset URL
 * at load time. ApplyAndWriteTo writes the slices for one object into a StringBuilder. Each named
 * fill-in is resolved through a per-type array of reflection bindings, built on first use for that
 * type and cached under a lock. Each name must match either a public property or a public method
 * taking a StringBuilder, and not both.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace Core.Html
{
	public class TextTemplate {
		/// <summary>
		/// The body may not contain '%', so one fill-in never swallows the next.
		/// </summary>
		public static readonly Lazy<Regex> _ExtractFillIns = new Lazy<Regex>(() => new Regex(@"<%([^%]*)%>"));
		/// <summary>
		/// After the first character only letters and digits match, so a body such as "my_name"
		/// fails here and ReloadTemplate throws.
		/// </summary>
		public static readonly Lazy<Regex> _FillInMember = new Lazy<Regex>(() => new Regex(@"^\s*([a-zA-Z_][a-zA-Z0-9]*)\s*$"));
		/// <summary>
		/// Captures the path from Asset('path') or Asset("path"); the path may not contain a double
		/// quote.
		/// </summary>
		public static readonly Lazy<Regex> _FillInAsset = new Lazy<Regex>(() => new Regex(@"^\s*Asset\s*\(\s*(?:'|"")([^""]+)(?:'|"")\s*\)\s*$"));

		private readonly object _BindingsLockObj = new object();
		private readonly string _Resource;
		private static readonly Type[] _StringBuilderArgs = new Type[]{ typeof(StringBuilder) };

		/// <summary>
		/// Per runtime type, one binding for each Bound slice, in slice order; only touched under
		/// _BindingsLockObj.
		/// </summary>
		private Dictionary<Type, Binding[]> _Bindings;
		private Slice[] _Slices;
		private bool _NoTouchConversion;

		private class Slice
		{
			public string Raw;
			public string Bound;
		}

		private class Binding
		{
			public string Name;
			public Func<object, StringBuilder, object> Method;
			public Func<object, object> Property;
		}

		/// <summary>
		/// Parsing runs here, so a missing resource or bad chunk fails at construction.
		/// </summary>
		protected TextTemplate(string resource, bool noTouchConversion)
		{
			_Resource = resource;
			_NoTouchConversion = noTouchConversion;
			ReloadTemplate();
		}

		public static TextTemplate FromResource(string resource, bool noTouchConversion = false) {
			return new TextTemplate(resource, noTouchConversion);
		}

		private void ReloadTemplate() {
			string text;
			using (var strm = PlatformUtils.GetScreenResourceStream(_Resource)) {
				if (strm == null)
					throw new global::System.Exception (string.Format ("Resource {0} not found", _Resource));
				using (var rdr = new StreamReader(strm)) {
					text = rdr.ReadToEnd();
				}
			}

			// Example: "a<%X%>b" yields Raw "a", Bound "X", Raw "b".
			var slices = new List<Slice> ();
			int start = 0;
			foreach (Match m in _ExtractFillIns.Value.Matches(text)) {
				var wrappedValue = m.Groups [1];
				// Text before this fill-in becomes a literal slice; back-to-back fill-ins add
				// none.
				if (m.Index != start) {
					slices.Add (new Slice {
						Raw = text.Substring (start, m.Index - start)
					});
				}
				start = m.Index + m.Length;
				Match im;
				if((im = _FillInMember.Value.Match(wrappedValue.Value)).Success) {
					slices.Add (new Slice {
						Bound = im.Groups[1].Value
					});
				}
				else if((im = _FillInAsset.Value.Match(wrappedValue.Value)).Success) {
					// The asset URL is resolved once here and kept as literal text, so it never
					// goes through binding.
					slices.Add (new Slice {
						Raw = PlatformUtils.GetAssetUrl(im.Groups[1].Value),
					});
				}
				else {
					throw new global::System.Exception("invalid template chunk: " + wrappedValue.Value);
				}
			}
			if (start < text.Length) {
				slices.Add(new Slice {
					Raw = text.Substring(start)
				});
			}

			// A fresh cache is needed because cached bindings line up with the current slices.
			_Bindings = new Dictionary<Type, Binding[]>();
			_Slices = slices.ToArray();
		}

		private static bool BindingMissingAttribute(Binding b) { return b.Method == null && b.Property == null; }
		private static bool BindingAmbiguousAttribute(Binding b) { return b.Method != null && b.Property != null; }
		private static string BindingName(Binding b) { return b.Name; }

		private static Binding MakeBinding(Type type, string param) {
			return new Binding {
				Name = param,
				Method = MakeMethodBinding(type, param),
				Property = MakePropertyBinding(type, param)
			};
		}

		private static Func<object, StringBuilder, object> MakeMethodBinding(Type type, string param) {
			// Needs a public method with exactly one StringBuilder parameter; other overloads are
			// not matched.
			var mi = type.GetMethod(param, _StringBuilderArgs);
			if(mi == null)
				return null;
			return (obj, sb) => mi.Invoke(obj, new object[]{sb});
		}

		private static Func<object, object> MakePropertyBinding(Type type, string param) {
			var pi = type.GetProperty(param);
			if(pi == null)
				return null;
			return (obj) => pi.GetValue(obj);
		}

		public void ApplyAndWriteTo(StringBuilder sb, object obj)
		{
			// obj must not be null; its runtime type, not the declared type, selects the bindings.
			var type = obj.GetType();
			Binding[] bindings;
			lock (_BindingsLockObj) {
				if (!_Bindings.TryGetValue(type, out bindings)) {
					// this should fail deterministically because we're just reflecting over
					// type information.
					_Bindings[type] = bindings = _Slices
						.Where(x => x.Bound != null)
						.Select(x => MakeBinding(type, x.Bound))
						.ToArray();
					// Each missing or ambiguous name is listed in the exception message.
					if (bindings.Any(BindingMissingAttribute)) {
						throw new global::System.Exception(string.Format("missing properties for template in object {0}: {1}",
						                                                 type, string.Join(",", bindings.Where(BindingMissingAttribute).Select(BindingName))));
					}
					if (bindings.Any(BindingAmbiguousAttribute)) {
						throw new global::System.Exception(string.Format("properties and method available for template in object {0}: {1}",
						                                                 type, string.Join(",", bindings.Where(BindingAmbiguousAttribute).Select(BindingName))));
					}
				}
			}
			int j = 0;
			foreach (var slice in _Slices) {
				if (slice.Raw != null) {
					sb.Append(slice.Raw);
					continue;
				}
				// Bindings were built from the Bound slices in slice order, so j always points at
				// this slice's binding.
				var b = bindings[j++];
				// A method writes straight into sb, and its return value is discarded.
				if (b.Method != null) {
					b.Method(obj, sb);
					continue;
				}
				// Null gives "(null)", a byte array gives hex ({0x0A, 0xFF} gives "0AFF"), and
				// other values go through Append(object).
				var cur = b.Property(obj);
				if (cur == null) {
					sb.Append("(null)");
				}
				else if(cur is byte[]) { // just always hex-encode byte arrays
					sb.Append(new SoapHexBinary((byte[])cur).ToString());
				}
				else if(cur is bool) {
					// Written in lowercase, where bool.ToString would give "True" or "False".
					sb.Append(!(bool)cur ? "false" : "true");
				}
				else {
					sb.Append(cur);
				}
			}
		}
	}
}
