// Stand-in for the ViewPagerIndicator binding's DK.Ostebaronen.Droid.ViewPagerIndicator.Resource: the
// library's resource ids. They start at 0; the app's Resource.UpdateIdValues writes its own ids into
// them, as the Xamarin build does for a bound library.
namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    public class Resource
    {
        public class Attribute
        {
            public static int centered;
            public static int clipPadding;
            public static int fadeDelay;
            public static int fadeLength;
            public static int fades;
            public static int fillColor;
            public static int footerColor;
            public static int footerIndicatorHeight;
            public static int footerIndicatorStyle;
            public static int footerIndicatorUnderlinePadding;
            public static int footerLineHeight;
            public static int footerPadding;
            public static int gapWidth;
            public static int linePosition;
            public static int lineWidth;
            public static int pageColor;
            public static int radius;
            public static int selectedBold;
            public static int selectedColor;
            public static int snap;
            public static int strokeColor;
            public static int strokeWidth;
            public static int titlePadding;
            public static int topPadding;
            public static int unselectedColor;
            public static int vpiCirclePageIndicatorStyle;
            public static int vpiIconPageIndicatorStyle;
            public static int vpiLinePageIndicatorStyle;
            public static int vpiTabPageIndicatorIconStyle;
            public static int vpiTabPageIndicatorStyle;
            public static int vpiTabPageIndicatorTextStyle;
            public static int vpiTitlePageIndicatorStyle;
            public static int vpiUnderlinePageIndicatorStyle;
        }

        public class Boolean
        {
            public static int default_circle_indicator_centered;
            public static int default_circle_indicator_snap;
            public static int default_line_indicator_centered;
            public static int default_title_indicator_selected_bold;
            public static int default_underline_indicator_fades;
        }

        public class Color
        {
            public static int default_circle_indicator_fill_color;
            public static int default_circle_indicator_page_color;
            public static int default_circle_indicator_stroke_color;
            public static int default_line_indicator_selected_color;
            public static int default_line_indicator_unselected_color;
            public static int default_title_indicator_footer_color;
            public static int default_title_indicator_selected_color;
            public static int default_title_indicator_text_color;
            public static int default_underline_indicator_selected_color;
            public static int vpi__background_holo_dark;
            public static int vpi__background_holo_light;
            public static int vpi__bright_foreground_disabled_holo_dark;
            public static int vpi__bright_foreground_disabled_holo_light;
            public static int vpi__bright_foreground_holo_dark;
            public static int vpi__bright_foreground_holo_light;
            public static int vpi__bright_foreground_inverse_holo_dark;
            public static int vpi__bright_foreground_inverse_holo_light;
            public static int vpi__dark_theme;
            public static int vpi__light_theme;
        }

        public class Dimension
        {
            public static int default_circle_indicator_radius;
            public static int default_circle_indicator_stroke_width;
            public static int default_line_indicator_gap_width;
            public static int default_line_indicator_line_width;
            public static int default_line_indicator_stroke_width;
            public static int default_title_indicator_clip_padding;
            public static int default_title_indicator_footer_indicator_height;
            public static int default_title_indicator_footer_indicator_underline_padding;
            public static int default_title_indicator_footer_line_height;
            public static int default_title_indicator_footer_padding;
            public static int default_title_indicator_text_size;
            public static int default_title_indicator_title_padding;
            public static int default_title_indicator_top_padding;
        }

        public class Drawable
        {
            public static int vpi__tab_indicator;
            public static int vpi__tab_selected_focused_holo;
            public static int vpi__tab_selected_holo;
            public static int vpi__tab_selected_pressed_holo;
            public static int vpi__tab_unselected_focused_holo;
            public static int vpi__tab_unselected_holo;
            public static int vpi__tab_unselected_pressed_holo;
        }

        public class Id
        {
            public static int bottom;
            public static int none;
            public static int top;
            public static int triangle;
            public static int underline;
        }

        public class Integer
        {
            public static int default_circle_indicator_orientation;
            public static int default_title_indicator_footer_indicator_style;
            public static int default_title_indicator_line_position;
            public static int default_underline_indicator_fade_delay;
            public static int default_underline_indicator_fade_length;
        }

        public class Style
        {
            public static int TextAppearance_TabPageIndicator;
            public static int Theme_PageIndicatorDefaults;
            public static int Widget;
            public static int Widget_IconPageIndicator;
            public static int Widget_TabPageIndicator;
        }

        public class Styleable
        {
            /// <summary>
            /// These arrays stay null until UpdateIdValues fills them, while the bound library's
            /// generated class starts them already filled.
            /// </summary>
            public static int[] CirclePageIndicator;
            public static int CirclePageIndicator_android_background;
            public static int CirclePageIndicator_android_orientation;
            public static int CirclePageIndicator_centered;
            public static int CirclePageIndicator_fillColor;
            public static int CirclePageIndicator_pageColor;
            public static int CirclePageIndicator_radius;
            public static int CirclePageIndicator_snap;
            public static int CirclePageIndicator_strokeColor;
            public static int CirclePageIndicator_strokeWidth;
            public static int[] LinePageIndicator;
            public static int LinePageIndicator_android_background;
            public static int LinePageIndicator_centered;
            public static int LinePageIndicator_gapWidth;
            public static int LinePageIndicator_lineWidth;
            public static int LinePageIndicator_selectedColor;
            public static int LinePageIndicator_strokeWidth;
            public static int LinePageIndicator_unselectedColor;
            public static int[] TitlePageIndicator;
            public static int TitlePageIndicator_android_background;
            public static int TitlePageIndicator_android_textColor;
            public static int TitlePageIndicator_android_textSize;
            public static int TitlePageIndicator_clipPadding;
            public static int TitlePageIndicator_footerColor;
            public static int TitlePageIndicator_footerIndicatorHeight;
            public static int TitlePageIndicator_footerIndicatorStyle;
            public static int TitlePageIndicator_footerIndicatorUnderlinePadding;
            public static int TitlePageIndicator_footerLineHeight;
            public static int TitlePageIndicator_footerPadding;
            public static int TitlePageIndicator_linePosition;
            public static int TitlePageIndicator_selectedBold;
            public static int TitlePageIndicator_selectedColor;
            public static int TitlePageIndicator_titlePadding;
            public static int TitlePageIndicator_topPadding;
            public static int[] UnderlinePageIndicator;
            public static int UnderlinePageIndicator_android_background;
            public static int UnderlinePageIndicator_fadeDelay;
            public static int UnderlinePageIndicator_fadeLength;
            public static int UnderlinePageIndicator_fades;
            public static int UnderlinePageIndicator_selectedColor;
            public static int[] ViewPagerIndicator;
            public static int ViewPagerIndicator_vpiCirclePageIndicatorStyle;
            public static int ViewPagerIndicator_vpiIconPageIndicatorStyle;
            public static int ViewPagerIndicator_vpiLinePageIndicatorStyle;
            public static int ViewPagerIndicator_vpiTabPageIndicatorIconStyle;
            public static int ViewPagerIndicator_vpiTabPageIndicatorStyle;
            public static int ViewPagerIndicator_vpiTabPageIndicatorTextStyle;
            public static int ViewPagerIndicator_vpiTitlePageIndicatorStyle;
            public static int ViewPagerIndicator_vpiUnderlinePageIndicatorStyle;
        }
    }
}
