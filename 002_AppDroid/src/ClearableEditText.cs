/*
 * An EditText that shows a clear icon in the right compound-drawable slot only while it has focus
 * and non-empty text. Lifting a touch over that icon empties the text and calls
 * Listener.DidClearText.
 */
using System;
using System.Linq;

using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;

using Java.Lang;

using Core;

namespace App.Droid
{
	/// <summary>
	/// ClearableEditText
	/// </summary>
    public class ClearableEditText : EditText
    {
        public IListener Listener { get; set; }

        public ClearableEditText(Context context) :
            base(context)
        {
            Init();
        }

        public ClearableEditText(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            Init();
        }

        public ClearableEditText(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
            Init();
        }

        /// <summary>
        /// The clear icon is taken from a right drawable set in layout XML, falling back to
        /// DeleteText. Its bounds are set because SetCompoundDrawables does not size drawables
        /// itself.
        /// </summary>
        private Android.Graphics.Drawables.Drawable xD;

        private void Init()
        {
            xD = GetCompoundDrawables()[2];

            if (xD == null)
            {
                xD = Resources.GetDrawable(Resource.Drawable.DeleteText);
            }

            xD.SetBounds(0, 0, xD.IntrinsicWidth, xD.IntrinsicHeight);

            SetClearIconVisible(false);
            FocusChange += this.OnFocusChange;
            TextChanged += this.OnTextChanged;
        }
        
		/// <summary>
		/// A touch counts as on the icon when x &gt; Width - PaddingRight - icon width; for
		/// example, with width 400, padding 16 and a 48-pixel icon, that means x &gt; 336. Text is
		/// cleared only on Up, only while the icon is shown, and the event still reaches the base
		/// class.
		/// </summary>
		public override bool OnTouchEvent(MotionEvent ev)
        {
            if (GetCompoundDrawables()[2] != null)
            {
                bool tappedX = ev.GetX() > (Width - PaddingRight - xD.IntrinsicWidth);
                if (tappedX)
                {
                    if (ev.Action == MotionEventActions.Up)
                    {
			            Text = string.Empty;
			
                        if (Listener != null)
                        {
                            Listener.DidClearText();
                        }
                    }
                }
            }

            return base.OnTouchEvent(ev);
        }

		public void OnFocusChange(object sender, FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
				SetClearIconVisible(!string.IsNullOrEmpty(Text));
            }
            else
            {
                SetClearIconVisible(false);
            }
        }

		/// <summary>
		/// e.Text is the new text, so the icon appears as soon as it is non-empty while focused.
		/// </summary>
		public void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsFocused)
            {
                SetClearIconVisible(e.Text.Any());
            }
        }

		/// <summary>
		/// Replaces only the right slot and keeps the left, top and bottom drawables as they are.
		/// </summary>
		private void SetClearIconVisible(bool visible)
        {
            Android.Graphics.Drawables.Drawable[] cd = GetCompoundDrawables();
            Android.Graphics.Drawables.Drawable drawableRight = visible ? xD : null;

            SetCompoundDrawables(cd[0],
                                 cd[1],
                                 drawableRight,
                                 cd[3]);
        }

		/// <summary>
		/// Removes the handlers that Init added before the base class disposes the view.
		/// </summary>
		protected override void Dispose (bool disposing) 
		{
			FocusChange -= this.OnFocusChange;
			TextChanged -= this.OnTextChanged;
			base.Dispose(disposing);
		}

		public interface IListener
        {
            void DidClearText();
        }
    }
}
