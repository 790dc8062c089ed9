// Stand-in for Android.Util.IAttributeSet: the attributes a layout file gives a view.
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
    }
}
