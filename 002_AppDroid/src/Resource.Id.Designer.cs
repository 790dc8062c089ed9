#pragma warning disable 1591

namespace App.Droid
{
	public partial class Resource
	{
		public partial class Id
		{
			
			public const int CustomPackList = 2131427702;
			
			public const int GestureTipFrameLayout = 2131428056;
			
			public const int PaintTipFrameLayout = 2131428055;
			
			public const int StickerPreviewScreen = 2131428239;
			
			public const int StickerStoreList = 2131428232;
			
			public const int accept = 2131427580;
			
			public const int accept_icon = 2131427581;
			
			public const int accept_text = 2131427582;
			
			public const int account_type = 2131427426;
			
			public const int account_value = 2131427427;
			
			public const int accountmanagement_desc = 2131427417;
			
			public const int accounts_flavor_text = 2131428100;
			
			public const int accounts_label = 2131428099;
			
			public const int action_bar = 2131427379;
			
			public const int action_bar_activity_content = 2131427330;
			
			public const int action_bar_container = 2131427378;
			
			public const int action_bar_overlay_layout = 2131427382;
			
			public const int action_bar_root = 2131427377;
			
			public const int action_bar_subtitle = 2131427385;
			
			public const int action_bar_title = 2131427384;
			
			public const int action_context_bar = 2131427380;
			
			public const int action_menu_divider = 2131427331;
			
			public const int action_menu_presenter = 2131427332;
			
			public const int action_mode_close_button = 2131427386;
			
			public const int action_select = 2131427820;
			
			public const int action_settings = 2131428292;
			
			public const int actionbar_padding = 2131427666;
			
			public const int activity_chooser_view_content = 2131427387;
			
			public const int add_accounts_section = 2131427423;
			
			public const int add_button = 2131427449;
			
			public const int add_by_id = 2131427410;
			
			public const int add_contact = 2131427445;
			
			public const int add_contacts_listview = 2131427451;
			
			public const int add_feed_member_container = 2131427432;
			
			public const int add_new_text = 2131428286;
			
			public const int added_button = 2131427452;
			
			public const int addid_desc = 2131427422;
			
			public const int adjust_height = 2131427342;
			
			public const int adjust_width = 2131427343;
			
			public const int album_photo_comment_view = 2131427831;
			
			public const int album_photo_icons_container = 2131427829;
			
			public const int album_photo_image_view = 2131427828;
			
			public const int album_photo_item = 2131427827;
			
			public const int album_photo_like_view = 2131427830;
			
			public const int album_photo_selected_view = 2131427833;
			
			public const int allow = 2131428231;
			
			public const int always = 2131427352;
			
			public const int appDrawerIndicator = 2131427726;
			
			public const int appDrawerPager = 2131427727;
			
			public const int app_details = 2131427908;
			
			public const int app_drawer_item = 2131427723;
			
			public const int app_icon = 2131427462;
			
			public const int app_information_background = 2131427461;
			
			public const int app_list = 2131427475;
			
			public const int app_name = 2131427463;
			
			public const int app_publisher = 2131427464;
			
			public const int app_rating = 2131427466;
			
			public const int app_search = 2131427474;
			
			public const int app_title = 2131427477;
			
			public const int arcade_banner_desc = 2131427845;
			
			public const int arcade_banner_title = 2131427844;
			
			public const int arcade_description = 2131427488;
			
			public const int arcade_title = 2131427489;
			
			public const int arrow_right = 2131428103;
			
			public const int back = 2131428193;
			
			public const int backButton = 2131427872;
			
			public const int back_button = 2131427873;
			
			public const int background = 2131427528;
			
			public const int background_layout = 2131427460;
			
			public const int badge = 2131427911;
			
			public const int badges_button = 2131428146;
			
			public const int badges_button_image = 2131428147;
			
			public const int badges_button_text = 2131428148;
			
			public const int baidu_infowindow_message = 2131427505;
			
			public const int baidu_infowindow_title = 2131427504;
			
			public const int banner = 2131427847;
			
			public const int banner_description = 2131428245;
			
			public const int banner_download = 2131428246;
			
			public const int banner_loader = 2131428243;
			
			public const int banner_portrait = 2131427617;
			
			public const int banner_progress = 2131428247;
			
			public const int banner_thumbnail = 2131428242;
			
			public const int banner_title = 2131428244;
			
			public const int bar = 2131427969;
			
			public const int beginning = 2131427359;
			
			public const int beta = 2131428226;
			
			public const int bg_image = 2131427428;
			
			public const int block_icon = 2131428273;
			
			public const int blockedcontacts_background = 2131427514;
			
			public const int blockedcontacts_icon = 2131427515;
			
			public const int blockedcontacts_info = 2131427518;
			
			public const int blockedcontacts_line = 2131427508;
			
			public const int blockedcontacts_list = 2131427509;
			
			public const int blockedcontacts_name = 2131427517;
			
			public const int blockedcontacts_title = 2131427507;
			
			public const int border = 2131428237;
			
			public const int bottom = 2131427371;
			
			public const int bottom_bar = 2131428205;
			
			public const int bottom_layout = 2131427523;
			
			public const int bottom_spacer = 2131427584;
			
			public const int brief_intro = 2131427906;
			
			public const int broadcasting_icon = 2131427865;
			
			public const int broadcasts_button = 2131428139;
			
			public const int broadcasts_button_image = 2131428140;
			
			public const int broadcasts_button_text = 2131428141;
			
			public const int btn_add_contacts = 2131427859;
			
			public const int btn_new_chat = 2131427858;
			
			public const int button1 = 2131428053;
			
			public const int button2 = 2131428054;
			
			public const int button_cancel_omlet_id = 2131427988;
			
			public const int button_create_hotspot = 2131428003;
			
			public const int button_create_omlet_id = 2131427989;
			
			public const int button_feed_settings_album_download = 2131427822;
			
			public const int button_feed_settings_album_upload = 2131427823;
			
			public const int button_fix_play_service = 2131428002;
			
			public const int button_hotspot_cancel = 2131427681;
			
			public const int button_hotspot_create = 2131427682;
			
			public const int button_layout = 2131427694;
			
			public const int button_message = 2131427590;
			
			public const int button_message_layout = 2131427591;
			
			public const int button_no = 2131427736;
			
			public const int button_ok = 2131427589;
			
			public const int button_share_link = 2131427836;
			
			public const int button_yes = 2131427737;
			
			public const int buttons_container = 2131427766;
			
			public const int camera_button = 2131427947;
			
			public const int camera_button_text = 2131427948;
			
			public const int cancel = 2131428174;
			
			public const int cancel_btn = 2131427695;
			
			public const int cancel_button = 2131428114;
			
			public const int cancel_select = 2131427819;
			
			public const int category_list = 2131428236;
			
			public const int center_anchor = 2131427478;
			
			public const int challenge = 2131427909;
			
			public const int challenge_already_sent = 2131427588;
			
			public const int challenge_button = 2131427962;
			
			public const int challenge_count = 2131428070;
			
			public const int challenge_image = 2131427500;
			
			public const int challenge_notification_icon = 2131427937;
			
			public const int challenge_notification_layout = 2131427936;
			
			public const int challenge_notification_message = 2131427939;
			
			public const int challenge_notification_title = 2131427938;
			
			public const int challenge_requests_button = 2131428164;
			
			public const int challenge_requests_button_image = 2131428165;
			
			public const int challenge_requests_button_text = 2131428166;
			
			public const int challenge_requests_indicator = 2131428167;
			
			public const int challenge_status_text = 2131427552;
			
			public const int challenge_text = 2131427501;
			
			public const int challengee_icon = 2131427571;
			
			public const int challengee_lose_bg = 2131427572;
			
			public const int challengee_lose_icon = 2131427573;
			
			public const int challengee_name = 2131427575;
			
			public const int challengee_win_icon = 2131427574;
			
			public const int challengee_wrapper = 2131427570;
			
			public const int challenger_icon = 2131427564;
			
			public const int challenger_icon_background = 2131427596;
			
			public const int challenger_lose_bg = 2131427565;
			
			public const int challenger_lose_icon = 2131427566;
			
			public const int challenger_name = 2131427568;
			
			public const int challenger_win_bar = 2131427599;
			
			public const int challenger_win_icon = 2131427567;
			
			public const int challenger_win_text = 2131427601;
			
			public const int challenger_wrapper = 2131427563;
			
			public const int challenges_item = 2131427559;
			
			public const int challenges_list = 2131427593;
			
			public const int chat = 2131427912;
			
			public const int chat_button = 2131427467;
			
			public const int chat_button_overlay = 2131428279;
			
			public const int chat_list = 2131428271;
			
			public const int chats_button = 2131428135;
			
			public const int chats_button_image = 2131428136;
			
			public const int chats_button_text = 2131428137;
			
			public const int chats_indicator = 2131428138;
			
			public const int chats_label = 2131428281;
			
			public const int check_in_text = 2131427619;
			
			public const int check_marker = 2131427712;
			
			public const int check_message = 2131428187;
			
			public const int check_sms = 2131428189;
			
			public const int checkable_icon_container = 2131427711;
			
			public const int checkbox = 2131427395;
			
			public const int checkbox_text = 2131427697;
			
			public const int checkin_icon = 2131428071;
			
			public const int click_text = 2131427744;
			
			public const int close = 2131427534;
			
			public const int close_btn = 2131428044;
			
			public const int close_button = 2131427846;
			
			public const int cloud_dialog_checkbox = 2131427629;
			
			public const int cloud_dialog_text = 2131427628;
			
			public const int cloud_icon = 2131428078;
			
			public const int cloud_storage_icon = 2131427625;
			
			public const int cloud_storage_list = 2131427624;
			
			public const int cloud_storage_list_item = 2131427621;
			
			public const int cloud_storage_list_top_divider = 2131427623;
			
			public const int cloud_storage_name = 2131427626;
			
			public const int cloud_storage_quota = 2131427627;
			
			public const int collapseActionView = 2131427353;
			
			public const int color_picker = 2131428259;
			
			public const int com_facebook_body_frame = 2131427650;
			
			public const int com_facebook_button_xout = 2131427652;
			
			public const int com_facebook_login_activity_progress_bar = 2131427634;
			
			public const int com_facebook_picker_activity_circle = 2131427633;
			
			public const int com_facebook_picker_checkbox = 2131427636;
			
			public const int com_facebook_picker_checkbox_stub = 2131427640;
			
			public const int com_facebook_picker_divider = 2131427644;
			
			public const int com_facebook_picker_done_button = 2131427643;
			
			public const int com_facebook_picker_image = 2131427637;
			
			public const int com_facebook_picker_list_section_header = 2131427641;
			
			public const int com_facebook_picker_list_view = 2131427632;
			
			public const int com_facebook_picker_profile_pic_stub = 2131427638;
			
			public const int com_facebook_picker_row_activity_circle = 2131427635;
			
			public const int com_facebook_picker_search_text = 2131427649;
			
			public const int com_facebook_picker_title = 2131427639;
			
			public const int com_facebook_picker_title_bar = 2131427646;
			
			public const int com_facebook_picker_title_bar_stub = 2131427645;
			
			public const int com_facebook_picker_top_bar = 2131427642;
			
			public const int com_facebook_search_bar_view = 2131427648;
			
			public const int com_facebook_tooltip_bubble_view_bottom_pointer = 2131427654;
			
			public const int com_facebook_tooltip_bubble_view_text_body = 2131427653;
			
			public const int com_facebook_tooltip_bubble_view_top_pointer = 2131427651;
			
			public const int com_facebook_usersettingsfragment_login_button = 2131427657;
			
			public const int com_facebook_usersettingsfragment_logo_image = 2131427655;
			
			public const int com_facebook_usersettingsfragment_profile_name = 2131427656;
			
			public const int comment = 2131427660;
			
			public const int commentButton = 2131427894;
			
			public const int commentContainer = 2131427893;
			
			public const int comment_content = 2131427659;
			
			public const int comment_text = 2131427895;
			
			public const int commentlikeContainer = 2131427892;
			
			public const int comments = 2131427879;
			
			public const int comments_container = 2131427870;
			
			public const int confirm_btn = 2131427696;
			
			public const int connect_button = 2131427411;
			
			public const int connect_cloud = 2131427779;
			
			public const int contact_list = 2131427456;
			
			public const int contact_search = 2131427455;
			
			public const int contact_sync_options_spinner = 2131427665;
			
			public const int contacts_button = 2131428143;
			
			public const int contacts_button_image = 2131428144;
			
			public const int contacts_button_text = 2131428145;
			
			public const int container = 2131427583;
			
			public const int content = 2131427603;
			
			public const int contentFrame = 2131428290;
			
			public const int content_frame = 2131427485;
			
			public const int content_frame_shadow = 2131427486;
			
			public const int content_layout = 2131427586;
			
			public const int content_wrapper = 2131427864;
			
			public const int contents = 2131427971;
			
			public const int controls = 2131428285;
			
			public const int country_code = 2131428218;
			
			public const int create_my_id = 2131427438;
			
			public const int create_ometid_button = 2131427420;
			
			public const int cushion_view = 2131427762;
			
			public const int custom_location_name = 2131427618;
			
			public const int custom_thumbnail = 2131427703;
			
			public const int default_activity_button = 2131427390;
			
			public const int default_image = 2131428032;
			
			public const int deleteButton = 2131427885;
			
			public const int deny = 2131428230;
			
			public const int description = 2131427605;
			
			public const int description_text = 2131427470;
			
			public const int description_title = 2131427469;
			
			public const int detail_intro = 2131427902;
			
			public const int developer_button = 2131428153;
			
			public const int developer_button_image = 2131428154;
			
			public const int developer_button_text = 2131428155;
			
			public const int dialog = 2131427357;
			
			public const int dialog_loading_icon = 2131427979;
			
			public const int dialog_progress = 2131427708;
			
			public const int dialog_text = 2131427707;
			
			public const int disableHome = 2131427346;
			
			public const int discard = 2131427690;
			
			public const int disclosure = 2131427597;
			
			public const int disconnect_button = 2131427425;
			
			public const int down = 2131427367;
			
			public const int download_app_details = 2131427914;
			
			public const int download_app_title = 2131427913;
			
			public const int download_button = 2131427915;
			
			public const int download_text = 2131427706;
			
			public const int drawer_app_icon = 2131427724;
			
			public const int drawer_app_title = 2131427725;
			
			public const int drawer_button = 2131427767;
			
			public const int drawer_container = 2131427774;
			
			public const int drawer_title = 2131427769;
			
			public const int dropdown = 2131427358;
			
			public const int editButton = 2131427889;
			
			public const int edit_query = 2131427398;
			
			public const int edit_text_chatroom = 2131427673;
			
			public const int editorApps = 2131427733;
			
			public const int editorCanvasContainer = 2131427729;
			
			public const int editorframe = 2131427732;
			
			public const int email = 2131428212;
			
			public const int email_part = 2131428182;
			
			public const int email_section = 2131428210;
			
			public const int email_submit = 2131428213;
			
			public const int emptyLabel = 2131427701;
			
			public const int empty_notification_text = 2131428076;
			
			public const int empty_view = 2131427554;
			
			public const int emptybar = 2131428060;
			
			public const int emptyview = 2131427824;
			
			public const int end = 2131427360;
			
			public const int enter_pin = 2131428191;
			
			public const int epl_pager = 2131427735;
			
			public const int eraseViewContainer = 2131428045;
			
			public const int eula = 2131427688;
			
			public const int expand_activities_button = 2131427388;
			
			public const int expanded_icon = 2131428272;
			
			public const int expanded_menu = 2131427394;
			
			public const int fab_label = 2131427335;
			
			public const int fab_menu = 2131427857;
			
			public const int facebook = 2131428177;
			
			public const int facebook_section = 2131428203;
			
			public const int favorite = 2131427861;
			
			public const int favorite_background = 2131427759;
			
			public const int favorite_icon = 2131427760;
			
			public const int favorite_list = 2131427754;
			
			public const int favorite_list_title = 2131427753;
			
			public const int favorite_title = 2131427761;
			
			public const int favorites_item = 2131427513;
			
			public const int feed_details_tab = 2131427808;
			
			public const int feed_image = 2131428130;
			
			public const int feed_item = 2131428127;
			
			public const int feed_list = 2131427849;
			
			public const int feed_list_item = 2131427429;
			
			public const int feed_name = 2131427778;
			
			public const int feed_photos_tab = 2131427811;
			
			public const int feed_picture = 2131427777;
			
			public const int feed_search = 2131427848;
			
			public const int feed_settings_album_select_all = 2131428301;
			
			public const int feed_sharing_tab = 2131427814;
			
			public const int feed_view_root = 2131427616;
			
			public const int feeds_layout = 2131428122;
			
			public const int find_friends = 2131427664;
			
			public const int find_text = 2131427745;
			
			public const int flashscreencheckbox = 2131428223;
			
			public const int font_select_text = 2131427869;
			
			public const int font_selector = 2131428260;
			
			public const int font_selector_img = 2131428261;
			
			public const int foot = 2131428113;
			
			public const int football = 2131427739;
			
			public const int footer = 2131427553;
			
			public const int frame = 2131427519;
			
			public const int frameLayout3 = 2131427676;
			
			public const int fullscreen = 2131427375;
			
			public const int gallery_button = 2131427949;
			
			public const int gallery_button_text = 2131427950;
			
			public const int gallery_index_text = 2131427888;
			
			public const int gallery_profile_image = 2131427891;
			
			public const int gallery_profile_text = 2131427898;
			
			public const int gallery_time_text = 2131427899;
			
			public const int game_challenge = 2131427548;
			
			public const int game_icon = 2131427536;
			
			public const int game_message = 2131427549;
			
			public const int game_message_layout = 2131427550;
			
			public const int game_name = 2131427594;
			
			public const int game_notice_first = 2131427973;
			
			public const int game_notice_second = 2131427974;
			
			public const int game_notice_third = 2131427975;
			
			public const int game_picker_item = 2131427957;
			
			public const int game_played_text = 2131427952;
			
			public const int game_profile_button = 2131428168;
			
			public const int game_profile_button_image = 2131428169;
			
			public const int game_profile_button_text = 2131428170;
			
			public const int game_screenshot = 2131427955;
			
			public const int game_settings_button = 2131428171;
			
			public const int game_settings_button_image = 2131428172;
			
			public const int game_settings_button_text = 2131428173;
			
			public const int game_title = 2131427954;
			
			public const int gameprofile = 2131428274;
			
			public const int gameprofile_btn = 2131428275;
			
			public const int gameprofile_label = 2131428102;
			
			public const int games_beta = 2131427970;
			
			public const int games_button = 2131428160;
			
			public const int games_button_image = 2131428161;
			
			public const int games_button_text = 2131428162;
			
			public const int games_indicator = 2131428163;
			
			public const int games_list = 2131427900;
			
			public const int games_played_label = 2131427965;
			
			public const int gamescore = 2131427925;
			
			public const int gamescore_title = 2131427924;
			
			public const int gap = 2131427878;
			
			public const int generate_a_new_challenge = 2131427721;
			
			public const int generate_completely_new_data = 2131427720;
			
			public const int generate_ten_new_challenges = 2131427722;
			
			public const int gif_gridview = 2131427983;
			
			public const int gif_image = 2131427978;
			
			public const int gif_search_keyword = 2131427981;
			
			public const int gif_single_layout = 2131427976;
			
			public const int go = 2131427868;
			
			public const int google = 2131428179;
			
			public const int google_section = 2131428204;
			
			public const int gridViewColors = 2131427631;
			
			public const int gridview = 2131427700;
			
			public const int group_hotspots_map = 2131428014;
			
			public const int group_hotspots_map_view_root = 2131428013;
			
			public const int guess_what_we_did = 2131428190;
			
			public const int header = 2131427604;
			
			public const int header_title = 2131428120;
			
			public const int heading = 2131427458;
			
			public const int heart = 2131427841;
			
			public const int heart_icon = 2131427465;
			
			public const int help = 2131428194;
			
			public const int hint_title = 2131427994;
			
			public const int hint_title2 = 2131427997;
			
			public const int home = 2131427329;
			
			public const int homeAsUp = 2131427347;
			
			public const int home_menu_button = 2131428064;
			
			public const int home_text = 2131428065;
			
			public const int hotspots_list_button = 2131428024;
			
			public const int hotspots_list_button_text = 2131428025;
			
			public const int hotspots_map_button = 2131428026;
			
			public const int galvorio = 2131427526;
			
			public const int galvorio_start_butt = 2131427525;
			
			public const int hwXomlet = 2131427530;
			
			public const int hwXomlet_text = 2131427532;
			
			public const int hw_icon = 2131427531;
			
			public const int hybrid = 2131427337;
			
			public const int icon = 2131427392;
			
			public const int icon_container = 2131427709;
			
			public const int icon_wrapper = 2131427860;
			
			public const int ifRoom = 2131427354;
			
			public const int image = 2131427389;
			
			public const int imageView = 2131427993;
			
			public const int imageView1 = 2131428059;
			
			public const int image_feed_picture = 2131427802;
			
			public const int image_gridview = 2131428035;
			
			public const int image_layout = 2131427977;
			
			public const int image_search_clear_keyword = 2131427982;
			
			public const int image_search_keyword = 2131428033;
			
			public const int image_view_change_picture_icon = 2131427803;
			
			public const int image_view_change_title_icon = 2131427806;
			
			public const int image_view_cluster_header = 2131428021;
			
			public const int image_view_create_hotspot = 2131427668;
			
			public const int image_view_edit_pic = 2131427669;
			
			public const int image_view_feed_details = 2131427809;
			
			public const int image_view_feed_photos = 2131427812;
			
			public const int image_view_feed_settings_album = 2131427793;
			
			public const int image_view_feed_settings_setting = 2131427796;
			
			public const int image_view_feed_sharing = 2131427815;
			
			public const int image_view_member_count = 2131428010;
			
			public const int image_view_share_page = 2131427834;
			
			public const int image_view_signup_main_briveria_logo = 2131428198;
			
			public const int image_view_signup_main_logo = 2131428197;
			
			public const int imageview_broadcast_image = 2131427991;
			
			public const int imageview_no_map = 2131428000;
			
			public const int imoji_gridview = 2131428038;
			
			public const int imoji_search_clear_keyword = 2131428037;
			
			public const int imoji_search_keyword = 2131428036;
			
			public const int indicator = 2131427614;
			
			public const int indicator_bg = 2131427903;
			
			public const int input = 2131427415;
			
			public const int input_bar = 2131427763;
			
			public const int instructionsLabel = 2131427699;
			
			public const int intro_indicator = 2131427905;
			
			public const int intro_not_now = 2131427483;
			
			public const int intro_scrollview = 2131427904;
			
			public const int intro_text = 2131427741;
			
			public const int invite_button = 2131427453;
			
			public const int invite_contact = 2131427446;
			
			public const int invited_button = 2131427454;
			
			public const int item_image = 2131428221;
			
			public const int item_touch_helper_previous_elevation = 2131427328;
			
			public const int jersey = 2131427740;
			
			public const int jiffy_gif_overlay = 2131428110;
			
			public const int jiffy_gif_preview = 2131428109;
			
			public const int jiffy_gif_progress = 2131428111;
			
			public const int jiffy_gif_root = 2131428108;
			
			public const int jiffy_gif_submit = 2131428112;
			
			public const int joinbeta = 2131427484;
			
			public const int label = 2131427412;
			
			public const int large = 2131427373;
			
			public const int last_modified = 2131427716;
			
			public const int launch_button = 2131427472;
			
			public const int layer = 2131427522;
			
			public const int leaderboard_item = 2131428041;
			
			public const int leaderboard_listview_footer = 2131428040;
			
			public const int learn_more = 2131428206;
			
			public const int left = 2131427363;
			
			public const int left_panel = 2131428018;
			
			public const int likeButton = 2131427897;
			
			public const int likeContainer = 2131427896;
			
			public const int likeGrower = 2131427882;
			
			public const int like_text = 2131427842;
			
			public const int likes_bar = 2131427874;
			
			public const int likes_divider = 2131427876;
			
			public const int likes_scroll_view = 2131427875;
			
			public const int line = 2131427738;
			
			public const int linearLayout1 = 2131427671;
			
			public const int linearLayout2 = 2131427680;
			
			public const int linearLayout_blockedcontacts = 2131427516;
			
			public const int linearLayout_no_blockedcontacts = 2131427510;
			
			public const int linearLayout_no_chats = 2131427851;
			
			public const int linear_layout_feed_settings_album_container = 2131427792;
			
			public const int linear_layout_feed_settings_album_select_toolbar = 2131427818;
			
			public const int linear_layout_feed_settings_album_toolbar = 2131427821;
			
			public const int linear_layout_feed_settings_bar = 2131427807;
			
			public const int linear_layout_feed_settings_edit_text = 2131427804;
			
			public const int linear_layout_feed_settings_setting_container = 2131427795;
			
			public const int linear_layout_free_sms_eula_container = 2131428207;
			
			public const int linear_layout_message = 2131428265;
			
			public const int linearlayout_hotspot_item = 2131428006;
			
			public const int linearlayout_map_container = 2131427998;
			
			public const int linearlayout_no_map_container = 2131427999;
			
			public const int listMode = 2131427344;
			
			public const int listView_group_hotspots = 2131428004;
			
			public const int list_item = 2131427391;
			
			public const int list_view_members = 2131427791;
			
			public const int listview_hotspot_cluster = 2131428023;
			
			public const int loading_icon = 2131427985;
			
			public const int loading_layout = 2131427984;
			
			public const int loading_more_progress = 2131427780;
			
			public const int loading_sso = 2131428227;
			
			public const int loading_wearable_connection = 2131428282;
			
			public const int local_rank_icon = 2131427930;
			
			public const int local_rank_location_text = 2131427942;
			
			public const int local_rank_text = 2131427943;
			
			public const int local_rank_title = 2131427931;
			
			public const int local_text = 2131427932;
			
			public const int location = 2131428072;
			
			public const int logo = 2131427521;
			
			public const int logout = 2131428117;
			
			public const int logout_button = 2131427424;
			
			public const int logout_label = 2131428106;
			
			public const int magic = 2131427557;
			
			public const int main = 2131427459;
			
			public const int main_cloud_storage = 2131427630;
			
			public const int main_layout = 2131428283;
			
			public const int main_panel = 2131428019;
			
			public const int map_image = 2131427919;
			
			public const int map_provider_spinner = 2131428061;
			
			public const int map_wrapper = 2131427918;
			
			public const int margin = 2131427376;
			
			public const int marquee = 2131427365;
			
			public const int match_result_background = 2131427560;
			
			public const int match_result_icon = 2131427561;
			
			public const int me_icon = 2131427492;
			
			public const int me_icon_background = 2131427600;
			
			public const int me_icon_wrapper = 2131427491;
			
			public const int me_name = 2131427490;
			
			public const int me_scores = 2131427540;
			
			public const int me_scores_text = 2131427541;
			
			public const int me_win_bar = 2131427598;
			
			public const int me_win_glow = 2131427537;
			
			public const int me_win_text = 2131427602;
			
			public const int me_wrapper = 2131427538;
			
			public const int member_icon = 2131427799;
			
			public const int member_name = 2131427800;
			
			public const int member_real_name = 2131427801;
			
			public const int members_item = 2131427798;
			
			public const int menu_add = 2131428308;
			
			public const int menu_add_contact = 2131428295;
			
			public const int menu_block = 2131428316;
			
			public const int menu_copy_link = 2131428311;
			
			public const int menu_done = 2131428299;
			
			public const int menu_favorite = 2131428312;
			
			public const int menu_favorites = 2131428303;
			
			public const int menu_frame = 2131428062;
			
			public const int menu_frame_two = 2131428063;
			
			public const int menu_hide = 2131428314;
			
			public const int menu_more = 2131428293;
			
			public const int menu_new_chat = 2131428307;
			
			public const int menu_new_hotspot = 2131428305;
			
			public const int menu_next = 2131428297;
			
			public const int menu_notifications = 2131428294;
			
			public const int menu_notifications_button = 2131428082;
			
			public const int menu_open_in_browser = 2131428310;
			
			public const int menu_owner_profile = 2131428302;
			
			public const int menu_profile_button = 2131427966;
			
			public const int menu_rightbutton = 2131428296;
			
			public const int menu_save = 2131428298;
			
			public const int menu_send_invites = 2131428291;
			
			public const int menu_share = 2131428300;
			
			public const int menu_show = 2131428315;
			
			public const int menu_show_hotspots_list = 2131428304;
			
			public const int menu_show_hotspots_map = 2131428306;
			
			public const int menu_simple_web_more = 2131428309;
			
			public const int menu_unblock = 2131428317;
			
			public const int menu_unfavorite = 2131428313;
			
			public const int message = 2131427698;
			
			public const int message_text = 2131427551;
			
			public const int middle = 2131427361;
			
			public const int mini = 2131427362;
			
			public const int more = 2131427995;
			
			public const int more_icon = 2131428131;
			
			public const int moveTextView = 2131428057;
			
			public const int mute_icon = 2131427866;
			
			public const int my_actionbar = 2131428184;
			
			public const int my_boy_blue = 2131428084;
			
			public const int my_floating_item = 2131428288;
			
			public const int my_floating_item_content = 2131428289;
			
			public const int my_id = 2131427437;
			
			public const int my_id_container = 2131427435;
			
			public const int my_id_text = 2131427436;
			
			public const int name = 2131427430;
			
			public const int name_container = 2131427661;
			
			public const int name_label = 2131428088;
			
			public const int name_value = 2131428089;
			
			public const int nametimeContainer = 2131427843;
			
			public const int nav_title = 2131428185;
			
			public const int nearby_indicator = 2131428142;
			
			public const int never = 2131427355;
			
			public const int new_icon = 2131427956;
			
			public const int new_image_single_layout = 2131428031;
			
			public const int new_text = 2131428104;
			
			public const int no_blockedcontacts_image = 2131427511;
			
			public const int no_blockedcontacts_title = 2131427512;
			
			public const int no_chats_image = 2131427855;
			
			public const int no_chats_new_chat = 2131427853;
			
			public const int no_chats_new_chat_wrapper = 2131427852;
			
			public const int no_chats_text = 2131427854;
			
			public const int no_chats_title = 2131427856;
			
			public const int no_comment = 2131427881;
			
			public const int no_comment_frame = 2131427880;
			
			public const int no_contacts_yet_l1 = 2131427662;
			
			public const int no_contacts_yet_l2 = 2131427663;
			
			public const int no_email = 2131428188;
			
			public const int no_favorites_image = 2131427756;
			
			public const int no_favorites_text = 2131427758;
			
			public const int no_favorites_title = 2131427757;
			
			public const int no_notification_icon = 2131427611;
			
			public const int no_notifications = 2131427607;
			
			public const int no_photos_text = 2131427826;
			
			public const int no_photos_title = 2131427825;
			
			public const int no_request_text = 2131427556;
			
			public const int none = 2131427338;
			
			public const int normal = 2131427339;
			
			public const int notice = 2131427972;
			
			public const int notification_frequency_spinner = 2131428073;
			
			public const int notification_icon = 2131428079;
			
			public const int notification_list = 2131428075;
			
			public const int notification_provider_spinner = 2131428074;
			
			public const int notification_text = 2131428080;
			
			public const int notification_time = 2131428081;
			
			public const int notifications_item = 2131428077;
			
			public const int nub = 2131427839;
			
			public const int ok_btn = 2131427996;
			
			public const int omlet_icon = 2131427743;
			
			public const int omlet_id = 2131428277;
			
			public const int omlet_id_label = 2131428091;
			
			public const int omlet_id_section = 2131427418;
			
			public const int omlet_id_value = 2131428092;
			
			public const int omlet_id_wrapper = 2131428276;
			
			public const int omlet_text = 2131427742;
			
			public const int omletid = 2131428229;
			
			public const int omletid_desc = 2131427413;
			
			public const int omletid_flavor_text = 2131428095;
			
			public const int omletid_label = 2131427414;
			
			public const int omletid_textview = 2131427419;
			
			public const int opponent_icon = 2131427544;
			
			public const int opponent_icon_1 = 2131427495;
			
			public const int opponent_icon_2 = 2131427497;
			
			public const int opponent_icon_3 = 2131427499;
			
			public const int opponent_icon_wrapper_1 = 2131427494;
			
			public const int opponent_icon_wrapper_2 = 2131427496;
			
			public const int opponent_icon_wrapper_3 = 2131427498;
			
			public const int opponent_name = 2131427493;
			
			public const int opponent_scores = 2131427546;
			
			public const int opponent_scores_text = 2131427547;
			
			public const int opponent_win_glow = 2131427542;
			
			public const int opponent_wrapper = 2131427543;
			
			public const int @or = 2131428202;
			
			public const int other_account = 2131427524;
			
			public const int pack_name = 2131427705;
			
			public const int pager = 2131427615;
			
			public const int pager_indicator = 2131427527;
			
			public const int pass = 2131427577;
			
			public const int pass_text = 2131427579;
			
			public const int people_count = 2131427867;
			
			public const int personal_best = 2131427944;
			
			public const int personal_best_score = 2131427945;
			
			public const int phone_input_row = 2131428217;
			
			public const int phone_number = 2131428219;
			
			public const int phone_part = 2131428180;
			
			public const int phone_section = 2131428215;
			
			public const int phone_submit = 2131428220;
			
			public const int picker_subtitle = 2131427647;
			
			public const int picture = 2131427953;
			
			public const int picture_placeholder = 2131427585;
			
			public const int pin = 2131428192;
			
			public const int pin_button = 2131427476;
			
			public const int pitch_text = 2131428200;
			
			public const int platform = 2131427487;
			
			public const int play = 2131427910;
			
			public const int play_button = 2131428027;
			
			public const int play_button_image = 2131428028;
			
			public const int playagain_text = 2131427935;
			
			public const int popdown = 2131427506;
			
			public const int popinfo = 2131427503;
			
			public const int post_btn = 2131427980;
			
			public const int power_by_omlet = 2131428209;
			
			public const int predict_description = 2131427747;
			
			public const int predict_title = 2131427746;
			
			public const int preview_loader = 2131428249;
			
			public const int preview_separator = 2131428248;
			
			public const int previous = 2131428067;
			
			public const int previous_icon = 2131428068;
			
			public const int previous_text = 2131428069;
			
			public const int principal = 2131427450;
			
			public const int privacy_content = 2131428043;
			
			public const int profile = 2131427917;
			
			public const int profile_add_omletid = 2131428133;
			
			public const int profile_frame = 2131427719;
			
			public const int profile_icon = 2131427442;
			
			public const int profile_id = 2131427444;
			
			public const int profile_image = 2131427687;
			
			public const int profile_image_wrapper = 2131427686;
			
			public const int profile_name = 2131427443;
			
			public const int profile_omletid = 2131428132;
			
			public const int profile_picture = 2131427959;
			
			public const int profile_region = 2131427916;
			
			public const int progressBar = 2131427529;
			
			public const int progress_circular = 2131427333;
			
			public const int progress_horizontal = 2131427334;
			
			public const int public_omletid_label = 2131428093;
			
			public const int public_omletid_value = 2131428094;
			
			public const int qr_label = 2131428097;
			
			public const int radar = 2131427920;
			
			public const int radio = 2131427397;
			
			public const int rank = 2131428042;
			
			public const int re_label = 2131427658;
			
			public const int real_name = 2131428278;
			
			public const int recent_challengers = 2131427964;
			
			public const int recent_challengers_label = 2131427963;
			
			public const int recording_bar = 2131427770;
			
			public const int recording_icon = 2131427771;
			
			public const int recording_instructions = 2131427773;
			
			public const int recording_timer = 2131427772;
			
			public const int red_dot = 2131427967;
			
			public const int redo = 2131427730;
			
			public const int relativeLayout1 = 2131427471;
			
			public const int relativeLayout_no_favorites = 2131427755;
			
			public const int relative_layout_album_photo_select_container = 2131427832;
			
			public const int relative_layout_arrow = 2131428263;
			
			public const int relative_layout_arrow_down = 2131428269;
			
			public const int relative_layout_dialog_container = 2131428262;
			
			public const int relative_layout_email_separator = 2131428183;
			
			public const int relative_layout_facebook_section = 2131428176;
			
			public const int relative_layout_google_section = 2131428178;
			
			public const int relative_layout_hotspot_image = 2131427667;
			
			public const int relative_layout_icon_overlay = 2131428085;
			
			public const int relative_layout_message = 2131428266;
			
			public const int relative_layout_phone_separator = 2131428181;
			
			public const int reminder = 2131427555;
			
			public const int reminder_button = 2131427613;
			
			public const int reminder_description_text = 2131427612;
			
			public const int reminder_layout = 2131427608;
			
			public const int reminder_left_image = 2131427609;
			
			public const int reminder_text = 2131427610;
			
			public const int report = 2131428066;
			
			public const int request_list = 2131427558;
			
			public const int request_text = 2131427592;
			
			public const int result = 2131427416;
			
			public const int right = 2131427364;
			
			public const int rightBox = 2131427863;
			
			public const int right_panel = 2131428020;
			
			public const int right_side = 2131427562;
			
			public const int rootScrollView = 2131427992;
			
			public const int rootThreePaneLayout = 2131428017;
			
			public const int rotateLeft = 2131427691;
			
			public const int rotateRight = 2131427692;
			
			public const int rounded_image_view_icon_overlay = 2131428086;
			
			public const int rounded_imageview_feed_icon = 2131428008;
			
			public const int rule_1 = 2131427749;
			
			public const int rule_2 = 2131427750;
			
			public const int rule_3 = 2131427751;
			
			public const int rule_4 = 2131427752;
			
			public const int rules_title = 2131427748;
			
			public const int runaway_icon = 2131427578;
			
			public const int satellite = 2131427340;
			
			public const int save = 2131427689;
			
			public const int saveButton = 2131427887;
			
			public const int sayhi_button = 2131428115;
			
			public const int sayhi_list = 2131428116;
			
			public const int scopes = 2131428228;
			
			public const int score = 2131428015;
			
			public const int score_line = 2131427926;
			
			public const int score_range = 2131427921;
			
			public const int score_range_title = 2131427922;
			
			public const int score_rank_wrapper = 2131427923;
			
			public const int score_wrapper = 2131427535;
			
			public const int screenshot_preview = 2131428126;
			
			public const int scrollview = 2131427781;
			
			public const int search_badge = 2131427400;
			
			public const int search_bar = 2131427399;
			
			public const int search_button = 2131427401;
			
			public const int search_button_text = 2131427951;
			
			public const int search_close_btn = 2131427406;
			
			public const int search_edit_frame = 2131427402;
			
			public const int search_go_btn = 2131427408;
			
			public const int search_mag_icon = 2131427403;
			
			public const int search_no_chats = 2131427850;
			
			public const int search_plate = 2131427404;
			
			public const int search_src_text = 2131427405;
			
			public const int search_voice_btn = 2131427409;
			
			public const int secondary = 2131427448;
			
			public const int section_accounts = 2131428098;
			
			public const int section_chat = 2131428134;
			
			public const int section_game = 2131428156;
			
			public const int section_game_beta = 2131428158;
			
			public const int section_game_line = 2131428159;
			
			public const int section_game_profile = 2131428101;
			
			public const int section_game_text = 2131428157;
			
			public const int section_logout = 2131428105;
			
			public const int section_name = 2131428087;
			
			public const int section_omlet_id = 2131428090;
			
			public const int section_qr_code = 2131428096;
			
			public const int selected_view = 2131427336;
			
			public const int selection_container = 2131427434;
			
			public const int selection_container_ghost = 2131427431;
			
			public const int selection_container_scroller = 2131427433;
			
			public const int selection_text = 2131427946;
			
			public const int send_button = 2131427765;
			
			public const int sender_button = 2131428128;
			
			public const int sender_layout = 2131428125;
			
			public const int sent_message = 2131428186;
			
			public const int separetor = 2131427606;
			
			public const int setprofile = 2131427685;
			
			public const int setting_code = 2131427785;
			
			public const int setting_indicator = 2131427788;
			
			public const int setting_stroke = 2131427786;
			
			public const int setting_subtitle = 2131427790;
			
			public const int setting_switch = 2131428121;
			
			public const int setting_title = 2131427784;
			
			public const int settings = 2131427782;
			
			public const int settings_button = 2131428149;
			
			public const int settings_button_image = 2131428150;
			
			public const int settings_button_text = 2131428151;
			
			public const int settings_container = 2131427817;
			
			public const int settings_header = 2131427783;
			
			public const int settings_item = 2131427787;
			
			public const int settings_red_dot = 2131428152;
			
			public const int shadow = 2131427901;
			
			public const int shadow_top = 2131427907;
			
			public const int shareButton = 2131427886;
			
			public const int share_button = 2131427468;
			
			public const int share_feed_item_layout = 2131428129;
			
			public const int share_other_apps = 2131428123;
			
			public const int share_other_apps_text = 2131428124;
			
			public const int share_text = 2131427934;
			
			public const int sharescore = 2131427933;
			
			public const int shortcut = 2131427396;
			
			public const int showCustom = 2131427348;
			
			public const int showHome = 2131427349;
			
			public const int showTitle = 2131427350;
			
			public const int side_swipe_bottom_bar = 2131427890;
			
			public const int side_swipe_container = 2131427883;
			
			public const int side_swipe_top_bar = 2131427884;
			
			public const int signup_form = 2131428201;
			
			public const int signup_main_view = 2131428196;
			
			public const int signup_nav = 2131428175;
			
			public const int signup_root_view = 2131428195;
			
			public const int signup_trouble = 2131428214;
			
			public const int signup_with_email = 2131428211;
			
			public const int signup_with_phone = 2131428216;
			
			public const int sizePicker = 2131428046;
			
			public const int sizePicker0 = 2131428047;
			
			public const int sizePicker1 = 2131428048;
			
			public const int sizePicker2 = 2131428049;
			
			public const int sizePicker3 = 2131428050;
			
			public const int sizePicker4 = 2131428051;
			
			public const int sizePicker5 = 2131428052;
			
			public const int slidingmenumain = 2131428222;
			
			public const int small = 2131427374;
			
			public const int sms_title_text = 2131428199;
			
			public const int soundcheckbox = 2131428224;
			
			public const int special_layout = 2131427775;
			
			public const int special_view = 2131427776;
			
			public const int spinnerTarget = 2131427683;
			
			public const int spinner_duration = 2131427678;
			
			public const int split_action_bar = 2131427381;
			
			public const int start = 2131427366;
			
			public const int status_text = 2131427576;
			
			public const int statusbar = 2131427764;
			
			public const int sticker = 2131427710;
			
			public const int stickerIndicator = 2131428234;
			
			public const int stickerIndicatorContainer = 2131428233;
			
			public const int stickerPager = 2131428235;
			
			public const int sticker_banner = 2131428240;
			
			public const int sticker_button = 2131427768;
			
			public const int sticker_description = 2131427718;
			
			public const int sticker_download = 2131428253;
			
			public const int sticker_options = 2131428238;
			
			public const int sticker_preview = 2131428250;
			
			public const int sticker_progress = 2131428254;
			
			public const int sticker_thumbnail = 2131427715;
			
			public const int sticker_title = 2131427717;
			
			public const int storage_description = 2131427622;
			
			public const int submit = 2131427620;
			
			public const int submit_area = 2131427407;
			
			public const int switch_pin = 2131428107;
			
			public const int system_alert_title = 2131428255;
			
			public const int tabMode = 2131427345;
			
			public const int teachFrameLayout = 2131427693;
			
			public const int terrain = 2131427341;
			
			public const int text = 2131427533;
			
			public const int text_content = 2131427704;
			
			public const int text_input = 2131427877;
			
			public const int text_popup_edit = 2131428258;
			
			public const int text_popup_root = 2131428256;
			
			public const int text_view_address_book_invite_no_matches = 2131427457;
			
			public const int text_view_change_chat_photo = 2131427670;
			
			public const int text_view_chatroom = 2131427672;
			
			public const int text_view_cluster_count = 2131428022;
			
			public const int text_view_copy_link = 2131427838;
			
			public const int text_view_duration = 2131427677;
			
			public const int text_view_duration_description = 2131427679;
			
			public const int text_view_feed_details = 2131427810;
			
			public const int text_view_feed_photos = 2131427813;
			
			public const int text_view_feed_settings_album = 2131427794;
			
			public const int text_view_feed_settings_setting = 2131427797;
			
			public const int text_view_feed_share = 2131427816;
			
			public const int text_view_feed_title = 2131427805;
			
			public const int text_view_free_sms_eula = 2131428208;
			
			public const int text_view_link = 2131427837;
			
			public const int text_view_pin = 2131427674;
			
			public const int text_view_pin_description = 2131427675;
			
			public const int text_view_share_group_message = 2131427835;
			
			public const int text_wrapper = 2131428257;
			
			public const int textview_broadcast_description = 2131427987;
			
			public const int textview_broadcast_title = 2131427986;
			
			public const int textview_create_omlet_id = 2131427990;
			
			public const int textview_hotspot_title = 2131428009;
			
			public const int textview_member_count = 2131428011;
			
			public const int textview_no_hotspot = 2131428005;
			
			public const int textview_no_map = 2131428001;
			
			public const int textview_search_hint = 2131427439;
			
			public const int textview_time_left = 2131428012;
			
			public const int textview_tutorial_dialog = 2131428268;
			
			public const int textview_tutorial_dialog_title = 2131428267;
			
			public const int thumbFrame = 2131428241;
			
			public const int thumb_loader = 2131428252;
			
			public const int thumbnailFrame = 2131428251;
			
			public const int time = 2131427840;
			
			public const int timestamp = 2131427595;
			
			public const int title = 2131427393;
			
			public const int title_container = 2131427789;
			
			public const int title_logo = 2131427734;
			
			public const int toolbar = 2131427728;
			
			public const int top = 2131427372;
			
			public const int top_action_bar = 2131427383;
			
			public const int top_bar = 2131427871;
			
			public const int toplight = 2131427587;
			
			public const int tracker = 2131428029;
			
			public const int tracker_progress = 2131428030;
			
			public const int transparent_checkbox = 2131428034;
			
			public const int triangle = 2131427369;
			
			public const int underline = 2131427370;
			
			public const int undo = 2131427731;
			
			public const int unpin_button = 2131427473;
			
			public const int unread = 2131427862;
			
			public const int unread_notifications_text = 2131428083;
			
			public const int up = 2131427368;
			
			public const int useLogo = 2131427351;
			
			public const int user_actions = 2131427961;
			
			public const int user_identities = 2131427421;
			
			public const int user_identities_label = 2131428280;
			
			public const int user_input_bar = 2131428039;
			
			public const int user_not_found = 2131427447;
			
			public const int user_profile = 2131427441;
			
			public const int user_profile_details = 2131427960;
			
			public const int user_profile_frame = 2131427440;
			
			public const int user_profile_header = 2131427958;
			
			public const int version_header = 2131428118;
			
			public const int version_number = 2131428119;
			
			public const int versus = 2131427569;
			
			public const int vibratecheckbox = 2131428225;
			
			public const int view_feed_background = 2131428007;
			
			public const int view_pager = 2131427520;
			
			public const int view_triangle_down = 2131428270;
			
			public const int view_triangle_up = 2131428264;
			
			public const int vs_text = 2131427502;
			
			public const int wear_text_item = 2131428287;
			
			public const int wear_text_list = 2131428284;
			
			public const int welcome = 2131427684;
			
			public const int welcome_frame = 2131427479;
			
			public const int welcome_message = 2131427482;
			
			public const int welcome_subtitle = 2131427481;
			
			public const int welcome_title = 2131427480;
			
			public const int winner_me_icon = 2131427539;
			
			public const int winner_opponent_icon = 2131427545;
			
			public const int withText = 2131427356;
			
			public const int world_rank = 2131428016;
			
			public const int world_rank_icon = 2131427927;
			
			public const int world_rank_text = 2131427941;
			
			public const int world_rank_title = 2131427928;
			
			public const int world_text = 2131427929;
			
			public const int world_title_text = 2131427940;
			
			public const int x_marker = 2131427714;
			
			public const int xable_icon_container = 2131427713;
			
			public const int yourgames = 2131427968;
			
			public const int zoomTextView = 2131428058;
			
		}
	}
}
#pragma warning restore 1591
