using System;
using System.Linq;
using Core.App;
using Gartevia;

namespace Core
{
	public partial class SignupViewModel
	{
		/// <summary>
		/// The app's side of a confirmed sign-up.
		/// </summary>
		static class App
		{
			/// <summary>
			/// Signs this device in to the account the confirmation gave (credentials), in the
			/// background (AppSupport.ClaimAccountAsync); the profile's change then tells the
			/// sign-up it is done. A new account's own identity is named defaultName. The picture
			/// address, the phone-in-China flag and the inviter are the sign-up's particulars,
			/// logged with it.
			/// </summary>
			public static void ClaimCurrentAccount (string defaultName, string defaultPictureUrl, bool phoneInChina, string inviter, LDAccountDetailsResponse credentials)
			{
				Logger.WriteLine ("Claiming the account (picture {0}, phone in China {1}, inviter {2})", defaultPictureUrl, phoneInChina, inviter);
				ExceptionSupport.IgnoreExceptions (AppSupport.Shared.ClaimAccountAsync (credentials, defaultName), true);
			}
		}

		public delegate void ProfileChangedEventHandler(object sender, Account.ProfileChangedEventArgs e);

		/// <summary>
		/// The account this device is signed in to: whether there is one, and its profile's changes
		/// (the owned identity's name or picture changing, as the event coordinator tells).
		/// </summary>
		public class Account
		{
			[Flags]
			public enum ChangeFlags
			{
				None = 0,
				FullName = 1,
				ProfilePicture = 2,
			}

			public class ProfileChangedEventArgs : EventArgs
			{
				public ChangeFlags changeFlags;
			}

			public static readonly Account SharedInstance = new Account();

			string _Name;
			byte[] _Picture;
			bool _Watching;

			/// <summary>
			/// Whether this device is signed in to an account.
			/// </summary>
			public bool IsValid
			{
				get { return AppSupport.Shared.HasIdentifiedUserUncached; }
			}

			ProfileChangedEventHandler _ProfileChanged;

			public event ProfileChangedEventHandler ProfileChanged
			{
				add
				{
					lock (this)
					{
						_ProfileChanged += value;
						if (!_Watching)
						{
							_Watching = true;
							AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += OnIdentityChanged;
						}
					}
				}
				remove
				{
					lock (this)
						_ProfileChanged -= value;
				}
			}

			void OnIdentityChanged(object sender, EventCoordinator.IdentityChangedEventArgs e)
			{
				// The profile fetch names the account's own identity and the default address at once;
				// the claim names a new account's own identity.
				var own = e.Identities.FirstOrDefault(i => i.Owned);
				if (own == null)
					return;
				var flags = ChangeFlags.None;
				ProfileChangedEventHandler handlers;
				lock (this)
				{
					if (own.Name != _Name)
						flags |= ChangeFlags.FullName;
					if (own.ThumbnailHash != null && (_Picture == null || !own.ThumbnailHash.SequenceEqual(_Picture)))
						flags |= ChangeFlags.ProfilePicture;
					_Name = own.Name;
					_Picture = own.ThumbnailHash;
					handlers = _ProfileChanged;
				}
				if (flags != ChangeFlags.None && handlers != null)
					handlers(this, new ProfileChangedEventArgs { changeFlags = flags });
			}
		}
	}
}
