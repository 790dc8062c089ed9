#pragma warning disable 1591

namespace App.Droid
{
	public partial class Resource
	{
		public class Attribute
		{
			
			public const int actionBarDivider = 2130772006;
			public const int actionBarItemBackground = 2130772007;
			public const int actionBarSize = 2130772005;
			public const int actionBarSplitStyle = 2130772003;
			public const int actionBarStyle = 2130772002;
			public const int actionBarTabBarStyle = 2130771999;
			public const int actionBarTabStyle = 2130771998;
			public const int actionBarTabTextStyle = 2130772000;
			public const int actionBarWidgetTheme = 2130772004;
			public const int actionButtonStyle = 2130772013;
			public const int actionDropDownStyle = 2130772062;
			public const int actionLayout = 2130772069;
			public const int actionMenuTextAppearance = 2130772008;
			public const int actionMenuTextColor = 2130772009;
			public const int actionModeBackground = 2130772051;
			public const int actionModeCloseButtonStyle = 2130772050;
			public const int actionModeCloseDrawable = 2130772053;
			public const int actionModeCopyDrawable = 2130772055;
			public const int actionModeCutDrawable = 2130772054;
			public const int actionModeFindDrawable = 2130772059;
			public const int actionModePasteDrawable = 2130772056;
			public const int actionModePopupWindowStyle = 2130772061;
			public const int actionModeSelectAllDrawable = 2130772057;
			public const int actionModeShareDrawable = 2130772058;
			public const int actionModeSplitBackground = 2130772052;
			public const int actionModeStyle = 2130772049;
			public const int actionModeWebSearchDrawable = 2130772060;
			public const int actionOverflowButtonStyle = 2130772001;
			public const int actionProviderClass = 2130772071;
			public const int actionViewClass = 2130772070;
			public const int activityChooserViewStyle = 2130772099;
			public const int background = 2130772038;
			public const int backgroundSplit = 2130772040;
			public const int backgroundStacked = 2130772039;
			public const int behindOffset = 2130772213;
			public const int behindScrollScale = 2130772215;
			public const int behindWidth = 2130772214;
			public const int buttonBarButtonStyle = 2130772015;
			public const int buttonBarStyle = 2130772014;
			public const int cameraBearing = 2130771969;
			public const int cameraTargetLat = 2130771970;
			public const int cameraTargetLng = 2130771971;
			public const int cameraTilt = 2130771972;
			public const int cameraZoom = 2130771973;
			public const int centered = 2130772167;
			public const int circleCrop = 2130771986;
			public const int clipPadding = 2130772178;
			public const int confirm_logout = 2130772204;
			public const int customNavigationLayout = 2130772041;
			public const int disableChildrenWhenDisabled = 2130772075;
			public const int displayOptions = 2130772031;
			public const int divider = 2130772037;
			public const int dividerHorizontal = 2130772018;
			public const int dividerPadding = 2130772077;
			public const int dividerVertical = 2130772017;
			public const int done_button_background = 2130772198;
			public const int done_button_text = 2130772196;
			public const int dropDownListViewStyle = 2130772024;
			public const int dropdownListPreferredItemHeight = 2130772063;
			public const int expandActivityOverflowButtonDrawable = 2130772098;
			public const int extra_fields = 2130772193;
			public const int fab_colorDisabled = 2130772103;
			public const int fab_colorNormal = 2130772101;
			public const int fab_colorPressed = 2130772102;
			public const int fab_colorRipple = 2130772104;
			public const int fab_elevationCompat = 2130772114;
			public const int fab_hideAnimation = 2130772112;
			public const int fab_label = 2130772113;
			public const int fab_progress = 2130772119;
			public const int fab_progress_backgroundColor = 2130772116;
			public const int fab_progress_color = 2130772115;
			public const int fab_progress_indeterminate = 2130772117;
			public const int fab_progress_max = 2130772118;
			public const int fab_progress_showBackground = 2130772120;
			public const int fab_shadowColor = 2130772106;
			public const int fab_shadowRadius = 2130772107;
			public const int fab_shadowXOffset = 2130772108;
			public const int fab_shadowYOffset = 2130772109;
			public const int fab_showAnimation = 2130772111;
			public const int fab_showShadow = 2130772105;
			public const int fab_size = 2130772110;
			public const int fadeDegree = 2130772221;
			public const int fadeDelay = 2130772190;
			public const int fadeEnabled = 2130772220;
			public const int fadeLength = 2130772191;
			public const int fades = 2130772189;
			public const int fetch_user_info = 2130772205;
			public const int fillColor = 2130772171;
			public const int footerColor = 2130772179;
			public const int footerIndicatorHeight = 2130772182;
			public const int footerIndicatorStyle = 2130772181;
			public const int footerIndicatorUnderlinePadding = 2130772183;
			public const int footerLineHeight = 2130772180;
			public const int footerPadding = 2130772184;
			public const int gapWidth = 2130772177;
			public const int height = 2130772029;
			public const int homeAsUpIndicator = 2130772010;
			public const int homeLayout = 2130772042;
			public const int icon = 2130772035;
			public const int iconifiedByDefault = 2130772081;
			public const int imageAspectRatio = 2130771985;
			public const int imageAspectRatioAdjust = 2130771984;
			public const int indeterminateProgressStyle = 2130772044;
			public const int initialActivityCount = 2130772097;
			public const int isLightTheme = 2130772080;
			public const int is_cropped = 2130772209;
			public const int itemPadding = 2130772046;
			public const int layoutManager = 2130771987;
			public const int linePosition = 2130772185;
			public const int lineWidth = 2130772176;
			public const int listChoiceBackgroundIndicator = 2130772067;
			public const int listPopupWindowStyle = 2130772025;
			public const int listPreferredItemHeight = 2130772019;
			public const int listPreferredItemHeightLarge = 2130772021;
			public const int listPreferredItemHeightSmall = 2130772020;
			public const int listPreferredItemPaddingLeft = 2130772022;
			public const int listPreferredItemPaddingRight = 2130772023;
			public const int liteMode = 2130771974;
			public const int login_text = 2130772206;
			public const int logo = 2130772036;
			public const int logout_text = 2130772207;
			public const int mapType = 2130771968;
			public const int menu_animationDelayPerItem = 2130772140;
			public const int menu_backgroundColor = 2130772155;
			public const int menu_buttonSpacing = 2130772122;
			public const int menu_buttonToggleAnimation = 2130772141;
			public const int menu_colorNormal = 2130772151;
			public const int menu_colorPressed = 2130772152;
			public const int menu_colorRipple = 2130772153;
			public const int menu_fab_hide_animation = 2130772158;
			public const int menu_fab_label = 2130772156;
			public const int menu_fab_show_animation = 2130772157;
			public const int menu_fab_size = 2130772145;
			public const int menu_icon = 2130772139;
			public const int menu_labels_colorNormal = 2130772135;
			public const int menu_labels_colorPressed = 2130772136;
			public const int menu_labels_colorRipple = 2130772137;
			public const int menu_labels_cornerRadius = 2130772133;
			public const int menu_labels_ellipsize = 2130772143;
			public const int menu_labels_hideAnimation = 2130772125;
			public const int menu_labels_margin = 2130772123;
			public const int menu_labels_maxLines = 2130772144;
			public const int menu_labels_padding = 2130772130;
			public const int menu_labels_paddingBottom = 2130772129;
			public const int menu_labels_paddingLeft = 2130772127;
			public const int menu_labels_paddingRight = 2130772128;
			public const int menu_labels_paddingTop = 2130772126;
			public const int menu_labels_position = 2130772138;
			public const int menu_labels_showAnimation = 2130772124;
			public const int menu_labels_showShadow = 2130772134;
			public const int menu_labels_singleLine = 2130772142;
			public const int menu_labels_style = 2130772146;
			public const int menu_labels_textColor = 2130772131;
			public const int menu_labels_textSize = 2130772132;
			public const int menu_openDirection = 2130772154;
			public const int menu_shadowColor = 2130772147;
			public const int menu_shadowRadius = 2130772148;
			public const int menu_shadowXOffset = 2130772149;
			public const int menu_shadowYOffset = 2130772150;
			public const int menu_showShadow = 2130772121;
			public const int mode = 2130772210;
			public const int multi_select = 2130772199;
			public const int navigationMode = 2130772030;
			public const int outlineColor = 2130772225;
			public const int outlineSize = 2130772224;
			public const int paddingEnd = 2130772048;
			public const int paddingStart = 2130772047;
			public const int pageColor = 2130772172;
			public const int panelMenuListTheme = 2130772066;
			public const int panelMenuListWidth = 2130772065;
			public const int popupMenuStyle = 2130772064;
			public const int popupPromptView = 2130772074;
			public const int preset_size = 2130772208;
			public const int progressBarPadding = 2130772045;
			public const int progressBarStyle = 2130772043;
			public const int prompt = 2130772072;
			public const int queryHint = 2130772082;
			public const int radius = 2130772173;
			public const int radius_in_meters = 2130772200;
			public const int results_limit = 2130772201;
			public const int reverseLayout = 2130771989;
			public const int searchDropdownBackground = 2130772083;
			public const int searchResultListItemHeight = 2130772092;
			public const int searchViewAutoCompleteTextView = 2130772096;
			public const int searchViewCloseIcon = 2130772084;
			public const int searchViewEditQuery = 2130772088;
			public const int searchViewEditQueryBackground = 2130772089;
			public const int searchViewGoIcon = 2130772085;
			public const int searchViewSearchIcon = 2130772086;
			public const int searchViewTextField = 2130772090;
			public const int searchViewTextFieldRight = 2130772091;
			public const int searchViewVoiceIcon = 2130772087;
			public const int search_text = 2130772202;
			public const int selectableItemBackground = 2130772016;
			public const int selectedBold = 2130772186;
			public const int selectedColor = 2130772168;
			public const int selectorDrawable = 2130772223;
			public const int selectorEnabled = 2130772222;
			public const int shadowDrawable = 2130772218;
			public const int shadowWidth = 2130772219;
			public const int showAsAction = 2130772068;
			public const int showDividers = 2130772076;
			public const int show_pictures = 2130772192;
			public const int show_search_box = 2130772203;
			public const int show_title_bar = 2130772194;
			public const int snap = 2130772174;
			public const int spanCount = 2130771988;
			public const int spinnerDropDownItemStyle = 2130772079;
			public const int spinnerMode = 2130772073;
			public const int spinnerStyle = 2130772078;
			public const int stackFromEnd = 2130771990;
			public const int strokeColor = 2130772175;
			public const int strokeWidth = 2130772169;
			public const int subtitle = 2130772032;
			public const int subtitleTextStyle = 2130772034;
			public const int textAllCaps = 2130772100;
			public const int textAppearanceLargePopupMenu = 2130772011;
			public const int textAppearanceListItem = 2130772026;
			public const int textAppearanceListItemSmall = 2130772027;
			public const int textAppearanceSearchResultSubtitle = 2130772094;
			public const int textAppearanceSearchResultTitle = 2130772093;
			public const int textAppearanceSmallPopupMenu = 2130772012;
			public const int textColorSearchUrl = 2130772095;
			public const int title = 2130772028;
			public const int titlePadding = 2130772187;
			public const int titleTextStyle = 2130772033;
			public const int title_bar_background = 2130772197;
			public const int title_text = 2130772195;
			public const int topPadding = 2130772188;
			public const int touchModeAbove = 2130772216;
			public const int touchModeBehind = 2130772217;
			public const int uiCompass = 2130771975;
			public const int uiMapToolbar = 2130771983;
			public const int uiRotateGestures = 2130771976;
			public const int uiScrollGestures = 2130771977;
			public const int uiTiltGestures = 2130771978;
			public const int uiZoomControls = 2130771979;
			public const int uiZoomGestures = 2130771980;
			public const int unselectedColor = 2130772170;
			public const int useViewLifecycle = 2130771981;
			public const int viewAbove = 2130772211;
			public const int viewBehind = 2130772212;
			public const int vpiCirclePageIndicatorStyle = 2130772159;
			public const int vpiIconPageIndicatorStyle = 2130772160;
			public const int vpiLinePageIndicatorStyle = 2130772161;
			public const int vpiTabPageIndicatorIconStyle = 2130772165;
			public const int vpiTabPageIndicatorStyle = 2130772163;
			public const int vpiTabPageIndicatorTextStyle = 2130772164;
			public const int vpiTitlePageIndicatorStyle = 2130772162;
			public const int vpiUnderlinePageIndicatorStyle = 2130772166;
			public const int windowActionBar = 2130771991;
			public const int windowActionBarOverlay = 2130771992;
			public const int windowFixedHeightMajor = 2130771997;
			public const int windowFixedHeightMinor = 2130771995;
			public const int windowFixedWidthMajor = 2130771994;
			public const int windowFixedWidthMinor = 2130771996;
			public const int windowSplitActionBar = 2130771993;
			public const int zOrderOnTop = 2130771982;
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Boolean
		{
			
			public const int abc_action_bar_embed_tabs_pre_jb = 2131492864;
			public const int abc_action_bar_expanded_action_views_exclusive = 2131492865;
			public const int abc_config_actionMenuItemAllCaps = 2131492869;
			public const int abc_config_allowActionMenuItemTextWithIcon = 2131492868;
			public const int abc_config_showMenuShortcutsWhenKeyboardPresent = 2131492867;
			public const int abc_split_action_bar_is_narrow = 2131492866;
			public const int default_circle_indicator_centered = 2131492870;
			public const int default_circle_indicator_snap = 2131492871;
			public const int default_line_indicator_centered = 2131492872;
			public const int default_title_indicator_selected_bold = 2131492873;
			public const int default_underline_indicator_fades = 2131492874;
			public const int tablet_ui = 2131492875;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
		}
		
		public partial class Color
		{
			
			public const int abc_search_url_text_holo = 2131230787;
			public const int abc_search_url_text_normal = 2131230730;
			public const int abc_search_url_text_pressed = 2131230732;
			public const int abc_search_url_text_selected = 2131230731;
			public const int accent_blue = 2131230776;
			public const int action_bg_color = 2131230761;
			public const int action_button_selected = 2131230765;
			public const int background_dark = 2131230759;
			public const int com_facebook_blue = 2131230754;
			public const int com_facebook_loginview_text_color = 2131230758;
			public const int com_facebook_picker_search_bar_background = 2131230752;
			public const int com_facebook_picker_search_bar_text = 2131230753;
			public const int com_facebook_usersettingsfragment_connected_shadow_color = 2131230756;
			public const int com_facebook_usersettingsfragment_connected_text_color = 2131230755;
			public const int com_facebook_usersettingsfragment_not_connected_text_color = 2131230757;
			public const int common_action_bar_splitter = 2131230729;
			public const int common_signin_btn_dark_text_default = 2131230720;
			public const int common_signin_btn_dark_text_disabled = 2131230722;
			public const int common_signin_btn_dark_text_focused = 2131230723;
			public const int common_signin_btn_dark_text_pressed = 2131230721;
			public const int common_signin_btn_default_background = 2131230728;
			public const int common_signin_btn_light_text_default = 2131230724;
			public const int common_signin_btn_light_text_disabled = 2131230726;
			public const int common_signin_btn_light_text_focused = 2131230727;
			public const int common_signin_btn_light_text_pressed = 2131230725;
			public const int common_signin_btn_text_dark = 2131230788;
			public const int common_signin_btn_text_light = 2131230789;
			public const int dark_highlighted_background = 2131230770;
			public const int default_circle_indicator_fill_color = 2131230743;
			public const int default_circle_indicator_page_color = 2131230744;
			public const int default_circle_indicator_stroke_color = 2131230745;
			public const int default_line_indicator_selected_color = 2131230746;
			public const int default_line_indicator_unselected_color = 2131230747;
			public const int default_title_indicator_footer_color = 2131230748;
			public const int default_title_indicator_selected_color = 2131230749;
			public const int default_title_indicator_text_color = 2131230750;
			public const int default_underline_indicator_selected_color = 2131230751;
			public const int deleted = 2131230778;
			public const int gray_background = 2131230768;
			public const int highlighted_background = 2131230769;
			public const int leaderboard_bg_color = 2131230785;
			public const int navbar_background = 2131230760;
			public const int elvora_blue = 2131230762;
			public const int elvora_blue_alt = 2131230763;
			public const int elvora_yellow = 2131230764;
			public const int orange = 2131230733;
			public const int orange_pressed = 2131230734;
			public const int section_header_background = 2131230774;
			public const int section_header_text = 2131230775;
			public const int sidebar_chat_color = 2131230780;
			public const int sidebar_color = 2131230766;
			public const int sidebar_game_color = 2131230781;
			public const int sidebar_highlight_bg_color = 2131230782;
			public const int sidebar_indicator_orange = 2131230784;
			public const int sidebar_indicator_red = 2131230783;
			public const int sticker_tray_divider = 2131230779;
			public const int text_tab_selected = 2131230772;
			public const int text_tab_unselected = 2131230773;
			public const int transparent = 2131230786;
			public const int transparent_gray = 2131230771;
			public const int vpi__background_holo_dark = 2131230735;
			public const int vpi__background_holo_light = 2131230736;
			public const int vpi__bright_foreground_disabled_holo_dark = 2131230739;
			public const int vpi__bright_foreground_disabled_holo_light = 2131230740;
			public const int vpi__bright_foreground_holo_dark = 2131230737;
			public const int vpi__bright_foreground_holo_light = 2131230738;
			public const int vpi__bright_foreground_inverse_holo_dark = 2131230741;
			public const int vpi__bright_foreground_inverse_holo_light = 2131230742;
			public const int vpi__dark_theme = 2131230790;
			public const int vpi__light_theme = 2131230791;
			public const int white = 2131230777;
			public const int white_background = 2131230767;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Dimension
		{
			
			public const int abc_action_bar_default_height = 2131361795;
			public const int abc_action_bar_icon_vertical_padding = 2131361796;
			public const int abc_action_bar_progress_bar_size = 2131361803;
			public const int abc_action_bar_stacked_max_height = 2131361802;
			public const int abc_action_bar_stacked_tab_max_width = 2131361794;
			public const int abc_action_bar_subtitle_bottom_margin = 2131361800;
			public const int abc_action_bar_subtitle_text_size = 2131361798;
			public const int abc_action_bar_subtitle_top_margin = 2131361799;
			public const int abc_action_bar_title_text_size = 2131361797;
			public const int abc_action_button_min_width = 2131361801;
			public const int abc_config_prefDialogWidth = 2131361793;
			public const int abc_dropdownitem_icon_width = 2131361809;
			public const int abc_dropdownitem_text_padding_left = 2131361807;
			public const int abc_dropdownitem_text_padding_right = 2131361808;
			public const int abc_panel_menu_list_width = 2131361804;
			public const int abc_search_view_preferred_width = 2131361806;
			public const int abc_search_view_text_min_width = 2131361805;
			public const int activity_horizontal_margin = 2131361814;
			public const int activity_vertical_margin = 2131361815;
			public const int app_drawer_height = 2131361848;
			public const int brief_intro_height = 2131361871;
			public const int button_height = 2131361858;
			public const int category_image_width_dp = 2131361851;
			public const int category_pager_height = 2131361849;
			public const int category_width_dp = 2131361850;
			public const int com_facebook_loginview_compound_drawable_padding = 2131361840;
			public const int com_facebook_loginview_padding_bottom = 2131361839;
			public const int com_facebook_loginview_padding_left = 2131361836;
			public const int com_facebook_loginview_padding_right = 2131361837;
			public const int com_facebook_loginview_padding_top = 2131361838;
			public const int com_facebook_loginview_text_size = 2131361841;
			public const int com_facebook_picker_divider_width = 2131361833;
			public const int com_facebook_picker_place_image_size = 2131361832;
			public const int com_facebook_profilepictureview_preset_size_large = 2131361844;
			public const int com_facebook_profilepictureview_preset_size_normal = 2131361843;
			public const int com_facebook_profilepictureview_preset_size_small = 2131361842;
			public const int com_facebook_tooltip_horizontal_padding = 2131361845;
			public const int com_facebook_usersettingsfragment_profile_picture_height = 2131361835;
			public const int com_facebook_usersettingsfragment_profile_picture_width = 2131361834;
			public const int default_circle_indicator_radius = 2131361819;
			public const int default_circle_indicator_stroke_width = 2131361820;
			public const int default_line_indicator_gap_width = 2131361822;
			public const int default_line_indicator_line_width = 2131361821;
			public const int default_line_indicator_stroke_width = 2131361823;
			public const int default_title_indicator_clip_padding = 2131361824;
			public const int default_title_indicator_footer_indicator_height = 2131361826;
			public const int default_title_indicator_footer_indicator_underline_padding = 2131361827;
			public const int default_title_indicator_footer_line_height = 2131361825;
			public const int default_title_indicator_footer_padding = 2131361828;
			public const int default_title_indicator_text_size = 2131361829;
			public const int default_title_indicator_title_padding = 2131361830;
			public const int default_title_indicator_top_padding = 2131361831;
			public const int dialog_fixed_height_major = 2131361812;
			public const int dialog_fixed_height_minor = 2131361813;
			public const int dialog_fixed_width_major = 2131361810;
			public const int dialog_fixed_width_minor = 2131361811;
			public const int divider_height = 2131361855;
			public const int expanded_view_width = 2131361864;
			public const int fab_size_mini = 2131361816;
			public const int fab_size_normal = 2131361817;
			public const int feed_input_button_width = 2131361862;
			public const int feed_input_wrapper_width = 2131361863;
			public const int game_my_gamer_profile_button = 2131361868;
			public const int item_touch_helper_max_drag_scroll_per_frame = 2131361792;
			public const int labels_text_size = 2131361818;
			public const int leaderboard_indicator_bg_height = 2131361873;
			public const int leaderboard_indicator_height = 2131361872;
			public const int leaderboard_item_height = 2131361874;
			public const int left_panel_width = 2131361875;
			public const int lookup_profile_size = 2131361857;
			public const int menu_text_style = 2131361869;
			public const int nearby_game_challenge_game_name = 2131361870;
			public const int personal_profile_new = 2131361866;
			public const int profile_header_buffer = 2131361860;
			public const int profile_header_height = 2131361859;
			public const int signup_form_width = 2131361856;
			public const int signup_panel_image_height = 2131361861;
			public const int slidingmenu_offset = 2131361846;
			public const int slidingmenu_shadow = 2131361847;
			public const int sticker_fragment_pager_item_edge = 2131361865;
			public const int user_profile_buttonwithicon = 2131361867;
			public const int view_pager_indicator_container_height = 2131361853;
			public const int view_pager_indicator_height = 2131361852;
			public const int view_pager_indicator_padding = 2131361854;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
	}
}
#pragma warning restore 1591
