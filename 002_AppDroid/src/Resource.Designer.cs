#pragma warning disable 1591

namespace App.Droid {
    
    
    /// <summary>
    ///  Automatically generated class containing application resources.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public static void UpdateIdValues() {
            global::ZXing.Mobile.Resource.Id.contentFrame = global::App.Droid.Resource.Id.contentFrame;
            global::ZXing.Mobile.Resource.Layout.zxingscanneractivitylayout = global::App.Droid.Resource.Layout.zxingscanneractivitylayout;
            global::ZXing.Mobile.Resource.Layout.zxingscannerfragmentlayout = global::App.Droid.Resource.Layout.zxingscannerfragmentlayout;
            global::ZXing.Mobile.Resource.String.force_build = global::App.Droid.Resource.String.force_build;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.centered = global::App.Droid.Resource.Attribute.centered;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.clipPadding = global::App.Droid.Resource.Attribute.clipPadding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.fadeDelay = global::App.Droid.Resource.Attribute.fadeDelay;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.fadeLength = global::App.Droid.Resource.Attribute.fadeLength;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.fades = global::App.Droid.Resource.Attribute.fades;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.fillColor = global::App.Droid.Resource.Attribute.fillColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.footerColor = global::App.Droid.Resource.Attribute.footerColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.footerIndicatorHeight = global::App.Droid.Resource.Attribute.footerIndicatorHeight;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.footerIndicatorStyle = global::App.Droid.Resource.Attribute.footerIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.footerIndicatorUnderlinePadding = global::App.Droid.Resource.Attribute.footerIndicatorUnderlinePadding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.footerLineHeight = global::App.Droid.Resource.Attribute.footerLineHeight;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.footerPadding = global::App.Droid.Resource.Attribute.footerPadding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.gapWidth = global::App.Droid.Resource.Attribute.gapWidth;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.linePosition = global::App.Droid.Resource.Attribute.linePosition;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.lineWidth = global::App.Droid.Resource.Attribute.lineWidth;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.pageColor = global::App.Droid.Resource.Attribute.pageColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.radius = global::App.Droid.Resource.Attribute.radius;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.selectedBold = global::App.Droid.Resource.Attribute.selectedBold;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.selectedColor = global::App.Droid.Resource.Attribute.selectedColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.snap = global::App.Droid.Resource.Attribute.snap;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.strokeColor = global::App.Droid.Resource.Attribute.strokeColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.strokeWidth = global::App.Droid.Resource.Attribute.strokeWidth;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.titlePadding = global::App.Droid.Resource.Attribute.titlePadding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.topPadding = global::App.Droid.Resource.Attribute.topPadding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.unselectedColor = global::App.Droid.Resource.Attribute.unselectedColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.vpiCirclePageIndicatorStyle = global::App.Droid.Resource.Attribute.vpiCirclePageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.vpiIconPageIndicatorStyle = global::App.Droid.Resource.Attribute.vpiIconPageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.vpiLinePageIndicatorStyle = global::App.Droid.Resource.Attribute.vpiLinePageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.vpiTabPageIndicatorIconStyle = global::App.Droid.Resource.Attribute.vpiTabPageIndicatorIconStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.vpiTabPageIndicatorStyle = global::App.Droid.Resource.Attribute.vpiTabPageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.vpiTabPageIndicatorTextStyle = global::App.Droid.Resource.Attribute.vpiTabPageIndicatorTextStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.vpiTitlePageIndicatorStyle = global::App.Droid.Resource.Attribute.vpiTitlePageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Attribute.vpiUnderlinePageIndicatorStyle = global::App.Droid.Resource.Attribute.vpiUnderlinePageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Boolean.default_circle_indicator_centered = global::App.Droid.Resource.Boolean.default_circle_indicator_centered;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Boolean.default_circle_indicator_snap = global::App.Droid.Resource.Boolean.default_circle_indicator_snap;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Boolean.default_line_indicator_centered = global::App.Droid.Resource.Boolean.default_line_indicator_centered;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Boolean.default_title_indicator_selected_bold = global::App.Droid.Resource.Boolean.default_title_indicator_selected_bold;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Boolean.default_underline_indicator_fades = global::App.Droid.Resource.Boolean.default_underline_indicator_fades;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.default_circle_indicator_fill_color = global::App.Droid.Resource.Color.default_circle_indicator_fill_color;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.default_circle_indicator_page_color = global::App.Droid.Resource.Color.default_circle_indicator_page_color;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.default_circle_indicator_stroke_color = global::App.Droid.Resource.Color.default_circle_indicator_stroke_color;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.default_line_indicator_selected_color = global::App.Droid.Resource.Color.default_line_indicator_selected_color;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.default_line_indicator_unselected_color = global::App.Droid.Resource.Color.default_line_indicator_unselected_color;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.default_title_indicator_footer_color = global::App.Droid.Resource.Color.default_title_indicator_footer_color;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.default_title_indicator_selected_color = global::App.Droid.Resource.Color.default_title_indicator_selected_color;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.default_title_indicator_text_color = global::App.Droid.Resource.Color.default_title_indicator_text_color;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.default_underline_indicator_selected_color = global::App.Droid.Resource.Color.default_underline_indicator_selected_color;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.vpi__background_holo_dark = global::App.Droid.Resource.Color.vpi__background_holo_dark;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.vpi__background_holo_light = global::App.Droid.Resource.Color.vpi__background_holo_light;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.vpi__bright_foreground_disabled_holo_dark = global::App.Droid.Resource.Color.vpi__bright_foreground_disabled_holo_dark;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.vpi__bright_foreground_disabled_holo_light = global::App.Droid.Resource.Color.vpi__bright_foreground_disabled_holo_light;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.vpi__bright_foreground_holo_dark = global::App.Droid.Resource.Color.vpi__bright_foreground_holo_dark;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.vpi__bright_foreground_holo_light = global::App.Droid.Resource.Color.vpi__bright_foreground_holo_light;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.vpi__bright_foreground_inverse_holo_dark = global::App.Droid.Resource.Color.vpi__bright_foreground_inverse_holo_dark;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.vpi__bright_foreground_inverse_holo_light = global::App.Droid.Resource.Color.vpi__bright_foreground_inverse_holo_light;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.vpi__dark_theme = global::App.Droid.Resource.Color.vpi__dark_theme;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Color.vpi__light_theme = global::App.Droid.Resource.Color.vpi__light_theme;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_circle_indicator_radius = global::App.Droid.Resource.Dimension.default_circle_indicator_radius;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_circle_indicator_stroke_width = global::App.Droid.Resource.Dimension.default_circle_indicator_stroke_width;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_line_indicator_gap_width = global::App.Droid.Resource.Dimension.default_line_indicator_gap_width;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_line_indicator_line_width = global::App.Droid.Resource.Dimension.default_line_indicator_line_width;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_line_indicator_stroke_width = global::App.Droid.Resource.Dimension.default_line_indicator_stroke_width;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_title_indicator_clip_padding = global::App.Droid.Resource.Dimension.default_title_indicator_clip_padding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_title_indicator_footer_indicator_height = global::App.Droid.Resource.Dimension.default_title_indicator_footer_indicator_height;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_title_indicator_footer_indicator_underline_padding = global::App.Droid.Resource.Dimension.default_title_indicator_footer_indicator_underline_padding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_title_indicator_footer_line_height = global::App.Droid.Resource.Dimension.default_title_indicator_footer_line_height;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_title_indicator_footer_padding = global::App.Droid.Resource.Dimension.default_title_indicator_footer_padding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_title_indicator_text_size = global::App.Droid.Resource.Dimension.default_title_indicator_text_size;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_title_indicator_title_padding = global::App.Droid.Resource.Dimension.default_title_indicator_title_padding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Dimension.default_title_indicator_top_padding = global::App.Droid.Resource.Dimension.default_title_indicator_top_padding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Drawable.vpi__tab_indicator = global::App.Droid.Resource.Drawable.vpi__tab_indicator;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Drawable.vpi__tab_selected_focused_holo = global::App.Droid.Resource.Drawable.vpi__tab_selected_focused_holo;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Drawable.vpi__tab_selected_holo = global::App.Droid.Resource.Drawable.vpi__tab_selected_holo;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Drawable.vpi__tab_selected_pressed_holo = global::App.Droid.Resource.Drawable.vpi__tab_selected_pressed_holo;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Drawable.vpi__tab_unselected_focused_holo = global::App.Droid.Resource.Drawable.vpi__tab_unselected_focused_holo;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Drawable.vpi__tab_unselected_holo = global::App.Droid.Resource.Drawable.vpi__tab_unselected_holo;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Drawable.vpi__tab_unselected_pressed_holo = global::App.Droid.Resource.Drawable.vpi__tab_unselected_pressed_holo;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Id.bottom = global::App.Droid.Resource.Id.bottom;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Id.none = global::App.Droid.Resource.Id.none;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Id.top = global::App.Droid.Resource.Id.top;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Id.triangle = global::App.Droid.Resource.Id.triangle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Id.underline = global::App.Droid.Resource.Id.underline;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Integer.default_circle_indicator_orientation = global::App.Droid.Resource.Integer.default_circle_indicator_orientation;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Integer.default_title_indicator_footer_indicator_style = global::App.Droid.Resource.Integer.default_title_indicator_footer_indicator_style;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Integer.default_title_indicator_line_position = global::App.Droid.Resource.Integer.default_title_indicator_line_position;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Integer.default_underline_indicator_fade_delay = global::App.Droid.Resource.Integer.default_underline_indicator_fade_delay;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Integer.default_underline_indicator_fade_length = global::App.Droid.Resource.Integer.default_underline_indicator_fade_length;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Style.TextAppearance_TabPageIndicator = global::App.Droid.Resource.Style.TextAppearance_TabPageIndicator;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Style.Theme_PageIndicatorDefaults = global::App.Droid.Resource.Style.Theme_PageIndicatorDefaults;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Style.Widget = global::App.Droid.Resource.Style.Widget;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Style.Widget_IconPageIndicator = global::App.Droid.Resource.Style.Widget_IconPageIndicator;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Style.Widget_TabPageIndicator = global::App.Droid.Resource.Style.Widget_TabPageIndicator;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.CirclePageIndicator = global::App.Droid.Resource.Styleable.CirclePageIndicator;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.CirclePageIndicator_android_background = global::App.Droid.Resource.Styleable.CirclePageIndicator_android_background;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.CirclePageIndicator_android_orientation = global::App.Droid.Resource.Styleable.CirclePageIndicator_android_orientation;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.CirclePageIndicator_centered = global::App.Droid.Resource.Styleable.CirclePageIndicator_centered;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.CirclePageIndicator_fillColor = global::App.Droid.Resource.Styleable.CirclePageIndicator_fillColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.CirclePageIndicator_pageColor = global::App.Droid.Resource.Styleable.CirclePageIndicator_pageColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.CirclePageIndicator_radius = global::App.Droid.Resource.Styleable.CirclePageIndicator_radius;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.CirclePageIndicator_snap = global::App.Droid.Resource.Styleable.CirclePageIndicator_snap;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.CirclePageIndicator_strokeColor = global::App.Droid.Resource.Styleable.CirclePageIndicator_strokeColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.CirclePageIndicator_strokeWidth = global::App.Droid.Resource.Styleable.CirclePageIndicator_strokeWidth;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.LinePageIndicator = global::App.Droid.Resource.Styleable.LinePageIndicator;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.LinePageIndicator_android_background = global::App.Droid.Resource.Styleable.LinePageIndicator_android_background;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.LinePageIndicator_centered = global::App.Droid.Resource.Styleable.LinePageIndicator_centered;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.LinePageIndicator_gapWidth = global::App.Droid.Resource.Styleable.LinePageIndicator_gapWidth;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.LinePageIndicator_lineWidth = global::App.Droid.Resource.Styleable.LinePageIndicator_lineWidth;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.LinePageIndicator_selectedColor = global::App.Droid.Resource.Styleable.LinePageIndicator_selectedColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.LinePageIndicator_strokeWidth = global::App.Droid.Resource.Styleable.LinePageIndicator_strokeWidth;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.LinePageIndicator_unselectedColor = global::App.Droid.Resource.Styleable.LinePageIndicator_unselectedColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator = global::App.Droid.Resource.Styleable.TitlePageIndicator;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_android_background = global::App.Droid.Resource.Styleable.TitlePageIndicator_android_background;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_android_textColor = global::App.Droid.Resource.Styleable.TitlePageIndicator_android_textColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_android_textSize = global::App.Droid.Resource.Styleable.TitlePageIndicator_android_textSize;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_clipPadding = global::App.Droid.Resource.Styleable.TitlePageIndicator_clipPadding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_footerColor = global::App.Droid.Resource.Styleable.TitlePageIndicator_footerColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_footerIndicatorHeight = global::App.Droid.Resource.Styleable.TitlePageIndicator_footerIndicatorHeight;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_footerIndicatorStyle = global::App.Droid.Resource.Styleable.TitlePageIndicator_footerIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_footerIndicatorUnderlinePadding = global::App.Droid.Resource.Styleable.TitlePageIndicator_footerIndicatorUnderlinePadding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_footerLineHeight = global::App.Droid.Resource.Styleable.TitlePageIndicator_footerLineHeight;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_footerPadding = global::App.Droid.Resource.Styleable.TitlePageIndicator_footerPadding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_linePosition = global::App.Droid.Resource.Styleable.TitlePageIndicator_linePosition;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_selectedBold = global::App.Droid.Resource.Styleable.TitlePageIndicator_selectedBold;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_selectedColor = global::App.Droid.Resource.Styleable.TitlePageIndicator_selectedColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_titlePadding = global::App.Droid.Resource.Styleable.TitlePageIndicator_titlePadding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.TitlePageIndicator_topPadding = global::App.Droid.Resource.Styleable.TitlePageIndicator_topPadding;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.UnderlinePageIndicator = global::App.Droid.Resource.Styleable.UnderlinePageIndicator;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.UnderlinePageIndicator_android_background = global::App.Droid.Resource.Styleable.UnderlinePageIndicator_android_background;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.UnderlinePageIndicator_fadeDelay = global::App.Droid.Resource.Styleable.UnderlinePageIndicator_fadeDelay;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.UnderlinePageIndicator_fadeLength = global::App.Droid.Resource.Styleable.UnderlinePageIndicator_fadeLength;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.UnderlinePageIndicator_fades = global::App.Droid.Resource.Styleable.UnderlinePageIndicator_fades;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.UnderlinePageIndicator_selectedColor = global::App.Droid.Resource.Styleable.UnderlinePageIndicator_selectedColor;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.ViewPagerIndicator = global::App.Droid.Resource.Styleable.ViewPagerIndicator;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.ViewPagerIndicator_vpiCirclePageIndicatorStyle = global::App.Droid.Resource.Styleable.ViewPagerIndicator_vpiCirclePageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.ViewPagerIndicator_vpiIconPageIndicatorStyle = global::App.Droid.Resource.Styleable.ViewPagerIndicator_vpiIconPageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.ViewPagerIndicator_vpiLinePageIndicatorStyle = global::App.Droid.Resource.Styleable.ViewPagerIndicator_vpiLinePageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.ViewPagerIndicator_vpiTabPageIndicatorIconStyle = global::App.Droid.Resource.Styleable.ViewPagerIndicator_vpiTabPageIndicatorIconStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.ViewPagerIndicator_vpiTabPageIndicatorStyle = global::App.Droid.Resource.Styleable.ViewPagerIndicator_vpiTabPageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.ViewPagerIndicator_vpiTabPageIndicatorTextStyle = global::App.Droid.Resource.Styleable.ViewPagerIndicator_vpiTabPageIndicatorTextStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.ViewPagerIndicator_vpiTitlePageIndicatorStyle = global::App.Droid.Resource.Styleable.ViewPagerIndicator_vpiTitlePageIndicatorStyle;
            global::DK.Ostebaronen.Droid.ViewPagerIndicator.Resource.Styleable.ViewPagerIndicator_vpiUnderlinePageIndicatorStyle = global::App.Droid.Resource.Styleable.ViewPagerIndicator_vpiUnderlinePageIndicatorStyle;
            global::ModernHttpClient.Resource.String.library_name = global::App.Droid.Resource.String.library_name;
            global::FacebookMonoDroid.Resource.String.library_name = global::App.Droid.Resource.String.library_name;
            global::Core.Resource.Raw.cling1 = global::App.Droid.Resource.Raw.cling1;
            global::Core.Resource.Raw.cling2 = global::App.Droid.Resource.Raw.cling2;
            global::Core.Resource.String.library_name = global::App.Droid.Resource.String.library_name;
        }
        
        /// <summary>
        ///  Animation resources
        /// </summary>
        public partial class Animation {
            
            // aapt resource value: 0x7f040000
            public const int abc_fade_in = 2130968576;
            
            // aapt resource value: 0x7f040001
            public const int abc_fade_out = 2130968577;
            
            // aapt resource value: 0x7f040002
            public const int abc_slide_in_bottom = 2130968578;
            
            // aapt resource value: 0x7f040003
            public const int abc_slide_in_top = 2130968579;
            
            // aapt resource value: 0x7f040004
            public const int abc_slide_out_bottom = 2130968580;
            
            // aapt resource value: 0x7f040005
            public const int abc_slide_out_top = 2130968581;
            
            // aapt resource value: 0x7f040006
            public const int DrawerOpen = 2130968582;
            
            // aapt resource value: 0x7f040007
            public const int Enlarge = 2130968583;
            
            // aapt resource value: 0x7f040008
            public const int fab_scale_down = 2130968584;
            
            // aapt resource value: 0x7f040009
            public const int fab_scale_up = 2130968585;
            
            // aapt resource value: 0x7f04000a
            public const int fab_slide_in_from_left = 2130968586;
            
            // aapt resource value: 0x7f04000b
            public const int fab_slide_in_from_right = 2130968587;
            
            // aapt resource value: 0x7f04000c
            public const int fab_slide_out_to_left = 2130968588;
            
            // aapt resource value: 0x7f04000d
            public const int fab_slide_out_to_right = 2130968589;
            
            // aapt resource value: 0x7f04000e
            public const int FadeInReplaceSplash = 2130968590;
            
            // aapt resource value: 0x7f04000f
            public const int FadeInReplaceSplashFast = 2130968591;
            
            // aapt resource value: 0x7f040010
            public const int FadeOutSplash = 2130968592;
            
            // aapt resource value: 0x7f040011
            public const int FadeOutSplashFast = 2130968593;
            
            // aapt resource value: 0x7f040012
            public const int ObjectAnimationPopSlideIn = 2130968594;
            
            // aapt resource value: 0x7f040013
            public const int ObjectAnimationPopSlideOut = 2130968595;
            
            // aapt resource value: 0x7f040014
            public const int ObjectAnimationPushSlideIn = 2130968596;
            
            // aapt resource value: 0x7f040015
            public const int ObjectAnimationPushSlideOut = 2130968597;
            
            // aapt resource value: 0x7f040016
            public const int Popout = 2130968598;
            
            // aapt resource value: 0x7f040017
            public const int PopSlideDown = 2130968599;
            
            // aapt resource value: 0x7f040018
            public const int PopSlideIn = 2130968600;
            
            // aapt resource value: 0x7f040019
            public const int PopSlideOut = 2130968601;
            
            // aapt resource value: 0x7f04001a
            public const int Popup = 2130968602;
            
            // aapt resource value: 0x7f04001b
            public const int PushSlideIn = 2130968603;
            
            // aapt resource value: 0x7f04001c
            public const int PushSlideOut = 2130968604;
            
            // aapt resource value: 0x7f04001d
            public const int PushSlideUp = 2130968605;
            
            // aapt resource value: 0x7f04001e
            public const int SlideInFromLeft = 2130968606;
            
            // aapt resource value: 0x7f04001f
            public const int SlideInFromTop = 2130968607;
            
            // aapt resource value: 0x7f040020
            public const int SlideOutToRight = 2130968608;
            
            // aapt resource value: 0x7f040021
            public const int SlideOutToTop = 2130968609;
            
            // aapt resource value: 0x7f040022
            public const int tutorial_dialog_in = 2130968610;
            
            // aapt resource value: 0x7f040023
            public const int tutorial_dialog_out = 2130968611;
            
            static Animation() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Animation() {
            }
        }
        
        /// <summary>
        ///  Array resources
        /// </summary>
        public partial class Array {
            
            // aapt resource value: 0x7f060000
            public const int array_hotspot_duration = 2131623936;
            
            static Array() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Array() {
            }
        }
    }
}
#pragma warning restore 1591
