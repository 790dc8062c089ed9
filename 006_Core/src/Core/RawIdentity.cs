using System;
using System.Linq;

namespace Core
{
	/// <summary>
	/// An identity as its kind and its value, written as a principal "kind:value" (the kind's wire
	/// name, then the value), for example "email:someone@example.com".
	/// </summary>
	public partial class RawIdentity
	{
		public enum IdentityType
		{
			Unknown,
			Gartevia,
			Email,
			PhoneNumber,
			Facebook,
			OmletId,
			ElvoraId,
			Galvorio,
			Hashed,
			Server,
			Raw,
		}

		private static readonly string[] _WireTypes =
		{
			"unknown", "gartevia", "email", "phone", "fb", "omlet", "elvora", "galvorio", "hashed", "server", "raw",
		};

		public IdentityType Type { get; private set; }

		public string Value { get; private set; }

		/// <summary>
		/// The kind's name in principals and on the wire.
		/// </summary>
		public string WireType
		{
			get { return _WireTypes[(int)Type]; }
		}

		/// <summary>
		/// Whether the identity is a person's, to be listed among contacts: not a server's, a bare
		/// hash or one of unknown kind.
		/// </summary>
		public bool IsAppropriateForContactList
		{
			get
			{
				return Type != IdentityType.Unknown && Type != IdentityType.Hashed && Type != IdentityType.Server && Type != IdentityType.Raw;
			}
		}

		/// <summary>
		/// What to show for the identity when no name is known: its value, or nothing for a hashed
		/// identity, whose value is only its hash.
		/// </summary>
		public string FakeName
		{
			get { return Type == IdentityType.Hashed ? string.Empty : Value; }
		}

		private RawIdentity(IdentityType type, string value)
		{
			Type = type;
			Value = value;
		}

		public static RawIdentity Create(string value, IdentityType type)
		{
			return new RawIdentity(type, value);
		}

		/// <summary>
		/// Takes the kind from the value: an address with '@' is an email, a number (digits, with
		/// an optional leading '+' and separators) a phone number, anything else an account.
		/// </summary>
		public static RawIdentity Create(string value)
		{
			if (value.Contains('@'))
				return new RawIdentity(IdentityType.Email, value);
			var trimmed = value.Trim();
			if (trimmed.Length > 0 && trimmed.Any(char.IsDigit) && trimmed.All(c => char.IsDigit(c) || "+-() .".IndexOf(c) >= 0))
				return new RawIdentity(IdentityType.PhoneNumber, NormalizePhone(trimmed));
			return new RawIdentity(IdentityType.Gartevia, value);
		}

		/// <summary>
		/// Reads a principal "kind:value". A kind that is not known, or a principal without a
		/// colon, gives an Unknown identity holding the whole principal.
		/// </summary>
		public static RawIdentity Parse(string principal)
		{
			if (principal == null)
				throw new ArgumentNullException(nameof(principal));
			var colon = principal.IndexOf(':');
			if (colon > 0)
			{
				var index = Array.IndexOf(_WireTypes, principal.Substring(0, colon));
				if (index > 0)
					return new RawIdentity((IdentityType)index, principal.Substring(colon + 1));
			}
			return new RawIdentity(IdentityType.Unknown, principal);
		}

		/// <summary>
		/// Keeps a leading '+' and the digits, dropping spaces, dashes, brackets and the like, so
		/// "+1 (555) 010-0199" and "+15550100199" give the same principal.
		/// </summary>
		public static string NormalizePhone(string phone)
		{
			if (phone == null)
				return null;
			var digits = new string(phone.Where(char.IsDigit).ToArray());
			return phone.TrimStart().StartsWith("+", StringComparison.Ordinal) ? "+" + digits : digits;
		}

		public override string ToString()
		{
			return Type == IdentityType.Unknown ? Value : WireType + ":" + Value;
		}
	}
}
