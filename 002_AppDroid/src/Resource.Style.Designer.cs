#pragma warning disable 1591

namespace App.Droid {
	
	
	public partial class Resource {
		
		public partial class String {
			
			static String() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style {
			
			public const int AppBaseTheme = 2131558539;
			
			public const int AppTheme = 2131558540;
			
			public const int CustomDialog = 2131558582;
			
			public const int CustomTabPageIndicator = 2131558569;
			
			public const int CustomTabPageIndicatorGray = 2131558571;
			
			public const int CustomTabPageIndicatorIcon = 2131558573;
			
			public const int CustomTabPageIndicatorText = 2131558570;
			
			public const int CustomTabPageIndicatorTextGray = 2131558572;
			
			public const int MyActionBar_MenuTextStyle = 2131558576;
			
			public const int SidebarItem = 2131558558;
			
			public const int TextAppearance = 2131558554;
			
			public const int TextAppearance_AppCompat = 2131558555;
			
			public const int TextAppearance_AppCompat_Base = 2131558556;
			
			public const int TextAppearance_AppCompat_Base_CompactMenu_Dialog = 2131558499;
			
			public const int TextAppearance_AppCompat_Base_SearchResult = 2131558509;
			
			public const int TextAppearance_AppCompat_Base_SearchResult_Subtitle = 2131558511;
			
			public const int TextAppearance_AppCompat_Base_SearchResult_Title = 2131558510;
			
			public const int TextAppearance_AppCompat_Base_Widget_PopupMenu_Large = 2131558505;
			
			public const int TextAppearance_AppCompat_Base_Widget_PopupMenu_Small = 2131558506;
			
			public const int TextAppearance_AppCompat_Light_Base_SearchResult = 2131558512;
			
			public const int TextAppearance_AppCompat_Light_Base_SearchResult_Subtitle = 2131558514;
			
			public const int TextAppearance_AppCompat_Light_Base_SearchResult_Title = 2131558513;
			
			public const int TextAppearance_AppCompat_Light_Base_Widget_PopupMenu_Large = 2131558507;
			
			public const int TextAppearance_AppCompat_Light_Base_Widget_PopupMenu_Small = 2131558508;
			
			public const int TextAppearance_AppCompat_Light_SearchResult_Subtitle = 2131558453;
			
			public const int TextAppearance_AppCompat_Light_SearchResult_Title = 2131558452;
			
			public const int TextAppearance_AppCompat_Light_Widget_PopupMenu_Large = 2131558448;
			
			public const int TextAppearance_AppCompat_Light_Widget_PopupMenu_Small = 2131558449;
			
			public const int TextAppearance_AppCompat_SearchResult_Subtitle = 2131558451;
			
			public const int TextAppearance_AppCompat_SearchResult_Title = 2131558450;
			
			public const int TextAppearance_AppCompat_Widget_ActionBar_Menu = 2131558426;
			
			public const int TextAppearance_AppCompat_Widget_ActionBar_Subtitle = 2131558406;
			
			public const int TextAppearance_AppCompat_Widget_ActionBar_Subtitle_Inverse = 2131558408;
			
			public const int TextAppearance_AppCompat_Widget_ActionBar_Title = 2131558405;
			
			public const int TextAppearance_AppCompat_Widget_ActionBar_Title_Inverse = 2131558407;
			
			public const int TextAppearance_AppCompat_Widget_ActionMode_Subtitle = 2131558430;
			
			public const int TextAppearance_AppCompat_Widget_ActionMode_Subtitle_Inverse = 2131558432;
			
			public const int TextAppearance_AppCompat_Widget_ActionMode_Title = 2131558429;
			
			public const int TextAppearance_AppCompat_Widget_ActionMode_Title_Inverse = 2131558431;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Menu = 2131558484;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Subtitle = 2131558486;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Subtitle_Inverse = 2131558488;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Title = 2131558485;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Title_Inverse = 2131558487;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Subtitle = 2131558481;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Subtitle_Inverse = 2131558483;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Title = 2131558480;
			
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Title_Inverse = 2131558482;
			
			public const int TextAppearance_AppCompat_Widget_Base_DropDownItem = 2131558497;
			
			public const int TextAppearance_AppCompat_Widget_DropDownItem = 2131558433;
			
			public const int TextAppearance_AppCompat_Widget_PopupMenu_Large = 2131558446;
			
			public const int TextAppearance_AppCompat_Widget_PopupMenu_Small = 2131558447;
			
			public const int TextAppearance_TabPageIndicator = 2131558544;
			
			public const int TextAppearance_Widget_AppCompat_Base_ExpandedMenu_Item = 2131558498;
			
			public const int TextAppearance_Widget_AppCompat_ExpandedMenu_Item = 2131558440;
			
			public const int Theme_AppCompat = 2131558519;
			
			public const int Theme_AppCompat_Base = 2131558557;
			
			public const int Theme_AppCompat_Base_CompactMenu = 2131558531;
			
			public const int Theme_AppCompat_Base_CompactMenu_Dialog = 2131558532;
			
			public const int Theme_AppCompat_CompactMenu = 2131558524;
			
			public const int Theme_AppCompat_CompactMenu_Dialog = 2131558525;
			
			public const int Theme_AppCompat_Dialog_Light_FixedSize = 2131558568;
			
			public const int Theme_AppCompat_DialogWhenLarge = 2131558522;
			
			public const int Theme_AppCompat_Light = 2131558520;
			
			public const int Theme_AppCompat_Light_DarkActionBar = 2131558521;
			
			public const int Theme_AppCompat_Light_DialogWhenLarge = 2131558523;
			
			public const int Theme_AppCompat_Light_Translucent = 2131558562;
			
			public const int Theme_AppCompat_Light_Translucent_NoTitleBar = 2131558563;
			
			public const int Theme_AppCompat_Light_Translucent_Transparent = 2131558564;
			
			public const int Theme_AppCompat_Styled_Solid = 2131558561;
			
			public const int Theme_Base = 2131558526;
			
			public const int Theme_Base_AppCompat = 2131558528;
			
			public const int Theme_Base_AppCompat_Dialog_FixedSize = 2131558535;
			
			public const int Theme_Base_AppCompat_Dialog_Light_FixedSize = 2131558536;
			
			public const int Theme_Base_AppCompat_DialogWhenLarge = 2131558533;
			
			public const int Theme_Base_AppCompat_DialogWhenLarge_Base = 2131558537;
			
			public const int Theme_Base_AppCompat_Light = 2131558529;
			
			public const int Theme_Base_AppCompat_Light_DarkActionBar = 2131558530;
			
			public const int Theme_Base_AppCompat_Light_DialogWhenLarge = 2131558534;
			
			public const int Theme_Base_AppCompat_Light_DialogWhenLarge_Base = 2131558538;
			
			public const int Theme_Base_Light = 2131558527;
			
			public const int Theme_PageIndicatorDefaults = 2131558541;
			
			public const int Theme_Styled = 2131558565;
			
			public const int Theme_Styled_Actionbar_OverlayTransparent = 2131558560;
			
			public const int Theme_Styled_GrayTabs = 2131558567;
			
			public const int Theme_Styled_GrayTabs_NoTitleBar = 2131558566;
			
			public const int Theme_Styled_Solid = 2131558559;
			
			public const int TutorialDialogAnimation = 2131558579;
			
			public const int Widget = 2131558542;
			
			public const int Widget_AppCompat = 2131558549;
			
			public const int Widget_AppCompat_ActionBar = 2131558400;
			
			public const int Widget_AppCompat_ActionBar_Solid = 2131558402;
			
			public const int Widget_AppCompat_ActionBar_TabBar = 2131558417;
			
			public const int Widget_AppCompat_ActionBar_TabText = 2131558423;
			
			public const int Widget_AppCompat_ActionBar_TabView = 2131558420;
			
			public const int Widget_AppCompat_ActionButton = 2131558411;
			
			public const int Widget_AppCompat_ActionButton_CloseMode = 2131558413;
			
			public const int Widget_AppCompat_ActionButton_Overflow = 2131558415;
			
			public const int Widget_AppCompat_ActionMode = 2131558427;
			
			public const int Widget_AppCompat_ActivityChooserView = 2131558456;
			
			public const int Widget_AppCompat_AutoCompleteTextView = 2131558454;
			
			public const int Widget_AppCompat_Base = 2131558550;
			
			public const int Widget_AppCompat_Base_ActionBar = 2131558458;
			
			public const int Widget_AppCompat_Base_ActionBar_Solid = 2131558460;
			
			public const int Widget_AppCompat_Base_ActionBar_TabBar = 2131558469;
			
			public const int Widget_AppCompat_Base_ActionBar_TabText = 2131558475;
			
			public const int Widget_AppCompat_Base_ActionBar_TabView = 2131558472;
			
			public const int Widget_AppCompat_Base_ActionButton = 2131558463;
			
			public const int Widget_AppCompat_Base_ActionButton_CloseMode = 2131558465;
			
			public const int Widget_AppCompat_Base_ActionButton_Overflow = 2131558467;
			
			public const int Widget_AppCompat_Base_ActionMode = 2131558478;
			
			public const int Widget_AppCompat_Base_ActivityChooserView = 2131558517;
			
			public const int Widget_AppCompat_Base_AutoCompleteTextView = 2131558515;
			
			public const int Widget_AppCompat_Base_DropDownItem = 2131558553;
			
			public const int Widget_AppCompat_Base_DropDownItem_Spinner = 2131558493;
			
			public const int Widget_AppCompat_Base_ListPopupWindow = 2131558501;
			
			public const int Widget_AppCompat_Base_ListView_DropDown = 2131558495;
			
			public const int Widget_AppCompat_Base_ListView_Menu = 2131558500;
			
			public const int Widget_AppCompat_Base_PopupMenu = 2131558503;
			
			public const int Widget_AppCompat_Base_ProgressBar = 2131558490;
			
			public const int Widget_AppCompat_Base_ProgressBar_Horizontal = 2131558489;
			
			public const int Widget_AppCompat_Base_Spinner = 2131558491;
			
			public const int Widget_AppCompat_DropDownItem_Spinner = 2131558436;
			
			public const int Widget_AppCompat_Light = 2131558551;
			
			public const int Widget_AppCompat_Light_ActionBar = 2131558401;
			
			public const int Widget_AppCompat_Light_ActionBar_Solid = 2131558403;
			
			public const int Widget_AppCompat_Light_ActionBar_Solid_Inverse = 2131558404;
			
			public const int Widget_AppCompat_Light_ActionBar_TabBar = 2131558418;
			
			public const int Widget_AppCompat_Light_ActionBar_TabBar_Inverse = 2131558419;
			
			public const int Widget_AppCompat_Light_ActionBar_TabText = 2131558424;
			
			public const int Widget_AppCompat_Light_ActionBar_TabText_Inverse = 2131558425;
			
			public const int Widget_AppCompat_Light_ActionBar_TabView = 2131558421;
			
			public const int Widget_AppCompat_Light_ActionBar_TabView_Inverse = 2131558422;
			
			public const int Widget_AppCompat_Light_ActionButton = 2131558412;
			
			public const int Widget_AppCompat_Light_ActionButton_CloseMode = 2131558414;
			
			public const int Widget_AppCompat_Light_ActionButton_Overflow = 2131558416;
			
			public const int Widget_AppCompat_Light_ActionMode_Inverse = 2131558428;
			
			public const int Widget_AppCompat_Light_ActivityChooserView = 2131558457;
			
			public const int Widget_AppCompat_Light_AutoCompleteTextView = 2131558455;
			
			public const int Widget_AppCompat_Light_Base = 2131558552;
			
			public const int Widget_AppCompat_Light_Base_ActionBar = 2131558459;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_Solid = 2131558461;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_Solid_Inverse = 2131558462;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabBar = 2131558470;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabBar_Inverse = 2131558471;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabText = 2131558476;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabText_Inverse = 2131558477;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabView = 2131558473;
			
			public const int Widget_AppCompat_Light_Base_ActionBar_TabView_Inverse = 2131558474;
			
			public const int Widget_AppCompat_Light_Base_ActionButton = 2131558464;
			
			public const int Widget_AppCompat_Light_Base_ActionButton_CloseMode = 2131558466;
			
			public const int Widget_AppCompat_Light_Base_ActionButton_Overflow = 2131558468;
			
			public const int Widget_AppCompat_Light_Base_ActionMode_Inverse = 2131558479;
			
			public const int Widget_AppCompat_Light_Base_ActivityChooserView = 2131558518;
			
			public const int Widget_AppCompat_Light_Base_AutoCompleteTextView = 2131558516;
			
			public const int Widget_AppCompat_Light_Base_DropDownItem_Spinner = 2131558494;
			
			public const int Widget_AppCompat_Light_Base_ListPopupWindow = 2131558502;
			
			public const int Widget_AppCompat_Light_Base_ListView_DropDown = 2131558496;
			
			public const int Widget_AppCompat_Light_Base_PopupMenu = 2131558504;
			
			public const int Widget_AppCompat_Light_Base_Spinner = 2131558492;
			
			public const int Widget_AppCompat_Light_DropDownItem_Spinner = 2131558437;
			
			public const int Widget_AppCompat_Light_ListPopupWindow = 2131558442;
			
			public const int Widget_AppCompat_Light_ListView_DropDown = 2131558439;
			
			public const int Widget_AppCompat_Light_PopupMenu = 2131558444;
			
			public const int Widget_AppCompat_Light_Spinner_DropDown_ActionBar = 2131558435;
			
			public const int Widget_AppCompat_ListPopupWindow = 2131558441;
			
			public const int Widget_AppCompat_ListView_DropDown = 2131558438;
			
			public const int Widget_AppCompat_ListView_Menu = 2131558445;
			
			public const int Widget_AppCompat_PopupMenu = 2131558443;
			
			public const int Widget_AppCompat_ProgressBar = 2131558410;
			
			public const int Widget_AppCompat_ProgressBar_Horizontal = 2131558409;
			
			public const int Widget_AppCompat_Spinner_DropDown_ActionBar = 2131558434;
			
			public const int Widget_IconPageIndicator = 2131558545;
			
			public const int Widget_Styled_ActionBar = 2131558574;
			
			public const int Widget_Styled_ActionBar_Transparent = 2131558575;
			
			public const int Widget_TabPageIndicator = 2131558543;
			
			public const int com_facebook_loginview_default_style = 2131558546;
			
			public const int com_facebook_loginview_silver_style = 2131558547;
			
			public const int custom_dialog = 2131558580;
			
			public const int dialog_animation = 2131558581;
			
			public const int spinnerDropDownItemStyle = 2131558578;
			
			public const int spinnerItemStyle = 2131558577;
			
			public const int tooltip_bubble_text = 2131558548;
			
			static Style() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public class Xml {
			
			public const int authenticator = 2131034112;
			
			public const int contacts = 2131034113;
			
			public const int syncadapter = 2131034114;
			
			public const int wearable_description = 2131034115;
			
			public const int wearapp = 2131034116;
			
			static Xml() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
		
		public partial class Styleable {
			
			
			public static int[] ActionBar;
			
			public const int ActionBar_background = 10;
			
			public const int ActionBar_backgroundSplit = 12;
			
			public const int ActionBar_backgroundStacked = 11;
			
			public const int ActionBar_customNavigationLayout = 13;
			
			public const int ActionBar_displayOptions = 3;
			
			public const int ActionBar_divider = 9;
			
			public const int ActionBar_height = 1;
			
			public const int ActionBar_homeLayout = 14;
			
			public const int ActionBar_icon = 7;
			
			public const int ActionBar_indeterminateProgressStyle = 16;
			
			public const int ActionBar_itemPadding = 18;
			
			public const int ActionBar_logo = 8;
			
			public const int ActionBar_navigationMode = 2;
			
			public const int ActionBar_progressBarPadding = 17;
			
			public const int ActionBar_progressBarStyle = 15;
			
			public const int ActionBar_subtitle = 4;
			
			public const int ActionBar_subtitleTextStyle = 6;
			
			public const int ActionBar_title = 0;
			
			public const int ActionBar_titleTextStyle = 5;
			
			public static int[] ActionBarLayout;
			
			public const int ActionBarLayout_android_layout_gravity = 0;
			
			public static int[] ActionBarWindow;
			
			public const int ActionBarWindow_windowActionBar = 0;
			
			public const int ActionBarWindow_windowActionBarOverlay = 1;
			
			public const int ActionBarWindow_windowFixedHeightMajor = 6;
			
			public const int ActionBarWindow_windowFixedHeightMinor = 4;
			
			public const int ActionBarWindow_windowFixedWidthMajor = 3;
			
			public const int ActionBarWindow_windowFixedWidthMinor = 5;
			
			public const int ActionBarWindow_windowSplitActionBar = 2;
			
			public static int[] ActionMenuItemView;
			
			public const int ActionMenuItemView_android_minWidth = 0;
			
			public static int[] ActionMenuView;
			
			public static int[] ActionMode;
			
			public const int ActionMode_background = 3;
			
			public const int ActionMode_backgroundSplit = 4;
			
			public const int ActionMode_height = 0;
			
			public const int ActionMode_subtitleTextStyle = 2;
			
			public const int ActionMode_titleTextStyle = 1;
			
			public static int[] ActivityChooserView;
			
			public const int ActivityChooserView_expandActivityOverflowButtonDrawable = 1;
			
			public const int ActivityChooserView_initialActivityCount = 0;
			
			public static int[] ButtonWithIcon;
			
			public const int ButtonWithIcon_android_drawablePadding = 2;
			
			public const int ButtonWithIcon_android_src = 0;
			
			public const int ButtonWithIcon_android_text = 1;
			
			public static int[] CirclePageIndicator;
			
			public const int CirclePageIndicator_android_background = 1;
			
			public const int CirclePageIndicator_android_orientation = 0;
			
			public const int CirclePageIndicator_centered = 2;
			
			public const int CirclePageIndicator_fillColor = 4;
			
			public const int CirclePageIndicator_pageColor = 5;
			
			public const int CirclePageIndicator_radius = 6;
			
			public const int CirclePageIndicator_snap = 7;
			
			public const int CirclePageIndicator_strokeColor = 8;
			
			public const int CirclePageIndicator_strokeWidth = 3;
			
			public static int[] CompatTextView;
			
			public const int CompatTextView_textAllCaps = 0;
			
			public static int[] FloatingActionButton;
			
			public const int FloatingActionButton_fab_colorDisabled = 2;
			
			public const int FloatingActionButton_fab_colorNormal = 0;
			
			public const int FloatingActionButton_fab_colorPressed = 1;
			
			public const int FloatingActionButton_fab_colorRipple = 3;
			
			public const int FloatingActionButton_fab_elevationCompat = 13;
			
			public const int FloatingActionButton_fab_hideAnimation = 11;
			
			public const int FloatingActionButton_fab_label = 12;
			
			public const int FloatingActionButton_fab_progress = 18;
			
			public const int FloatingActionButton_fab_progress_backgroundColor = 15;
			
			public const int FloatingActionButton_fab_progress_color = 14;
			
			public const int FloatingActionButton_fab_progress_indeterminate = 16;
			
			public const int FloatingActionButton_fab_progress_max = 17;
			
			public const int FloatingActionButton_fab_progress_showBackground = 19;
			
			public const int FloatingActionButton_fab_shadowColor = 5;
			
			public const int FloatingActionButton_fab_shadowRadius = 6;
			
			public const int FloatingActionButton_fab_shadowXOffset = 7;
			
			public const int FloatingActionButton_fab_shadowYOffset = 8;
			
			public const int FloatingActionButton_fab_showAnimation = 10;
			
			public const int FloatingActionButton_fab_showShadow = 4;
			
			public const int FloatingActionButton_fab_size = 9;
			
			public static int[] FloatingActionMenu;
			
			public const int FloatingActionMenu_menu_animationDelayPerItem = 19;
			
			public const int FloatingActionMenu_menu_backgroundColor = 34;
			
			public const int FloatingActionMenu_menu_buttonSpacing = 1;
			
			public const int FloatingActionMenu_menu_buttonToggleAnimation = 20;
			
			public const int FloatingActionMenu_menu_colorNormal = 30;
			
			public const int FloatingActionMenu_menu_colorPressed = 31;
			
			public const int FloatingActionMenu_menu_colorRipple = 32;
			
			public const int FloatingActionMenu_menu_fab_hide_animation = 37;
			
			public const int FloatingActionMenu_menu_fab_label = 35;
			
			public const int FloatingActionMenu_menu_fab_show_animation = 36;
			
			public const int FloatingActionMenu_menu_fab_size = 24;
			
			public const int FloatingActionMenu_menu_icon = 18;
			
			public const int FloatingActionMenu_menu_labels_colorNormal = 14;
			
			public const int FloatingActionMenu_menu_labels_colorPressed = 15;
			
			public const int FloatingActionMenu_menu_labels_colorRipple = 16;
			
			public const int FloatingActionMenu_menu_labels_cornerRadius = 12;
			
			public const int FloatingActionMenu_menu_labels_ellipsize = 22;
			
			public const int FloatingActionMenu_menu_labels_hideAnimation = 4;
			
			public const int FloatingActionMenu_menu_labels_margin = 2;
			
			public const int FloatingActionMenu_menu_labels_maxLines = 23;
			
			public const int FloatingActionMenu_menu_labels_padding = 9;
			
			public const int FloatingActionMenu_menu_labels_paddingBottom = 8;
			
			public const int FloatingActionMenu_menu_labels_paddingLeft = 6;
			
			public const int FloatingActionMenu_menu_labels_paddingRight = 7;
			
			public const int FloatingActionMenu_menu_labels_paddingTop = 5;
			
			public const int FloatingActionMenu_menu_labels_position = 17;
			
			public const int FloatingActionMenu_menu_labels_showAnimation = 3;
			
			public const int FloatingActionMenu_menu_labels_showShadow = 13;
			
			public const int FloatingActionMenu_menu_labels_singleLine = 21;
			
			public const int FloatingActionMenu_menu_labels_style = 25;
			
			public const int FloatingActionMenu_menu_labels_textColor = 10;
			
			public const int FloatingActionMenu_menu_labels_textSize = 11;
			
			public const int FloatingActionMenu_menu_openDirection = 33;
			
			public const int FloatingActionMenu_menu_shadowColor = 26;
			
			public const int FloatingActionMenu_menu_shadowRadius = 27;
			
			public const int FloatingActionMenu_menu_shadowXOffset = 28;
			
			public const int FloatingActionMenu_menu_shadowYOffset = 29;
			
			public const int FloatingActionMenu_menu_showShadow = 0;
			
			public static int[] LinePageIndicator;
			
			public const int LinePageIndicator_android_background = 0;
			
			public const int LinePageIndicator_centered = 1;
			
			public const int LinePageIndicator_gapWidth = 6;
			
			public const int LinePageIndicator_lineWidth = 5;
			
			public const int LinePageIndicator_selectedColor = 2;
			
			public const int LinePageIndicator_strokeWidth = 3;
			
			public const int LinePageIndicator_unselectedColor = 4;
			
			public static int[] LinearLayoutICS;
			
			public const int LinearLayoutICS_divider = 0;
			
			public const int LinearLayoutICS_dividerPadding = 2;
			
			public const int LinearLayoutICS_showDividers = 1;
			
			public static int[] LoadingImageView;
			
			public const int LoadingImageView_circleCrop = 2;
			
			public const int LoadingImageView_imageAspectRatio = 1;
			
			public const int LoadingImageView_imageAspectRatioAdjust = 0;
			
			public static int[] MapAttrs;
			
			public const int MapAttrs_cameraBearing = 1;
			
			public const int MapAttrs_cameraTargetLat = 2;
			
			public const int MapAttrs_cameraTargetLng = 3;
			
			public const int MapAttrs_cameraTilt = 4;
			
			public const int MapAttrs_cameraZoom = 5;
			
			public const int MapAttrs_liteMode = 6;
			
			public const int MapAttrs_mapType = 0;
			
			public const int MapAttrs_uiCompass = 7;
			
			public const int MapAttrs_uiMapToolbar = 15;
			
			public const int MapAttrs_uiRotateGestures = 8;
			
			public const int MapAttrs_uiScrollGestures = 9;
			
			public const int MapAttrs_uiTiltGestures = 10;
			
			public const int MapAttrs_uiZoomControls = 11;
			
			public const int MapAttrs_uiZoomGestures = 12;
			
			public const int MapAttrs_useViewLifecycle = 13;
			
			public const int MapAttrs_zOrderOnTop = 14;
			
			public static int[] MenuGroup;
			
			public const int MenuGroup_android_checkableBehavior = 5;
			
			public const int MenuGroup_android_enabled = 0;
			
			public const int MenuGroup_android_id = 1;
			
			public const int MenuGroup_android_menuCategory = 3;
			
			public const int MenuGroup_android_orderInCategory = 4;
			
			public const int MenuGroup_android_visible = 2;
			
			public static int[] MenuItem;
			
			public const int MenuItem_actionLayout = 14;
			
			public const int MenuItem_actionProviderClass = 16;
			
			public const int MenuItem_actionViewClass = 15;
			
			public const int MenuItem_android_alphabeticShortcut = 9;
			
			public const int MenuItem_android_checkable = 11;
			
			public const int MenuItem_android_checked = 3;
			
			public const int MenuItem_android_enabled = 1;
			
			public const int MenuItem_android_icon = 0;
			
			public const int MenuItem_android_id = 2;
			
			public const int MenuItem_android_menuCategory = 5;
			
			public const int MenuItem_android_numericShortcut = 10;
			
			public const int MenuItem_android_onClick = 12;
			
			public const int MenuItem_android_orderInCategory = 6;
			
			public const int MenuItem_android_title = 7;
			
			public const int MenuItem_android_titleCondensed = 8;
			
			public const int MenuItem_android_visible = 4;
			
			public const int MenuItem_showAsAction = 13;
			
			public static int[] MenuView;
			
			public const int MenuView_android_headerBackground = 4;
			
			public const int MenuView_android_horizontalDivider = 2;
			
			public const int MenuView_android_itemBackground = 5;
			
			public const int MenuView_android_itemIconDisabledAlpha = 6;
			
			public const int MenuView_android_itemTextAppearance = 1;
			
			public const int MenuView_android_preserveIconSpacing = 7;
			
			public const int MenuView_android_verticalDivider = 3;
			
			public const int MenuView_android_windowAnimationStyle = 0;
			
			public static int[] OutlineTextView;
			
			public const int OutlineTextView_outlineColor = 1;
			
			public const int OutlineTextView_outlineSize = 0;
			
			public static int[] RecyclerView;
			
			public const int RecyclerView_android_orientation = 0;
			
			public const int RecyclerView_layoutManager = 1;
			
			public const int RecyclerView_reverseLayout = 3;
			
			public const int RecyclerView_spanCount = 2;
			
			public const int RecyclerView_stackFromEnd = 4;
			
			public static int[] SearchView;
			
			public const int SearchView_android_imeOptions = 2;
			
			public const int SearchView_android_inputType = 1;
			
			public const int SearchView_android_maxWidth = 0;
			
			public const int SearchView_iconifiedByDefault = 3;
			
			public const int SearchView_queryHint = 4;
			
			public static int[] SlidingMenu;
			
			public const int SlidingMenu_behindOffset = 3;
			
			public const int SlidingMenu_behindScrollScale = 5;
			
			public const int SlidingMenu_behindWidth = 4;
			
			public const int SlidingMenu_fadeDegree = 11;
			
			public const int SlidingMenu_fadeEnabled = 10;
			
			public const int SlidingMenu_mode = 0;
			
			public const int SlidingMenu_selectorDrawable = 13;
			
			public const int SlidingMenu_selectorEnabled = 12;
			
			public const int SlidingMenu_shadowDrawable = 8;
			
			public const int SlidingMenu_shadowWidth = 9;
			
			public const int SlidingMenu_touchModeAbove = 6;
			
			public const int SlidingMenu_touchModeBehind = 7;
			
			public const int SlidingMenu_viewAbove = 1;
			
			public const int SlidingMenu_viewBehind = 2;
			
			public static int[] Spinner;
			
			public const int Spinner_android_dropDownHorizontalOffset = 4;
			
			public const int Spinner_android_dropDownSelector = 1;
			
			public const int Spinner_android_dropDownVerticalOffset = 5;
			
			public const int Spinner_android_dropDownWidth = 3;
			
			public const int Spinner_android_gravity = 0;
			
			public const int Spinner_android_popupBackground = 2;
			
			public const int Spinner_disableChildrenWhenDisabled = 9;
			
			public const int Spinner_popupPromptView = 8;
			
			public const int Spinner_prompt = 6;
			
			public const int Spinner_spinnerMode = 7;
			
			public static int[] Theme;
			
			public const int Theme_actionDropDownStyle = 0;
			
			public const int Theme_dropdownListPreferredItemHeight = 1;
			
			public const int Theme_listChoiceBackgroundIndicator = 5;
			
			public const int Theme_panelMenuListTheme = 4;
			
			public const int Theme_panelMenuListWidth = 3;
			
			public const int Theme_popupMenuStyle = 2;
			
			public static int[] TitlePageIndicator;
			
			public const int TitlePageIndicator_android_background = 2;
			
			public const int TitlePageIndicator_android_textColor = 1;
			
			public const int TitlePageIndicator_android_textSize = 0;
			
			public const int TitlePageIndicator_clipPadding = 4;
			
			public const int TitlePageIndicator_footerColor = 5;
			
			public const int TitlePageIndicator_footerIndicatorHeight = 8;
			
			public const int TitlePageIndicator_footerIndicatorStyle = 7;
			
			public const int TitlePageIndicator_footerIndicatorUnderlinePadding = 9;
			
			public const int TitlePageIndicator_footerLineHeight = 6;
			
			public const int TitlePageIndicator_footerPadding = 10;
			
			public const int TitlePageIndicator_linePosition = 11;
			
			public const int TitlePageIndicator_selectedBold = 12;
			
			public const int TitlePageIndicator_selectedColor = 3;
			
			public const int TitlePageIndicator_titlePadding = 13;
			
			public const int TitlePageIndicator_topPadding = 14;
			
			public static int[] UnderlinePageIndicator;
			
			public const int UnderlinePageIndicator_android_background = 0;
			
			public const int UnderlinePageIndicator_fadeDelay = 3;
			
			public const int UnderlinePageIndicator_fadeLength = 4;
			
			public const int UnderlinePageIndicator_fades = 2;
			
			public const int UnderlinePageIndicator_selectedColor = 1;
			
			public static int[] View;
			
			public const int View_android_focusable = 0;
			
			public const int View_paddingEnd = 2;
			
			public const int View_paddingStart = 1;
			
			public static int[] ViewPagerIndicator;
			
			public const int ViewPagerIndicator_vpiCirclePageIndicatorStyle = 0;
			
			public const int ViewPagerIndicator_vpiIconPageIndicatorStyle = 1;
			
			public const int ViewPagerIndicator_vpiLinePageIndicatorStyle = 2;
			
			public const int ViewPagerIndicator_vpiTabPageIndicatorIconStyle = 6;
			
			public const int ViewPagerIndicator_vpiTabPageIndicatorStyle = 4;
			
			public const int ViewPagerIndicator_vpiTabPageIndicatorTextStyle = 5;
			
			public const int ViewPagerIndicator_vpiTitlePageIndicatorStyle = 3;
			
			public const int ViewPagerIndicator_vpiUnderlinePageIndicatorStyle = 7;
			
			public static int[] com_facebook_friend_picker_fragment;
			
			public const int com_facebook_friend_picker_fragment_multi_select = 0;
			
			public static int[] com_facebook_login_view;
			
			public const int com_facebook_login_view_confirm_logout = 0;
			
			public const int com_facebook_login_view_fetch_user_info = 1;
			
			public const int com_facebook_login_view_login_text = 2;
			
			public const int com_facebook_login_view_logout_text = 3;
			
			public static int[] com_facebook_picker_fragment;
			
			public const int com_facebook_picker_fragment_done_button_background = 6;
			
			public const int com_facebook_picker_fragment_done_button_text = 4;
			
			public const int com_facebook_picker_fragment_extra_fields = 1;
			
			public const int com_facebook_picker_fragment_show_pictures = 0;
			
			public const int com_facebook_picker_fragment_show_title_bar = 2;
			
			public const int com_facebook_picker_fragment_title_bar_background = 5;
			
			public const int com_facebook_picker_fragment_title_text = 3;
			
			public static int[] com_facebook_place_picker_fragment;
			
			public const int com_facebook_place_picker_fragment_radius_in_meters = 0;
			
			public const int com_facebook_place_picker_fragment_results_limit = 1;
			
			public const int com_facebook_place_picker_fragment_search_text = 2;
			
			public const int com_facebook_place_picker_fragment_show_search_box = 3;
			
			public static int[] com_facebook_profile_picture_view;
			
			public const int com_facebook_profile_picture_view_is_cropped = 1;
			
			public const int com_facebook_profile_picture_view_preset_size = 0;
		}
	}
}
#pragma warning restore 1591
