/*
 * Lets an existing Java TokenPair reference be wrapped as the managed TokenPair type through a
 * handle-taking constructor, and reports TokenPairInvoker as its threshold type.
 */
using System;

using Com.Dropbox.Client2.Session;

using Android.Runtime;

namespace Com.Dropbox.Client2.Session {
	[global::Android.Runtime.RegisterAttribute ("com/dropbox/client2/session/TokenPair", DoNotGenerateAcw=true)]
	internal class TokenPairInvoker : TokenPair
	{
		public TokenPairInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override System.Type ThresholdType {
			get {
				return typeof (TokenPairInvoker);
			}
		}
	}
}
