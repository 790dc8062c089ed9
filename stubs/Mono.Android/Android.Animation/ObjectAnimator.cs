// Stand-in for Android.Animation.ObjectAnimator: animates a property of a view ("alpha", "x",
// "y", "translationX", "translationY", "rotation"); run at once, it sets the property's last value.
using Android.Views;

namespace Android.Animation
{
    public sealed class ObjectAnimator : ValueAnimator
    {
        string _PropertyName;

        public ObjectAnimator()
        {
        }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var animator = new ObjectAnimator { _PropertyName = propertyName };
            animator.SetTarget(target);
            animator.SetFloatValues(values);
            return animator;
        }

        internal override void OnValueSet()
        {
            var view = Target as View;
            if (view == null)
                return;
            var value = LastValue;
            // Property names not listed here, such as scaleX, leave the view unchanged, where
            // Android would call the view's matching setter.
            switch (_PropertyName)
            {
                case "alpha": view.Alpha = value; break;
                case "x": view.TranslationX = value - view.Left; break;
                case "y": view.SetY(value); break;
                case "translationX": view.TranslationX = value; break;
                case "translationY": view.TranslationY = value; break;
                case "rotation": view.Rotation = value; break;
            }
        }
    }
}
