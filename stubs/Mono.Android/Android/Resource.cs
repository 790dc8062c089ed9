// Stand-in for Xamarin.Android's Android.Resource (android.R): the platform's own resource ids
// the app names, with the platform's values.
namespace Android
{
    public sealed class Resource
    {
        Resource() { }

        public sealed class Attribute
        {
            Attribute() { }
            public const int ActionBarSize = 16843499;
            public const int ProgressBarStyleHorizontal = 16842872;
            public const int StateChecked = 16842912;
            public const int StateEnabled = 16842910;
            public const int StatePressed = 16842919;
        }

        public sealed class Color
        {
            Color() { }
            public const int Transparent = 17170445;
        }

        public sealed class Dimension
        {
            Dimension() { }
            public const int NotificationLargeIconHeight = 17104902;
            public const int NotificationLargeIconWidth = 17104901;
        }

        public sealed class Id
        {
            Id() { }
            public const int Content = 16908290;
            public const int Copy = 16908321;
            public const int Cut = 16908320;
            public const int Empty = 16908292;
            public const int Home = 16908332;
            public const int Paste = 16908322;
            public const int Text1 = 16908308;
            public const int Title = 16908310;
        }

        public sealed class Integer
        {
            Integer() { }
            public const int ConfigShortAnimTime = 17694720;
        }

        public sealed class Layout
        {
            Layout() { }
            public const int SelectDialogItem = 17367057;
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}
