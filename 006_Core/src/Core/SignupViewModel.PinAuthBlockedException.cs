using System;

namespace Core
{
	public partial class SignupViewModel
	{
		/// <summary>
		/// PIN confirmation refused for good (too many tries): the sign-up screen ends PIN entry.
		/// </summary>
		public class PinAuthBlockedException : Exception {
			public PinAuthBlockedException (Exception inner) : base ("PIN confirmation blocked", inner) {
			}
		}
	}
}
