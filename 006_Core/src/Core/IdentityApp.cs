using System;
using Newtonsoft.Json;

namespace Core
{
	/// <summary>
	/// An identity as seen by an app. With no app (the case everywhere here) its string form is
	/// the identity's principal, which is also the key the identity is stored under; an app-scoped
	/// one is written as the pair ["principal","app"].
	/// </summary>
	public class IdentityApp
	{
		readonly string _App;

		public IdentityApp(RawIdentity identity, string app)
		{
			if (identity == null)
				throw new ArgumentNullException(nameof(identity));
			Identity = identity;
			_App = app ?? string.Empty;
		}

		public RawIdentity Identity { get; private set; }

		public static IdentityApp Parse(string identityApp)
		{
			if (identityApp == null)
				throw new ArgumentNullException(nameof(identityApp));
			if (identityApp.StartsWith("[", StringComparison.Ordinal))
			{
				var parts = JsonConvert.DeserializeObject<string[]>(identityApp);
				return new IdentityApp(RawIdentity.Parse(parts[0]), parts[1]);
			}
			return new IdentityApp(RawIdentity.Parse(identityApp), string.Empty);
		}

		public override string ToString()
		{
			return _App.Length == 0 ? Identity.ToString() : JsonConvert.SerializeObject(new[] { Identity.ToString(), _App });
		}

		public override bool Equals(object obj)
		{
			var other = obj as IdentityApp;
			return other != null && other.ToString() == ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}
	}
}
