// Stand-in for Android.Animation.AnimatorInflater: loads the animator an animator resource
// describes (res/animator/<name>.xml): a <set> of <objectAnimator>s with their property,
// values and duration.
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Views;

namespace Android.Animation
{
    public class AnimatorInflater : Java.Lang.Object
    {
        public static Animator LoadAnimator(Context context, int id)
        {
            var document = AppResourceFiles.Load("animator", AppResourceFiles.NameOf("Animator", id));
            // A missing resource gives an empty AnimatorSet here, where Android throws
            // Resources.NotFoundException.
            return document == null ? new AnimatorSet() : Create(document.Root);
        }

        static Animator Create(XElement element)
        {
            string Attr(string name) => element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
            float Number(string name) => float.TryParse(Attr(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f;
            Animator animator;
            if (element.Name.LocalName == "set")
            {
                var set = new AnimatorSet();
                foreach (var child in element.Elements())
                    set.AddChild(Create(child));
                animator = set;
            }
            else
            {
                // Values are always read as floats here; Android also reads valueType and can make
                // int or color animators.
                var values = Attr("valueFrom") != null ? new[] { Number("valueFrom"), Number("valueTo") } : new[] { Number("valueTo") };
                animator = element.Name.LocalName == "objectAnimator" ? ObjectAnimator.OfFloat(null, Attr("propertyName"), values) : ValueAnimator.OfFloat(values);
            }
            if (Attr("duration") != null)
                animator.Duration = (long)Number("duration");
            if (Attr("startOffset") != null)
                animator.StartDelay = (long)Number("startOffset");
            return animator;
        }
    }
}
