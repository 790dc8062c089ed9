#pragma warning disable 1591

namespace App.Droid {
	
	
	/// <summary>Resource designer class</summary>
	public partial class Resource {
		public partial class Id
		{
			/// <summary>
			/// Type initializer that runs once, before the first access to a static member of Id
			/// that is not a constant. A read of a const field does not trigger it, because C#
			/// compiles const values straight into the code that reads them.
			/// </summary>
			static Id()
			{
				// Asks the Xamarin.Android runtime to refresh the resource id values, so they
				// match the ids in the packaged application. It runs inside the type initializer
				// so the refresh happens at most once for each type.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// A private constructor means Id cannot be instantiated. It only groups identifiers.
			/// </summary>
			private Id()
			{
			}
		}

		/// <summary>
		/// Integer resource identifiers. Each value is an Android resource id of the form
		/// 0xPPTTEEEE: PP is the package byte (0x7f for the app), TT is the resource type and EEEE
		/// is the entry index. For example, 0x7f090001 is package 0x7f, type 0x09, entry 1, which
		/// is 2131296257 in decimal. Every constant in this class shares type byte 0x09, so they
		/// all fall between 2131296256 and 2131296263.
		/// </summary>
		public class Integer
		{
			
			// aapt resource value: 0x7f090001
			public const int abc_max_action_buttons = 2131296257;
			
			// aapt resource value: 0x7f090007
			public const int colorGridColumnWidth = 2131296263;
			
			// aapt resource value: 0x7f090002
			public const int default_circle_indicator_orientation = 2131296258;
			
			// aapt resource value: 0x7f090003
			public const int default_title_indicator_footer_indicator_style = 2131296259;
			
			// aapt resource value: 0x7f090004
			public const int default_title_indicator_line_position = 2131296260;
			
			// aapt resource value: 0x7f090005
			public const int default_underline_indicator_fade_delay = 2131296261;
			
			// aapt resource value: 0x7f090006
			public const int default_underline_indicator_fade_length = 2131296262;
			
			// aapt resource value: 0x7f090000
			public const int google_play_services_version = 2131296256;
			
			/// <summary>
			/// Runs at most once, the first time a static member of Integer that is not a constant
			/// is accessed. Reading the const fields above does not run it, because their values
			/// are fixed at compile time in the code that reads them.
			/// </summary>
			static Integer()
			{
				// Same runtime refresh as in the other nested classes. Each nested class calls it
				// from its own type initializer, so each one triggers the refresh independently on
				// first use.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// A private constructor prevents instances. The class exists only to hold constants.
			/// </summary>
			private Integer()
			{
			}
		}

		/// <summary>
		/// Layout resource identifiers use type byte 0x03. Entries are numbered in alphabetical
		/// order of the names as listed here, starting from 0. For example, abc_action_bar_decor is
		/// 0x7f030000 = 2130903040 and zxingscannerfragmentlayout is 0x7f030104 = 2130903300, which
		/// gives 261 entries in all. Adding or removing a layout shifts the index of every entry
		/// after it, so stored or hard-coded numeric values are valid only for the build that
		/// produced them. Refer to these by name instead.
		/// </summary>
		public partial class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int abc_action_bar_decor = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int abc_action_bar_decor_include = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int abc_action_bar_decor_overlay = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int abc_action_bar_home = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int abc_action_bar_tab = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int abc_action_bar_tabbar = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int abc_action_bar_title_item = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int abc_action_bar_view_list_nav_layout = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int abc_action_menu_item_layout = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int abc_action_menu_layout = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int abc_action_mode_bar = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int abc_action_mode_close_item = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int abc_activity_chooser_view = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int abc_activity_chooser_view_include = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int abc_activity_chooser_view_list_item = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int abc_expanded_menu_layout = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int abc_list_menu_item_checkbox = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int abc_list_menu_item_icon = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int abc_list_menu_item_layout = 2130903058;
			
			// aapt resource value: 0x7f030013
			public const int abc_list_menu_item_radio = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int abc_popup_menu_item_layout = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int abc_search_dropdown_item_icons_2line = 2130903061;
			
			// aapt resource value: 0x7f030016
			public const int abc_search_view = 2130903062;
			
			// aapt resource value: 0x7f030017
			public const int abc_simple_decor = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int account_management_add_identity = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int account_management_create_omletid = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public const int account_management_fragment = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int account_management_identity = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int activity_android_wear = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int add_feed_member_chip = 2130903069;
			
			// aapt resource value: 0x7f03001e
			public const int add_feed_member_fragment = 2130903070;
			
			// aapt resource value: 0x7f03001f
			public const int add_friend = 2130903071;
			
			// aapt resource value: 0x7f030020
			public const int add_new_contact_entry = 2130903072;
			
			// aapt resource value: 0x7f030021
			public const int add_new_contact_item = 2130903073;
			
			// aapt resource value: 0x7f030022
			public const int add_new_contacts = 2130903074;
			
			// aapt resource value: 0x7f030023
			public const int address_book_contact = 2130903075;
			
			// aapt resource value: 0x7f030024
			public const int address_book_invite_fragment = 2130903076;
			
			// aapt resource value: 0x7f030025
			public const int address_book_section_header = 2130903077;
			
			// aapt resource value: 0x7f030026
			public const int AddressBookInviteActivity = 2130903078;
			
			// aapt resource value: 0x7f030027
			public const int AppInformation_Fragment = 2130903079;
			
			// aapt resource value: 0x7f030028
			public const int AppInformationActivity = 2130903080;
			
			// aapt resource value: 0x7f030029
			public const int AppList_Fragment = 2130903081;
			
			// aapt resource value: 0x7f03002a
			public const int AppListItem = 2130903082;
			
			// aapt resource value: 0x7f03002b
			public const int arcade_intro_fragment = 2130903083;
			
			// aapt resource value: 0x7f03002c
			public const int BaiduMapHotspotInfoWindow = 2130903084;
			
			// aapt resource value: 0x7f03002d
			public const int blockedcontacts_fragment = 2130903085;
			
			// aapt resource value: 0x7f03002e
			public const int blockedcontacts_fragment_item = 2130903086;
			
			// aapt resource value: 0x7f03002f
			public const int brand_fragment = 2130903087;
			
			// aapt resource value: 0x7f030030
			public const int brand_fragment_bottom_layout = 2130903088;
			
			// aapt resource value: 0x7f030031
			public const int brand_panel = 2130903089;
			
			// aapt resource value: 0x7f030032
			public const int brand_panel_logo = 2130903090;
			
			// aapt resource value: 0x7f030033
			public const int brand_panel_with_logo = 2130903091;
			
			// aapt resource value: 0x7f030034
			public const int brand_panel_with_text = 2130903092;
			
			// aapt resource value: 0x7f030035
			public const int challenge_completed_fragment = 2130903093;
			
			// aapt resource value: 0x7f030036
			public const int challenge_history_footer = 2130903094;
			
			// aapt resource value: 0x7f030037
			public const int challenge_history_header = 2130903095;
			
			// aapt resource value: 0x7f030038
			public const int challenge_history_item = 2130903096;
			
			// aapt resource value: 0x7f030039
			public const int challenge_received_fragment = 2130903097;
			
			// aapt resource value: 0x7f03003a
			public const int challenge_sent_fragment = 2130903098;
			
			// aapt resource value: 0x7f03003b
			public const int challenges_history_fragment = 2130903099;
			
			// aapt resource value: 0x7f03003c
			public const int challenges_history_item = 2130903100;
			
			// aapt resource value: 0x7f03003d
			public const int challenges_item = 2130903101;
			
			// aapt resource value: 0x7f03003e
			public const int challenges_list_fragment = 2130903102;
			
			// aapt resource value: 0x7f03003f
			public const int challenges_view_pager = 2130903103;
			
			// aapt resource value: 0x7f030040
			public const int CheckIn = 2130903104;
			
			// aapt resource value: 0x7f030041
			public const int cloud_storage = 2130903105;
			
			// aapt resource value: 0x7f030042
			public const int cloud_storage_item = 2130903106;
			
			// aapt resource value: 0x7f030043
			public const int cloud_storage_notification_settings = 2130903107;
			
			// aapt resource value: 0x7f030044
			public const int cloudstorageactivity = 2130903108;
			
			// aapt resource value: 0x7f030045
			public const int color_picker = 2130903109;
			
			// aapt resource value: 0x7f030046
			public const int com_facebook_friendpickerfragment = 2130903110;
			
			// aapt resource value: 0x7f030047
			public const int com_facebook_login_activity_layout = 2130903111;
			
			// aapt resource value: 0x7f030048
			public const int com_facebook_picker_activity_circle_row = 2130903112;
			
			// aapt resource value: 0x7f030049
			public const int com_facebook_picker_checkbox = 2130903113;
			
			// aapt resource value: 0x7f03004a
			public const int com_facebook_picker_image = 2130903114;
			
			// aapt resource value: 0x7f03004b
			public const int com_facebook_picker_list_row = 2130903115;
			
			// aapt resource value: 0x7f03004c
			public const int com_facebook_picker_list_section_header = 2130903116;
			
			// aapt resource value: 0x7f03004d
			public const int com_facebook_picker_search_box = 2130903117;
			
			// aapt resource value: 0x7f03004e
			public const int com_facebook_picker_title_bar = 2130903118;
			
			// aapt resource value: 0x7f03004f
			public const int com_facebook_picker_title_bar_stub = 2130903119;
			
			// aapt resource value: 0x7f030050
			public const int com_facebook_placepickerfragment = 2130903120;
			
			// aapt resource value: 0x7f030051
			public const int com_facebook_placepickerfragment_list_row = 2130903121;
			
			// aapt resource value: 0x7f030052
			public const int com_facebook_search_bar_layout = 2130903122;
			
			// aapt resource value: 0x7f030053
			public const int com_facebook_tooltip_bubble = 2130903123;
			
			// aapt resource value: 0x7f030054
			public const int com_facebook_usersettingsfragment = 2130903124;
			
			// aapt resource value: 0x7f030055
			public const int comment_content = 2130903125;
			
			// aapt resource value: 0x7f030056
			public const int contact_item = 2130903126;
			
			// aapt resource value: 0x7f030057
			public const int contacts_fragment = 2130903127;
			
			// aapt resource value: 0x7f030058
			public const int contacts_list_section_header = 2130903128;
			
			// aapt resource value: 0x7f030059
			public const int contacts_view_pager = 2130903129;
			
			// aapt resource value: 0x7f03005a
			public const int ContactSyncOptions = 2130903130;
			
			// aapt resource value: 0x7f03005b
			public const int content_frame = 2130903131;
			
			// aapt resource value: 0x7f03005c
			public const int content_frame_with_actionbar_padding = 2130903132;
			
			// aapt resource value: 0x7f03005d
			public const int create_hotspot_fragment = 2130903133;
			
			// aapt resource value: 0x7f03005e
			public const int create_hotspot_spinner_layout = 2130903134;
			
			// aapt resource value: 0x7f03005f
			public const int create_profile = 2130903135;
			
			// aapt resource value: 0x7f030060
			public const int cropimage = 2130903136;
			
			// aapt resource value: 0x7f030061
			public const int cta_dialog = 2130903137;
			
			// aapt resource value: 0x7f030062
			public const int custom_pack_content = 2130903138;
			
			// aapt resource value: 0x7f030063
			public const int custom_pack_list_view = 2130903139;
			
			// aapt resource value: 0x7f030064
			public const int custom_pack_post_content = 2130903140;
			
			// aapt resource value: 0x7f030065
			public const int custom_progress_dialog = 2130903141;
			
			// aapt resource value: 0x7f030066
			public const int custom_sticker_grid_cell = 2130903142;
			
			// aapt resource value: 0x7f030067
			public const int custom_sticker_grid_checkcell = 2130903143;
			
			// aapt resource value: 0x7f030068
			public const int custom_sticker_grid_xcell = 2130903144;
			
			// aapt resource value: 0x7f030069
			public const int custom_stickers_row = 2130903145;
			
			// aapt resource value: 0x7f03006a
			public const int developer_game_demo_tools_fragment = 2130903146;
			
			// aapt resource value: 0x7f03006b
			public const int developer_view_pager_fragment = 2130903147;
			
			// aapt resource value: 0x7f03006c
			public const int drawer_app_item = 2130903148;
			
			// aapt resource value: 0x7f03006d
			public const int drawer_fragment = 2130903149;
			
			// aapt resource value: 0x7f03006e
			public const int EditorFrame = 2130903150;
			
			// aapt resource value: 0x7f03006f
			public const int EditorHub = 2130903151;
			
			// aapt resource value: 0x7f030070
			public const int epl_dialog = 2130903152;
			
			// aapt resource value: 0x7f030071
			public const int epl_first_popup = 2130903153;
			
			// aapt resource value: 0x7f030072
			public const int epl_second_popup = 2130903154;
			
			// aapt resource value: 0x7f030073
			public const int epl_third_popup = 2130903155;
			
			// aapt resource value: 0x7f030074
			public const int favorites_fragment = 2130903156;
			
			// aapt resource value: 0x7f030075
			public const int favorites_fragment_item = 2130903157;
			
			// aapt resource value: 0x7f030076
			public const int favorites_fragment_section_header = 2130903158;
			
			// aapt resource value: 0x7f030077
			public const int feed_fragment = 2130903159;
			
			// aapt resource value: 0x7f030078
			public const int feed_header = 2130903160;
			
			// aapt resource value: 0x7f030079
			public const int feed_settings_chatsetting_fragment = 2130903161;
			
			// aapt resource value: 0x7f03007a
			public const int feed_settings_chatsetting_header = 2130903162;
			
			// aapt resource value: 0x7f03007b
			public const int feed_settings_chatsetting_item = 2130903163;
			
			// aapt resource value: 0x7f03007c
			public const int feed_settings_details_fragment = 2130903164;
			
			// aapt resource value: 0x7f03007d
			public const int feed_settings_details_fragment_add_member = 2130903165;
			
			// aapt resource value: 0x7f03007e
			public const int feed_settings_details_fragment_header = 2130903166;
			
			// aapt resource value: 0x7f03007f
			public const int feed_settings_details_fragment_member_item = 2130903167;
			
			// aapt resource value: 0x7f030080
			public const int feed_settings_fragment = 2130903168;
			
			// aapt resource value: 0x7f030081
			public const int feed_settings_photos_fragment = 2130903169;
			
			// aapt resource value: 0x7f030082
			public const int feed_settings_photos_item = 2130903170;
			
			// aapt resource value: 0x7f030083
			public const int feed_settings_share_fragment = 2130903171;
			
			// aapt resource value: 0x7f030084
			public const int FeedActivity = 2130903172;
			
			// aapt resource value: 0x7f030085
			public const int FeedItemCenter = 2130903173;
			
			// aapt resource value: 0x7f030086
			public const int FeedItemCenterTransparent = 2130903174;
			
			// aapt resource value: 0x7f030087
			public const int FeedItemLeft = 2130903175;
			
			// aapt resource value: 0x7f030088
			public const int FeedItemRight = 2130903176;
			
			// aapt resource value: 0x7f030089
			public const int feedlist_arcade_banner = 2130903177;
			
			// aapt resource value: 0x7f03008a
			public const int feedlist_banner = 2130903178;
			
			// aapt resource value: 0x7f03008b
			public const int feedlist_fragment = 2130903179;
			
			// aapt resource value: 0x7f03008c
			public const int FeedListItem = 2130903180;
			
			// aapt resource value: 0x7f03008d
			public const int FeedListNearbyItem = 2130903181;
			
			// aapt resource value: 0x7f03008e
			public const int FontSelectItem = 2130903182;
			
			// aapt resource value: 0x7f03008f
			public const int gallery_comment_row = 2130903183;
			
			// aapt resource value: 0x7f030090
			public const int gallery_comments = 2130903184;
			
			// aapt resource value: 0x7f030091
			public const int gallery_comments_likes = 2130903185;
			
			// aapt resource value: 0x7f030092
			public const int gallery_main = 2130903186;
			
			// aapt resource value: 0x7f030093
			public const int game_best_scores = 2130903187;
			
			// aapt resource value: 0x7f030094
			public const int game_details_fragment = 2130903188;
			
			// aapt resource value: 0x7f030095
			public const int game_details_fragment_old = 2130903189;
			
			// aapt resource value: 0x7f030096
			public const int game_details_header = 2130903190;
			
			// aapt resource value: 0x7f030097
			public const int game_download = 2130903191;
			
			// aapt resource value: 0x7f030098
			public const int game_gamer_profile = 2130903192;
			
			// aapt resource value: 0x7f030099
			public const int game_leaderboard = 2130903193;
			
			// aapt resource value: 0x7f03009a
			public const int game_list_header = 2130903194;
			
			// aapt resource value: 0x7f03009b
			public const int game_my_gamer_profile = 2130903195;
			
			// aapt resource value: 0x7f03009c
			public const int game_my_played_item = 2130903196;
			
			// aapt resource value: 0x7f03009d
			public const int game_no_profile_thumbnail_prompt = 2130903197;
			
			// aapt resource value: 0x7f03009e
			public const int game_played_footer = 2130903198;
			
			// aapt resource value: 0x7f03009f
			public const int game_played_header = 2130903199;
			
			// aapt resource value: 0x7f0300a0
			public const int game_played_item = 2130903200;
			
			// aapt resource value: 0x7f0300a1
			public const int game_profile_recent_challenger = 2130903201;
			
			// aapt resource value: 0x7f0300a2
			public const int game_screenshot = 2130903202;
			
			// aapt resource value: 0x7f0300a3
			public const int GameListItem = 2130903203;
			
			// aapt resource value: 0x7f0300a4
			public const int GamePickerItem = 2130903204;
			
			// aapt resource value: 0x7f0300a5
			public const int gamer_profile = 2130903205;
			
			// aapt resource value: 0x7f0300a6
			public const int gamer_profile_header = 2130903206;
			
			// aapt resource value: 0x7f0300a7
			public const int gamer_profile_menu_button = 2130903207;
			
			// aapt resource value: 0x7f0300a8
			public const int games_list_fragment = 2130903208;
			
			// aapt resource value: 0x7f0300a9
			public const int games_picker_fragment = 2130903209;
			
			// aapt resource value: 0x7f0300aa
			public const int games_view_pager_fragment = 2130903210;
			
			// aapt resource value: 0x7f0300ab
			public const int gif_search_dialog = 2130903211;
			
			// aapt resource value: 0x7f0300ac
			public const int gif_search_layout = 2130903212;
			
			// aapt resource value: 0x7f0300ad
			public const int group_hotspot_intro_fragment = 2130903213;
			
			// aapt resource value: 0x7f0300ae
			public const int group_hotspot_omletid_fragment = 2130903214;
			
			// aapt resource value: 0x7f0300af
			public const int group_hotspots_fragment = 2130903215;
			
			// aapt resource value: 0x7f0300b0
			public const int group_hotspots_fragment_group_item = 2130903216;
			
			// aapt resource value: 0x7f0300b1
			public const int group_hotspots_list_section_header = 2130903217;
			
			// aapt resource value: 0x7f0300b2
			public const int GroupHotspotsMap = 2130903218;
			
			// aapt resource value: 0x7f0300b3
			public const int highscore_content = 2130903219;
			
			// aapt resource value: 0x7f0300b4
			public const int home_phone = 2130903220;
			
			// aapt resource value: 0x7f0300b5
			public const int home_tablet = 2130903221;
			
			// aapt resource value: 0x7f0300b6
			public const int hotspot_cluster_fragment = 2130903222;
			
			// aapt resource value: 0x7f0300b7
			public const int hotspots_list_button = 2130903223;
			
			// aapt resource value: 0x7f0300b8
			public const int hotspots_map_button = 2130903224;
			
			// aapt resource value: 0x7f0300b9
			public const int ilbc_content = 2130903225;
			
			// aapt resource value: 0x7f0300ba
			public const int image_search_dialog = 2130903226;
			
			// aapt resource value: 0x7f0300bb
			public const int image_search_layout = 2130903227;
			
			// aapt resource value: 0x7f0300bc
			public const int imoji_search_layout = 2130903228;
			
			// aapt resource value: 0x7f0300bd
			public const int input_bar = 2130903229;
			
			// aapt resource value: 0x7f0300be
			public const int leaderboard_footer = 2130903230;
			
			// aapt resource value: 0x7f0300bf
			public const int leaderboard_item = 2130903231;
			
			// aapt resource value: 0x7f0300c0
			public const int leaderboard_more_item = 2130903232;
			
			// aapt resource value: 0x7f0300c1
			public const int legal_user_privacy = 2130903233;
			
			// aapt resource value: 0x7f0300c2
			public const int magic_leaderboard_item = 2130903234;
			
			// aapt resource value: 0x7f0300c3
			public const int main_fragment = 2130903235;
			
			// aapt resource value: 0x7f0300c4
			public const int MakeSticker = 2130903236;
			
			// aapt resource value: 0x7f0300c5
			public const int MakeStickerGestureTip = 2130903237;
			
			// aapt resource value: 0x7f0300c6
			public const int MakeStickerPreview = 2130903238;
			
			// aapt resource value: 0x7f0300c7
			public const int MapProvider = 2130903239;
			
			// aapt resource value: 0x7f0300c8
			public const int menu_frame = 2130903240;
			
			// aapt resource value: 0x7f0300c9
			public const int menu_frame_two = 2130903241;
			
			// aapt resource value: 0x7f0300ca
			public const int MenuViewWithNotifications = 2130903242;
			
			// aapt resource value: 0x7f0300cb
			public const int more_apps = 2130903243;
			
			// aapt resource value: 0x7f0300cc
			public const int nearby_game_challenge_fragment = 2130903244;
			
			// aapt resource value: 0x7f0300cd
			public const int nearby_game_challenge_item = 2130903245;
			
			// aapt resource value: 0x7f0300ce
			public const int NotificationFrequency = 2130903246;
			
			// aapt resource value: 0x7f0300cf
			public const int NotificationProvider = 2130903247;
			
			// aapt resource value: 0x7f0300d0
			public const int notifications_fragment = 2130903248;
			
			// aapt resource value: 0x7f0300d1
			public const int notifications_fragment_item = 2130903249;
			
			// aapt resource value: 0x7f0300d2
			public const int notifications_menu_button = 2130903250;
			
			// aapt resource value: 0x7f0300d3
			public const int personal_profile = 2130903251;
			
			// aapt resource value: 0x7f0300d4
			public const int pin_switch = 2130903252;
			
			// aapt resource value: 0x7f0300d5
			public const int prompt_add_friend_activity = 2130903253;
			
			// aapt resource value: 0x7f0300d6
			public const int RenderJiffyGif = 2130903254;
			
			// aapt resource value: 0x7f0300d7
			public const int sayhi_fragment = 2130903255;
			
			// aapt resource value: 0x7f0300d8
			public const int sayhi_fragment_item = 2130903256;
			
			// aapt resource value: 0x7f0300d9
			public const int settings_fragment = 2130903257;
			
			// aapt resource value: 0x7f0300da
			public const int settings_fragment_footer = 2130903258;
			
			// aapt resource value: 0x7f0300db
			public const int settings_fragment_header_item = 2130903259;
			
			// aapt resource value: 0x7f0300dc
			public const int settings_fragment_item = 2130903260;
			
			// aapt resource value: 0x7f0300dd
			public const int settings_fragment_switch_item = 2130903261;
			
			// aapt resource value: 0x7f0300de
			public const int share_dialog_picker = 2130903262;
			
			// aapt resource value: 0x7f0300df
			public const int share_dialog_sender = 2130903263;
			
			// aapt resource value: 0x7f0300e0
			public const int share_feed_item = 2130903264;
			
			// aapt resource value: 0x7f0300e1
			public const int sidebar_fragment = 2130903265;
			
			// aapt resource value: 0x7f0300e2
			public const int signup_alternative = 2130903266;
			
			// aapt resource value: 0x7f0300e3
			public const int signup_confirm_email = 2130903267;
			
			// aapt resource value: 0x7f0300e4
			public const int signup_confirm_google = 2130903268;
			
			// aapt resource value: 0x7f0300e5
			public const int signup_confirm_pin = 2130903269;
			
			// aapt resource value: 0x7f0300e6
			public const int signup_fragment = 2130903270;
			
			// aapt resource value: 0x7f0300e7
			public const int signup_main = 2130903271;
			
			// aapt resource value: 0x7f0300e8
			public const int signup_panel = 2130903272;
			
			// aapt resource value: 0x7f0300e9
			public const int signup_section_email = 2130903273;
			
			// aapt resource value: 0x7f0300ea
			public const int signup_section_phone = 2130903274;
			
			// aapt resource value: 0x7f0300eb
			public const int signup_section_separator = 2130903275;
			
			// aapt resource value: 0x7f0300ec
			public const int simple_image_item = 2130903276;
			
			// aapt resource value: 0x7f0300ed
			public const int simple_spinner_dropdown_item = 2130903277;
			
			// aapt resource value: 0x7f0300ee
			public const int simple_spinner_item = 2130903278;
			
			// aapt resource value: 0x7f0300ef
			public const int slidingmenumain = 2130903279;
			
			// aapt resource value: 0x7f0300f0
			public const int SoundAndVibrate = 2130903280;
			
			// aapt resource value: 0x7f0300f1
			public const int splash_screen_arcade = 2130903281;
			
			// aapt resource value: 0x7f0300f2
			public const int sso_confirm_activity = 2130903282;
			
			// aapt resource value: 0x7f0300f3
			public const int sticker_store_main = 2130903283;
			
			// aapt resource value: 0x7f0300f4
			public const int stickers_fragment = 2130903284;
			
			// aapt resource value: 0x7f0300f5
			public const int stickers_preview_layout = 2130903285;
			
			// aapt resource value: 0x7f0300f6
			public const int stickers_row_layout = 2130903286;
			
			// aapt resource value: 0x7f0300f7
			public const int support_simple_spinner_dropdown_item = 2130903287;
			
			// aapt resource value: 0x7f0300f8
			public const int system_alert_content = 2130903288;
			
			// aapt resource value: 0x7f0300f9
			public const int TextPopup = 2130903289;
			
			// aapt resource value: 0x7f0300fa
			public const int triple_pane = 2130903290;
			
			// aapt resource value: 0x7f0300fb
			public const int tutorial_dialog = 2130903291;
			
			// aapt resource value: 0x7f0300fc
			public const int user_profile = 2130903292;
			
			// aapt resource value: 0x7f0300fd
			public const int user_profile_chat = 2130903293;
			
			// aapt resource value: 0x7f0300fe
			public const int user_profile_header = 2130903294;
			
			// aapt resource value: 0x7f0300ff
			public const int user_profile_identity = 2130903295;
			
			// aapt resource value: 0x7f030100
			public const int wearable_edit_layout = 2130903296;
			
			// aapt resource value: 0x7f030101
			public const int wearable_text_item = 2130903297;
			
			// aapt resource value: 0x7f030102
			public const int world_leaderboard_fragment = 2130903298;
			
			// aapt resource value: 0x7f030103
			public const int zxingscanneractivitylayout = 2130903299;
			
			// aapt resource value: 0x7f030104
			public const int zxingscannerfragmentlayout = 2130903300;
			
			/// <summary>
			/// Runs once, on the first access to a static member of Layout that is not a constant.
			/// Const reads are resolved at compile time and do not trigger it.
			/// </summary>
			static Layout()
			{
				// Refreshes the resource id values through the Xamarin.Android runtime when the
				// Layout type is initialized.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// A private constructor keeps Layout from being instantiated.
			/// </summary>
			private Layout()
			{
			}
		}
		
		/// <summary>
		/// Menu resource identifiers use type byte 0x0f. For example, address_book_contacts is
		/// 0x7f0f0000 = 2131689472 and user_profile is 0x7f0f001a = 2131689498, which gives 27
		/// entries. The menu user_profile and the layout user_profile are different ids, because
		/// the type byte differs (0x0f versus 0x03). Identical names in different nested classes
		/// therefore never collide.
		/// </summary>
		public partial class Menu
		{
			
			// aapt resource value: 0x7f0f0000
			public const int address_book_contacts = 2131689472;
			
			// aapt resource value: 0x7f0f0001
			public const int android_wear = 2131689473;
			
			// aapt resource value: 0x7f0f0002
			public const int challenge_received = 2131689474;
			
			// aapt resource value: 0x7f0f0003
			public const int chat = 2131689475;
			
			// aapt resource value: 0x7f0f0004
			public const int chatlist = 2131689476;
			
			// aapt resource value: 0x7f0f0005
			public const int contacts = 2131689477;
			
			// aapt resource value: 0x7f0f0006
			public const int custom_pack_done_button = 2131689478;
			
			// aapt resource value: 0x7f0f0007
			public const int custom_pack_edit_button = 2131689479;
			
			// aapt resource value: 0x7f0f0008
			public const int custom_pack_next_button = 2131689480;
			
			// aapt resource value: 0x7f0f0009
			public const int custom_sticker_next = 2131689481;
			
			// aapt resource value: 0x7f0f000a
			public const int custom_sticker_save = 2131689482;
			
			// aapt resource value: 0x7f0f000b
			public const int done = 2131689483;
			
			// aapt resource value: 0x7f0f000c
			public const int editor = 2131689484;
			
			// aapt resource value: 0x7f0f000d
			public const int editor_hub = 2131689485;
			
			// aapt resource value: 0x7f0f000e
			public const int feed_settings_album_menu = 2131689486;
			
			// aapt resource value: 0x7f0f000f
			public const int gameslist = 2131689487;
			
			// aapt resource value: 0x7f0f0010
			public const int home = 2131689488;
			
			// aapt resource value: 0x7f0f0011
			public const int hotspots = 2131689489;
			
			// aapt resource value: 0x7f0f0012
			public const int hotspots_list = 2131689490;
			
			// aapt resource value: 0x7f0f0013
			public const int hotspots_no_map = 2131689491;
			
			// aapt resource value: 0x7f0f0014
			public const int main = 2131689492;
			
			// aapt resource value: 0x7f0f0015
			public const int main_menu = 2131689493;
			
			// aapt resource value: 0x7f0f0016
			public const int make_custom_pack = 2131689494;
			
			// aapt resource value: 0x7f0f0017
			public const int nearby_game_challenge = 2131689495;
			
			// aapt resource value: 0x7f0f0018
			public const int share = 2131689496;
			
			// aapt resource value: 0x7f0f0019
			public const int simple_web = 2131689497;
			
			// aapt resource value: 0x7f0f001a
			public const int user_profile = 2131689498;
			
			/// <summary>
			/// Runs once, on the first access to a static member of Menu that is not a constant. It
			/// does not run for reads of the const fields above.
			/// </summary>
			static Menu()
			{
				// Refreshes the resource id values through the Xamarin.Android runtime when the
				// Menu type is initialized.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// A private constructor keeps Menu from being instantiated.
			/// </summary>
			private Menu()
			{
			}
		}
		
		/// <summary>
		/// Raw resource identifiers use type byte 0x06, for files that are packaged without
		/// processing. For example, cling1 is 0x7f060000 = 2131099648, and the three entries run
		/// from index 0 to 2.
		/// </summary>
		public class Raw
		{
			
			// aapt resource value: 0x7f060000
			public const int cling1 = 2131099648;
			
			// aapt resource value: 0x7f060001
			public const int cling2 = 2131099649;
			
			// aapt resource value: 0x7f060002
			public const int gtm_analytics = 2131099650;
			
			/// <summary>
			/// Runs once, on the first access to a static member of Raw that is not a constant.
			/// Const reads do not trigger it.
			/// </summary>
			static Raw()
			{
				// Refreshes the resource id values through the Xamarin.Android runtime when the
				// Raw type is initialized.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// A private constructor keeps Raw from being instantiated.
			/// </summary>
			private Raw()
			{
			}
		}
	}
}
#pragma warning restore 1591
