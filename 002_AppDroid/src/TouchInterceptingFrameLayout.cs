using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using Android.App;

namespace App.Droid
{
	/**
	 * Lets the client intercept touch events and back key presses and
	 * handle them appropriately.
	 */
	public class TouchInterceptingFrameLayout 
		: FrameLayout, View.IOnKeyListener
	{
		/**
		 * Implementations wanting to listen in on touch events and back keypresses
		 * should implement this.
		 */
		public interface IOnTouchInterceptListener {
			/**
			 * Called when a touch event happens in the view.
			 * @param e  the touch event that happened
			 * @return {@code true} if the listener wants to swallow the event,
			 *         or {@code false} to let it fall through
			 */
			bool OnInterceptTouchEvent(MotionEvent e);

			/**
			 * Called when the back key gets pressed.
			 * This *won't* get called in the case where it becomes necessary 
			 * to use the default back key go back behavior, e.g., when the event
			 * source of the back key press is not from the user, but rather from 
			 * quick keyboard button that always just gets mapped to back, 
			 * no matter where the focus is.
			 * @return {@code true} if the listener wants to swallow the event
			 *         or {@code false} to let it fall through
			 */
			bool OnInterceptBackPress();
		}

		/// <summary>
		/// When null, touches use normal FrameLayout handling and back presses are not consumed
		/// here.
		/// </summary>
		public IOnTouchInterceptListener Listener;

		/**
		 * Constructor for creating the view from code
		 * @param context
		 */
		public TouchInterceptingFrameLayout(Context context) 
            : base(context)
		{
            Initialize();
		}

		/**
		 * Constructor for inflation from layout XML files
		 * @param context
		 * @param attrs
		 */
		public TouchInterceptingFrameLayout(Context context, IAttributeSet attrs)
				: base(context, attrs)
		{
            Initialize();
		}

		/**
		 * Constructor for inflation from layout XML files
         * @param context
         * @param attrs
         * @param defStyle
		 */
        public TouchInterceptingFrameLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// The layout must be focusable and focused to receive key events through its own key
        /// listener.
        /// </summary>
        private void Initialize()
        {
            FocusableInTouchMode = true;
            this.RequestFocus();
            this.SetOnKeyListener(this);
        }

		/// <summary>
		/// A listener returning true steals the touch stream from the children.
		/// </summary>
		public override bool OnInterceptTouchEvent(MotionEvent ev) 
		{
			if (Listener != null) 
			{
				return Listener.OnInterceptTouchEvent(ev);
			} 
			else 
			{
				return base.OnInterceptTouchEvent(ev);
			}
		}

		/// <summary>
		/// Only the release of Back reaches the listener, so a single press is reported once, not
		/// for both down and up.
		/// </summary>
		public bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			if (Listener != null && e.Action == KeyEventActions.Up && keyCode == Keycode.Back) 
			{
				return Listener.OnInterceptBackPress();
			}
			// Every other key is left to default handling.
			return false;
		}
	}
}
