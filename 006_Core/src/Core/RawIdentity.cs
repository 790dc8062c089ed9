using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PhoneNumbers;

namespace Core
{
	/// <summary>
	/// An identity as its kind and its value, written as a principal "kind:value" (the kind's wire
	/// name, then the value), for example "email:someone@example.com"; a raw identity is the
	/// principal as given.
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
			Galvorio,
			Hashed,
			Server,
			Raw,
			Google,
			Mumble,
			BaiduChannel,
			// The user's chosen ID under its other name: one kind.
			ElvoraId = OmletId,
		}

		private static readonly string[] _WireTypes =
		{
			"unknown", "gartevia", "email", "phone", "fb", "omlet", "galvorio", "hashed", "server", "raw", "google", "mumble", "baidu",
		};

		public IdentityType Type { get; private set; }

		public string Value { get; private set; }

		/// <summary>
		/// The provider the identity comes from, as the account screen names it
		/// (Gartevia.IdentityProviders): the kind's wire name.
		/// </summary>
		public string Identifier
		{
			get { return WireType; }
		}

		/// <summary>
		/// The address (email or phone number) a sign-up's confirmation goes to: the value.
		/// </summary>
		public string Address
		{
			get { return Value; }
		}

		/// <summary>
		/// What the value holds besides itself: for a phone number, its region ("region", the
		/// two-letter code) and its national number ("national"); nothing for other kinds.
		/// </summary>
		public Dictionary<string, string> AdditionalData
		{
			get
			{
				var data = new Dictionary<string, string>();
				if (Type == IdentityType.PhoneNumber)
				{
					var util = PhoneNumberUtil.GetInstance();
					var number = util.Parse(Value, null);
					data["region"] = util.GetRegionCodeForNumber(number);
					data["national"] = number.NationalNumber.ToString();
				}
				return data;
			}
		}

		/// <summary>
		/// Whether a person knows the identity by its value and may type it to find a contact:
		/// an email address, a phone number or a chosen ID, not an account's key, a hash or a
		/// social network's number.
		/// </summary>
		public bool IsPrincipalUserFriendly
		{
			get
			{
				return Type == IdentityType.Email || Type == IdentityType.PhoneNumber || Type == IdentityType.OmletId || Type == IdentityType.ElvoraId;
			}
		}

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

		public RawIdentity(string value, IdentityType type)
			: this(type, value)
		{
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

		/// <summary>
		/// An Omlet ID as it is chosen and looked up: trimmed and in lower case, 6 to 20 letters
		/// a-z, digits, dots and underscores, starting with a letter or a digit. Throws a
		/// FormatException whose message tells the user what is wrong.
		/// </summary>
		public static string ValidateOmletIdFormat(string omletId)
		{
			var id = (omletId ?? string.Empty).Trim().ToLowerInvariant();
			if (id.Length < 6 || id.Length > 20 || !Regex.IsMatch(id, "^[a-z0-9._]+$"))
				throw new FormatException(Vernacular.Catalog.GetString("Omlet ID must be 6-20 characters long. (letters a-z, numbers 0-9, dot, and underscore)", "An error message that is shown when a user chooses an Omlet ID, if it includes characters that are not allowed"));
			if (!char.IsLetterOrDigit(id[0]))
				throw new FormatException(Vernacular.Catalog.GetString("Omlet ID must start with letter (a-z) or number (0-9)", "An error message that is shown when a user chooses an Omlet ID, if the first character is a special character."));
			return id;
		}

		public override string ToString()
		{
			return Type == IdentityType.Unknown || Type == IdentityType.Raw ? Value : WireType + ":" + Value;
		}
	}
}
