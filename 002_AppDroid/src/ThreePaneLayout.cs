/*
 * A horizontal LinearLayout that treats its first three inflated children as left, middle and
 * right panes. HideLeft and ShowLeft animate the layout weights between 3:7:0 (left visible) and
 * 0:3:7 (left hidden), with a ValueAnimator calling UpdateMiddleWidth on each frame. The
 * visible-left state is saved in a Bundle around the base state and reapplied on restore without
 * animation.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Views.Animations;
using Android.Animation;
using Android.Runtime;
using Android.OS;

namespace App.Droid
{
	public class ThreePaneLayout : LinearLayout
	{
		public enum ViewState
		{
			LeftVisible,
			LeftHidden
		}

		private readonly string BaseViewState_KEY = "BaseViewState_KEY";
		private readonly string CurrentViewState_KEY = "CurrentViewState_KEY";

		/// <summary>
		/// Duration in milliseconds of the weight and translation animations.
		/// </summary>
		private const int ANIM_DURATION = 500;

		public ThreePaneLayout (Context context) : base(context)
		{
			Initialize ();
		}

		public ThreePaneLayout (Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize ();
		}

		public ThreePaneLayout (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize ();
		}

		public ThreePaneLayout(IntPtr handle, JniHandleOwnership o) : base(handle, o)
		{
			Initialize ();
		}

		public View LeftView { get; private set; }

		public View MiddleView { get; private set; }

		public View RightView { get; private set; }

		/// <summary>
		/// Set as soon as HideLeft or ShowLeft is called, before any animation ends. This value is
		/// what gets saved with the instance state.
		/// </summary>
		public ViewState CurrentViewState;

		private void Initialize()
		{
			Orientation = Android.Widget.Orientation.Horizontal;	
		}

		protected override void OnFinishInflate ()
		{
			base.OnFinishInflate ();

			// The XML must provide at least three children. If it provides fewer, these properties
			// are left null, and HideLeft, ShowLeft and UpdateMiddleWidth dereference them.
			LeftView = GetChildAt (0);
			MiddleView = GetChildAt (1);
			RightView = GetChildAt (2);
		}

		public void HideLeft(bool animate = true, EventHandler animationEndHandler = null)
		{
			// The end weights are set first. The animator then drives them again from val=0
			// (3:7:0) to val=1 (0:3:7).
			CurrentViewState = ViewState.LeftHidden;

			((LinearLayout.LayoutParams)(LeftView.LayoutParameters)).Weight = 0;
			((LinearLayout.LayoutParams)(MiddleView.LayoutParameters)).Weight = 3;
			((LinearLayout.LayoutParams)(RightView.LayoutParameters)).Weight = 7;

			RequestLayout ();

			var animator = ValueAnimator.OfFloat (0, 1f);
			// A duration of 0 makes the weights jump straight to their end values.
			animator.SetDuration (animate ? ANIM_DURATION : 0);
			animator.Start ();
			animator.Update += UpdateMiddleWidth;

			// Only hiding offers a completion callback.
			if (animationEndHandler != null) {
				animator.AnimationEnd += animationEndHandler;
			}
		}

		public void ShowLeft(bool animate = true)
		{
			CurrentViewState = ViewState.LeftVisible;

			RequestLayout ();

			// This runs val from 1 back to 0, reversing the hide interpolation.
			var animator = ValueAnimator.OfFloat (1f, 0);
			animator.SetDuration (animate ? ANIM_DURATION : 0);
			animator.Start ();
			animator.Update += UpdateMiddleWidth;
		}

		private void UpdateMiddleWidth(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
		{
			// Interpolates the weights linearly. At val=0.5 they are left 1.5, middle 5 and right
			// 3.5, which always sum to 10.
			var val = (float)e.Animation.AnimatedValue;

			((LinearLayout.LayoutParams)(LeftView.LayoutParameters)).Weight = 3 * (1 - val);
			((LinearLayout.LayoutParams)(MiddleView.LayoutParameters)).Weight = 7 * (1 - val) + (3 * val);
			((LinearLayout.LayoutParams)(RightView.LayoutParameters)).Weight = 7 * (val);

			RequestLayout ();
		}

		private void TranslateWidgets(int deltaX, bool animated, params View[] views)
		{
			// Each view moves by deltaX relative to its current translation.
			foreach(var v in views) {
				var adapter = new MyAnimatorListenerAdapter (v);
				v.Animate ()
				    .TranslationXBy (deltaX)
				    .SetDuration (animated ? ANIM_DURATION : 0)
				    .SetListener (adapter);
			}
		}

		private void ResetWidget(View v, int width)
		{
			var layoutParams = (LinearLayout.LayoutParams)v.LayoutParameters;
			layoutParams.Width = width;
			layoutParams.Weight = 0;
		}

		/// <summary>
		/// Switches a view to a hardware layer while its animation runs, then restores the layer
		/// type captured when the adapter was built.
		/// </summary>
		private class MyAnimatorListenerAdapter : AnimatorListenerAdapter
		{
			private readonly View _View;
			private readonly LayerType _LayerType;

			public MyAnimatorListenerAdapter(View v)
			{
				_View = v;
				_LayerType = v.LayerType;
			}

			public override void OnAnimationEnd (Android.Animation.Animator animation)
			{
				_View.SetLayerType (_LayerType, null);
			}

			public override void OnAnimationStart (Android.Animation.Animator animation)
			{
				_View.SetLayerType (LayerType.Hardware, null);
			}
		}

		// MARK: Persist object state

		protected override IParcelable OnSaveInstanceState ()
		{
			var parentState = base.OnSaveInstanceState ();
			var bundle = new Bundle ();
			// The base state is nested under its own key so that restore can unwrap it before
			// calling the base.
			bundle.PutParcelable (BaseViewState_KEY, parentState);
			bundle.PutInt (CurrentViewState_KEY, (int)CurrentViewState);

			return bundle;
		}

		protected override void OnRestoreInstanceState (IParcelable state)
		{
			var b = state as Bundle;
			// A state that is not a Bundle goes to the base unchanged. Otherwise, the saved pane
			// state is reapplied without animation.
			if (b != null) {
				state = b.GetParcelable (BaseViewState_KEY).JavaCast<IParcelable> ();
				var viewState = (ViewState)b.GetInt (CurrentViewState_KEY);

				if (viewState == ViewState.LeftHidden) {
					HideLeft (false);
				} else {
					ShowLeft (false);
				}
			}

			base.OnRestoreInstanceState (state);
		}
	}
}
