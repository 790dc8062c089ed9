#pragma warning disable 1591

namespace App.Droid {

	/// <summary>
	/// Resource ids that the S-Z screens look up and the first commit's generated pieces of this
	/// class do not hold. Each kind keeps its aapt type byte; the new entries are numbered from
	/// 0x1300 within it, clear of the generated ones, in name order. The layouts and values they
	/// name are under Resources/.
	/// </summary>
	public partial class Resource {
		
		public partial class Animation {
			public const int anim_slide_in_left = 2130973440;
			public const int anim_slide_in_right = 2130973441;
			public const int anim_slide_out_bottom = 2130973442;
			public const int anim_slide_out_left = 2130973443;
			public const int anim_slide_out_right = 2130973444;
			public const int cardstack_close_enter = 2130973445;
			public const int cardstack_close_exit = 2130973446;
			public const int cardstack_open_enter = 2130973447;
			public const int cardstack_open_exit = 2130973448;
			public const int dummy = 2130973449;
			public const int fadeout_current = 2130973450;
			public const int feed_fadeout = 2130973451;
			public const int GrowFromTop = 2130973452;
			public const int holdfast = 2130973453;
			public const int push_back_in_to_right = 2130973454;
			public const int push_back_out_to_left = 2130973455;
			public const int push_in_to_right = 2130973456;
			public const int right_to_left = 2130973457;
			public const int ShrinkOut = 2130973458;
			public const int ShrinkToTop = 2130973459;
			public const int slide_down = 2130973460;
			public const int slide_enter = 2130973461;
			public const int slide_exit = 2130973462;
			public const int slide_in_top = 2130973463;
			public const int slide_out_down = 2130973464;
			public const int slide_out_to_left = 2130973465;
			public const int slide_to_left = 2130973466;
			public const int slide_up = 2130973467;
			public const int slide_up_enter = 2130973468;
			public const int stay = 2130973469;
		}
		
		public partial class Color {
			public const int BackColor = 2131235584;
			public const int ElvoraLightBlue = 2131235585;
			public const int highlight = 2131235586;
			public const int highlight_dark = 2131235587;
		}
		
		public partial class Dimension {
			public const int avatar_width_standard = 2131366656;
			public const int CustomStickerIconSize = 2131366657;
			public const int game_details_leaderboard_item_heigth = 2131366658;
			public const int MakeStickerNewPicSize = 2131366659;
			public const int smallish_avatar = 2131366660;
			public const int StatusBarHeight = 2131366661;
			public const int StickerCategoriesHeight = 2131366662;
			public const int StickerHeaderHeight = 2131366663;
			public const int StickerImageSize = 2131366664;
			public const int StickerItemSize = 2131366665;
			public const int StickerWidth = 2131366666;
		}
		
		public partial class Drawable {
			public const int bluebutton = 2130842368;
			public const int BrightBlueButtonDrawable = 2130842369;
			public const int briveria_disabled_submit_btn_bg = 2130842370;
			public const int Button = 2130842371;
			public const int check1 = 2130842372;
			public const int comment = 2130842373;
			public const int comment_0 = 2130842374;
			public const int CommentsPinIcon = 2130842375;
			public const int CommentsSend = 2130842376;
			public const int disabled_submit_btn_bg = 2130842377;
			public const int DisabledBrightBlueButtonDrawable = 2130842378;
			public const int ic_app_facebook = 2130842379;
			public const int ic_briveria_brand = 2130842380;
			public const int ic_email_tw = 2130842381;
			public const int ic_gamers = 2130842382;
			public const int ic_phone_tw = 2130842383;
			public const int leaderboard_item_mypos_bk = 2130842384;
			public const int RoundedGreen = 2130842385;
			public const int share_more = 2130842386;
			public const int sherlock_background = 2130842387;
			public const int star_liked_bg = 2130842388;
			public const int star_selected_bg = 2130842389;
			public const int star_unselected_bg = 2130842390;
			public const int submit_btn_bg = 2130842391;
			public const int tick = 2130842392;
			public const int unread_badge = 2130842393;
			public const int unread_badge_favorite_round = 2130842394;
		}
		
		public partial class Id {
			public const int AddIconContainer = 2131432192;
			public const int AddMarker = 2131432193;
			public const int allowButton = 2131432194;
			public const int avatar_wrapper = 2131432195;
			public const int avatarview = 2131432196;
			public const int bg = 2131432197;
			public const int block = 2131432198;
			public const int block_icon_large = 2131432199;
			public const int bottom_text = 2131432200;
			public const int bottom_toolbar = 2131432201;
			public const int briveria_eula_views = 2131432202;
			public const int briveria_logo = 2131432203;
			public const int briveria_signup_title = 2131432204;
			public const int btn_add = 2131432205;
			public const int chat_cover = 2131432206;
			public const int comment_count = 2131432207;
			public const int commentList = 2131432208;
			public const int CommentsTitle = 2131432209;
			public const int CommentsView = 2131432210;
			public const int ConfirmAction = 2131432211;
			public const int contact_details_label = 2131432212;
			public const int CustomStickerGridView = 2131432213;
			public const int DeleteIconContainer = 2131432214;
			public const int DeleteMarker = 2131432215;
			public const int denyButton = 2131432216;
			public const int details = 2131432217;
			public const int dialog_showview_container_layout = 2131432218;
			public const int elvora_icon = 2131432219;
			public const int email_address = 2131432220;
			public const int email_header = 2131432221;
			public const int EmailAddress = 2131432222;
			public const int eula_briveria_sign_up = 2131432223;
			public const int expanded_profile = 2131432224;
			public const int facebook_button = 2131432225;
			public const int FacebookButton = 2131432226;
			public const int fli_content = 2131432227;
			public const int float_leaderboard_item = 2131432228;
			public const int frag_holder = 2131432229;
			public const int fragment_gif_search_imageview = 2131432230;
			public const int gallery_pager = 2131432231;
			public const int google_button = 2131432232;
			public const int GoogleButton = 2131432233;
			public const int highlight = 2131432234;
			public const int HolderDownloadProgress = 2131432235;
			public const int HolderDownloadStatus = 2131432236;
			public const int IconView = 2131432237;
			public const int identity_text = 2131432238;
			public const int item_count = 2131432239;
			public const int latest_message = 2131432240;
			public const int leaderboard_magicspace_height = 2131432241;
			public const int learnmore_cancel = 2131432242;
			public const int like_count = 2131432243;
			public const int like_pane = 2131432244;
			public const int LikeTime = 2131432245;
			public const int Loader = 2131432246;
			public const int loading = 2131432247;
			public const int main_container = 2131432248;
			public const int menu_item_add_chat = 2131432249;
			public const int menu_item_add_hotspot = 2131432250;
			public const int notifyFlashScreen = 2131432251;
			public const int notifyWithSound = 2131432252;
			public const int notifyWithVibrate = 2131432253;
			public const int num_people = 2131432254;
			public const int omlet_id_title = 2131432255;
			public const int OrLayout = 2131432256;
			public const int otherUserName = 2131432257;
			public const int owner_thumbnail = 2131432258;
			public const int PhoneNumberSubTitle = 2131432259;
			public const int PinHeader = 2131432260;
			public const int PinPrompt = 2131432261;
			public const int PinText = 2131432262;
			public const int powerBy = 2131432263;
			public const int profile_chat_list = 2131432264;
			public const int profile_container = 2131432265;
			public const int profile_identities_list = 2131432266;
			public const int profile_page_gaming_icon = 2131432267;
			public const int profileImageView = 2131432268;
			public const int profileNameTextView = 2131432269;
			public const int profileNumberTextView = 2131432270;
			public const int profileNumberTextViewIndicator = 2131432271;
			public const int ProgressBar1 = 2131432272;
			public const int related_item_section_title = 2131432273;
			public const int right_text = 2131432274;
			public const int RightButton = 2131432275;
			public const int say_hi_title = 2131432276;
			public const int sayhi_cancel = 2131432277;
			public const int sayhi_contacts = 2131432278;
			public const int sayhi_send = 2131432279;
			public const int ScreenshotSharingTitle = 2131432280;
			public const int section_separator = 2131432281;
			public const int SenderDialog = 2131432282;
			public const int ShareHint = 2131432283;
			public const int sidebar_badges = 2131432284;
			public const int sidebar_badges_layout = 2131432285;
			public const int sidebar_challenge_requests = 2131432286;
			public const int sidebar_challenge_requests_indicator = 2131432287;
			public const int sidebar_challenge_requests_layout = 2131432288;
			public const int sidebar_chat_layout = 2131432289;
			public const int sidebar_contacts = 2131432290;
			public const int sidebar_contacts_layout = 2131432291;
			public const int sidebar_developer = 2131432292;
			public const int sidebar_developer_layout = 2131432293;
			public const int sidebar_game_profile = 2131432294;
			public const int sidebar_game_profile_layout = 2131432295;
			public const int sidebar_game_settings = 2131432296;
			public const int sidebar_game_settings_layout = 2131432297;
			public const int sidebar_games = 2131432298;
			public const int sidebar_games_indicator = 2131432299;
			public const int sidebar_games_layout = 2131432300;
			public const int sidebar_games_line_view = 2131432301;
			public const int sidebar_hotspots = 2131432302;
			public const int sidebar_hotspots_layout = 2131432303;
			public const int sidebar_my_chat = 2131432304;
			public const int sidebar_Section_chat_title = 2131432305;
			public const int sidebar_Section_game_beta_title = 2131432306;
			public const int sidebar_Section_game_layout = 2131432307;
			public const int sidebar_Section_game_title = 2131432308;
			public const int sidebar_settings = 2131432309;
			public const int sidebar_settings_layout = 2131432310;
			public const int sidebar_settings_RedDot = 2131432311;
			public const int signup_chooser = 2131432312;
			public const int signup_country_code = 2131432313;
			public const int signup_indicator = 2131432314;
			public const int signup_learn_more = 2131432315;
			public const int signup_logo = 2131432316;
			public const int signup_pitch = 2131432317;
			public const int signup_sign_in_other = 2131432318;
			public const int signup_viewpager = 2131432319;
			public const int SignupEmailSection = 2131432320;
			public const int SignupNavBack = 2131432321;
			public const int SignupPhoneSection = 2131432322;
			public const int SignupSubmitEmail = 2131432323;
			public const int SignupSubmitPhone = 2131432324;
			public const int simple_web_menu_copier = 2131432325;
			public const int simple_web_menu_opener = 2131432326;
			public const int sticker_categories_scroller = 2131432327;
			public const int sticker_options_top = 2131432328;
			public const int sticker_sheet_pager = 2131432329;
			public const int sticker_sheet_pager_indicator = 2131432330;
			public const int StickerListView = 2131432331;
			public const int stickerName = 2131432332;
			public const int StickerName = 2131432333;
			public const int stickerPreviewImage = 2131432334;
			public const int stickers = 2131432335;
			public const int StickerSettingsChevron = 2131432336;
			public const int StickerSettingsHeaderItemText = 2131432337;
			public const int StickerSettingsItemSubtitle = 2131432338;
			public const int StickerSettingsItemText = 2131432339;
			public const int StickerSettingsLayout = 2131432340;
			public const int StickerSettingsScrollView = 2131432341;
			public const int stickerThumbImage = 2131432342;
			public const int submit_email = 2131432343;
			public const int submit_phone_number = 2131432344;
			public const int SubmitButton = 2131432345;
			public const int SubTitle = 2131432346;
			public const int TDeditText = 2131432347;
			public const int text2 = 2131432348;
			public const int top_toolbar = 2131432349;
			public const int tutorial_message = 2131432350;
			public const int tutorial_message_container_layout = 2131432351;
			public const int tutorial_message_title = 2131432352;
			public const int tutorial_triangle_down_layout = 2131432353;
			public const int tutorial_triangle_up_layout = 2131432354;
			public const int unblock = 2131432355;
			public const int unfavorite = 2131432356;
			public const int unpin = 2131432357;
			public const int unpin_contacts_check_box = 2131432358;
			public const int unpin_contacts_icon = 2131432359;
			public const int unpin_contacts_info = 2131432360;
			public const int unpin_contacts_listview = 2131432361;
			public const int unpin_contacts_name = 2131432362;
			public const int unpin_contacts_no_unpin_contacts = 2131432363;
			public const int unpin_contacts_no_unpin_contacts_text = 2131432364;
			public const int unpin_contacts_title = 2131432365;
			public const int unpin_contacts_title_line = 2131432366;
			public const int unread_icon = 2131432367;
			public const int userIcon = 2131432368;
			public const int userIcon_DarkMask = 2131432369;
			public const int userRank = 2131432370;
			public const int userScore = 2131432371;
			public const int version_number_text = 2131432372;
			public const int wear_loading = 2131432373;
			public const int wear_main = 2131432374;
			public const int wearableText = 2131432375;
			public const int wearableTextEdit = 2131432376;
			public const int wearableTextList = 2131432377;
			public const int worldLeaderboardListView = 2131432378;
		}
		
		public partial class Layout {
			public const int chat_detail = 2130907904;
			public const int CommentsFragment = 2130907905;
			public const int CommentsView = 2130907906;
			public const int component_frequency = 2130907907;
			public const int component_mapprovider = 2130907908;
			public const int component_notification_style = 2130907909;
			public const int component_pushprovider = 2130907910;
			public const int component_settings = 2130907911;
			public const int component_settings_footer = 2130907912;
			public const int component_settings_header = 2130907913;
			public const int component_settings_item = 2130907914;
			public const int component_spinner_dropdown_item = 2130907915;
			public const int component_spinner_item = 2130907916;
			public const int CustomStickerListItem = 2130907917;
			public const int CustomStickerListItemAdd = 2130907918;
			public const int CustomStickerListItemDelete = 2130907919;
			public const int CustomStickerPackContentLayout = 2130907920;
			public const int dialog_showview = 2130907921;
			public const int FeedsScreenshotShareAlert = 2130907922;
			public const int fragment_container = 2130907923;
			public const int fragment_list = 2130907924;
			public const int fragment_sidebar = 2130907925;
			public const int fragment_stickers = 2130907926;
			public const int fragment_unpin_contacts = 2130907927;
			public const int ImojiItem = 2130907928;
			public const int leaderboard_isempty = 2130907929;
			public const int LeaderboardMagicSpace = 2130907930;
			public const int LeaderboardNormalSpace = 2130907931;
			public const int learnmore_page = 2130907932;
			public const int list_item_sticker = 2130907933;
			public const int listitem_unpin_contacts = 2130907934;
			public const int llListItemComment = 2130907935;
			public const int omlet_related_item = 2130907936;
			public const int omlet_sayhi_dialog = 2130907937;
			public const int omlet_sayhi_dialog_content = 2130907938;
			public const int page_sticker_store = 2130907939;
			public const int ProfileActivity = 2130907940;
			public const int ProgressDialog = 2130907941;
			public const int sayhi_involved_item = 2130907942;
			public const int side_swipe_gallery_activity = 2130907943;
			public const int side_swipe_gallery_page = 2130907944;
			public const int signup_page1 = 2130907945;
			public const int signup_page2 = 2130907946;
			public const int SignupActivity = 2130907947;
			public const int SignupConfirm = 2130907948;
			public const int sso_responder = 2130907949;
			public const int sticker_settings = 2130907950;
			public const int sticker_settings_header_item = 2130907951;
			public const int sticker_settings_item = 2130907952;
			public const int StickerPickerActivity = 2130907953;
			public const int StickerPreview = 2130907954;
			public const int wear_editor_activity = 2130907955;
			public const int wear_text_item = 2130907956;
			public const int world_item = 2130907957;
			public const int WorldLeaderboardFragmentLayout = 2130907958;
			public const int your_games_list_item = 2130907959;
		}
		
		public partial class Menu {
			public const int CustomPackContentAddMenu = 2131694336;
			public const int CustomPackContentCreateMenu = 2131694337;
			public const int CustomPackContentViewMenu = 2131694338;
			public const int only_back_standard = 2131694339;
			public const int send_file = 2131694340;
			public const int unpin_contacts = 2131694341;
		}
		
		public partial class String {
			public const int gallery_name = 2131170048;
		}
		
		public partial class Style {
			public const int DialogNoAnimation = 2131563264;
		}
	}
}
