// Stand-in for Xamarin.Android's Android.Text.InputTypes: what kind of text a field takes.
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        TextFlagNoSuggestions = 524288,
    }
}
