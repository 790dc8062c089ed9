using System;

using Android.Views.Animations;

namespace App.Droid
{
	/// <summary>
	/// An animation listener that runs the action set in AnimationEnded when the animation ends.
	/// </summary>
	public class AnimationListener : Java.Lang.Object, Animation.IAnimationListener
	{
		public Action AnimationEnded { get; set; }

		public void OnAnimationEnd(Animation animation)
		{
			var ended = AnimationEnded;
			if (ended != null)
			{
				ended();
			}
		}

		public void OnAnimationRepeat(Animation animation)
		{
		}

		public void OnAnimationStart(Animation animation)
		{
		}
	}
}
