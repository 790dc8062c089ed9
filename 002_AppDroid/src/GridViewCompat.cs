/*
 * Provides a GridView's column count and column width on older Android versions by reading
 * GridView's private fields through Java reflection. On versions where the platform exposes these
 * values, the base properties are used directly.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang.Reflect;
using Android.OS;

namespace App.Droid
{
    public class GridViewCompat : GridView
    {
        public GridViewCompat (Context context) :
            base (context)
        {
            Initialize ();
        }

        public GridViewCompat(Context context, IAttributeSet attrs) :
            base (context, attrs)
        {
            Initialize ();
        }

        public GridViewCompat(Context context, IAttributeSet attrs, int defStyle) :
            base (context, attrs, defStyle)
        {
            Initialize ();
        }

        void Initialize ()
        {
        }

        public override int NumColumns {
            get {
                // Below Honeycomb this reads mNumColumns, and any failure falls back to 1 column.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    return base.NumColumns;
                try {
                    // Superclass is GridView, where the private field is declared; the field is
                    // looked up there rather than on this subclass.
                    var mColumnWidth = base.Class.Superclass.GetDeclaredField ("mNumColumns");
                    mColumnWidth.Accessible = true;
                    return mColumnWidth.GetInt (this);
                } catch (Exception) {}
                return 1;
            }
        }

        /// <summary>
        /// Declared with new rather than override, so this getter applies only to callers holding a
        /// GridViewCompat reference.
        /// </summary>
        public new int ColumnWidth {
            get {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                    return base.ColumnWidth;
                // Below JellyBean this reads mColumnWidth. Unlike NumColumns, a missing field or
                // denied access is rethrown as a RuntimeException.
                try {
                    var mColumnWidth = base.Class.Superclass.GetDeclaredField ("mColumnWidth");
                    mColumnWidth.Accessible = true;
                    var output = (Java.Lang.Integer)mColumnWidth.Get (this);
                    mColumnWidth.Accessible = false;
                    return output.IntValue ();
                } catch (Java.Lang.NoSuchFieldException e) {
                    throw new Java.Lang.RuntimeException (e);
                } catch (Java.Lang.IllegalAccessException e) {
                    throw new Java.Lang.RuntimeException (e);
                }
            }
        }
    }
}
