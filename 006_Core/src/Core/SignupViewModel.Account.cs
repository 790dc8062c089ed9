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
			/// sign-up it is done. A new account's profile is named defaultName. The picture
			/// address, the phone-in-China flag and the inviter are the sign-up's particulars,
			/// logged with it.
			/// </summary>
			public static void ClaimCurrentAccount (string defaultName, string defaultPictureUrl, bool phoneInChina, string inviter, LDAccountDetailsResponse credentials)
			{
				Logger.WriteLine ("Claiming the account (picture {0}, phone in China {1}, inviter {2})", defaultPictureUrl, phoneInChina, inviter);
				ExceptionSupport.IgnoreExceptions (AppSupport.Shared.ClaimAccountAsync (credentials, defaultName), true);
			}
		}
	}
}
