#pragma warning disable 1591

namespace App.Droid {

	/// <summary>
	/// Resource ids that the A-C screens, the picture editor and the contact sync adapter look up
	/// and the first commit's generated pieces of this class do not hold. Each kind keeps its aapt
	/// type byte (Animator, which the class lacks, takes the next free one); the new entries are
	/// numbered from 0x1000 within it, clear of the generated ones, in name order. The layouts and
	/// values they name are under Resources/.
	/// </summary>
	public partial class Resource {
		
		public partial class Animation {
			public const int close_enter = 2130972672;
			public const int close_exit = 2130972673;
			public const int fade_noop = 2130972674;
			public const int go_bottom_anim = 2130972675;
			public const int go_top_anim = 2130972676;
			public const int jump_out = 2130972677;
			public const int jump_to_middle = 2130972678;
			public const int slide_in = 2130972679;
			public const int slide_in_bottom = 2130972680;
			public const int slide_in_from_bottom = 2130972681;
			public const int slide_in_up = 2130972682;
			public const int slide_out = 2130972683;
			public const int slide_out_bottom = 2130972684;
			public const int slide_out_to_bottom = 2130972685;
			public const int slide_out_up = 2130972686;
		}
		
		public partial class Animator {
			public const int my_popup_animator = 2131759104;
			public const int my_popup_animator_emphasized = 2131759105;
			public const int my_popup_animator_out = 2131759106;
			public const int no_change = 2131759107;
			public const int slide_in_right = 2131759108;
		}
		
		public partial class Color {
			public const int std_action_bar_color = 2131234816;
			public const int std_light_text_color = 2131234817;
		}
		
		public partial class Dimension {
			public const int application_drawer_grid_spacing = 2131365888;
			public const int application_drawer_height = 2131365889;
			public const int application_drawer_padding = 2131365890;
			public const int preview_stickerHeight = 2131365891;
		}
		
		public partial class Drawable {
			public const int bkg_meme = 2130841600;
			public const int brush_highlight = 2130841601;
			public const int btn_add_sticker = 2130841602;
			public const int btn_add_sticker_pressed = 2130841603;
			public const int btn_add_text_off = 2130841604;
			public const int btn_add_text_on = 2130841605;
			public const int btn_delete_disabled = 2130841606;
			public const int btn_delete_off = 2130841607;
			public const int btn_delete_on = 2130841608;
			public const int btn_edit_color_off = 2130841609;
			public const int btn_edit_color_on = 2130841610;
			public const int btn_edit_font_off = 2130841611;
			public const int btn_edit_font_on = 2130841612;
			public const int btn_flip_horizontal_disabled = 2130841613;
			public const int btn_flip_horizontal_off = 2130841614;
			public const int btn_flip_horizontal_on = 2130841615;
			public const int btn_flip_vertical_disabled = 2130841616;
			public const int btn_flip_vertical_off = 2130841617;
			public const int btn_flip_vertical_on = 2130841618;
			public const int btn_layer_down_disabled = 2130841619;
			public const int btn_layer_down_off = 2130841620;
			public const int btn_layer_down_on = 2130841621;
			public const int btn_layer_up_disabled = 2130841622;
			public const int btn_layer_up_off = 2130841623;
			public const int btn_layer_up_on = 2130841624;
			public const int callout_tan_pressed = 2130841625;
			public const int DeleteText = 2130841626;
			public const int divider_horizontal_holo_light = 2130841627;
			public const int edit_options_meme = 2130841628;
			public const int edit_options_more = 2130841629;
			public const int edit_options_sticker = 2130841630;
			public const int edit_options_tool_draw = 2130841631;
			public const int edit_options_tool_text = 2130841632;
			public const int edit_red_arrow = 2130841633;
			public const int edit_red_tips_bg = 2130841634;
			public const int emailacct_selector = 2130841635;
			public const int eraser_highlight = 2130841636;
			public const int eraser_normal = 2130841637;
			public const int fairy = 2130841638;
			public const int fbacct_selector = 2130841639;
			public const int ghost = 2130841640;
			public const int gold_glow = 2130841641;
			public const int GreenButton = 2130841642;
			public const int Heart = 2130841643;
			public const int heart_outline = 2130841644;
			public const int ic_action_user = 2130841645;
			public const int ic_email_circle_selector = 2130841646;
			public const int ic_facebook_circle_selector = 2130841647;
			public const int ic_google_circle_selector = 2130841648;
			public const int ic_huaweiid_selector = 2130841649;
			public const int ic_menu_addbook = 2130841650;
			public const int ic_menu_aviary = 2130841651;
			public const int ic_menu_facebook = 2130841652;
			public const int ic_menu_picsay = 2130841653;
			public const int ic_phone_circle_selector = 2130841654;
			public const int ic_qrcode = 2130841655;
			public const int ic_search_gray = 2130841656;
			public const int icon_add_other_collected = 2130841657;
			public const int icon_scant = 2130841658;
			public const int iconAppInformationHeartEmpty = 2130841659;
			public const int iconAppInformationHeartFull = 2130841660;
			public const int match_drawn = 2130841661;
			public const int match_lose = 2130841662;
			public const int match_win = 2130841663;
			public const int multi_listitem_state = 2130841664;
			public const int my_pfp = 2130841665;
			public const int no_chats_updated = 2130841666;
			public const int omlet_robot = 2130841667;
			public const int phoneacct_selector = 2130841668;
			public const int pin_selected = 2130841669;
			public const int pin_unselected = 2130841670;
			public const int pothead = 2130841671;
			public const int ProgressButton = 2130841672;
			public const int results_area_drawn = 2130841673;
			public const int results_area_lose = 2130841674;
			public const int results_area_run_away = 2130841675;
			public const int results_area_win = 2130841676;
			public const int rotate_scale_icon = 2130841677;
			public const int roundedGreenButton = 2130841678;
			public const int roundedWhiteEditBoxNoBack = 2130841679;
			public const int run_away = 2130841680;
			public const int search_center_icon = 2130841681;
			public const int searchbox_icon = 2130841682;
			public const int sendstack = 2130841683;
			public const int separator_background = 2130841684;
			public const int stackicon = 2130841685;
			public const int tooltip_paint = 2130841686;
			public const int tooltips_indicator = 2130841687;
		}
		
		public partial class Id {
			public const int accept_button = 2131431424;
			public const int action_report = 2131431425;
			public const int ActivityAppInformation_FrameContainer = 2131431426;
			public const int add = 2131431427;
			public const int add_feed_members_container = 2131431428;
			public const int AddCustomSticker = 2131431429;
			public const int AddFriendButton = 2131431430;
			public const int addressbook_lists = 2131431431;
			public const int addressbook_search = 2131431432;
			public const int all_apps_list_view = 2131431433;
			public const int all_apps_search_box = 2131431434;
			public const int app_drawer_pin = 2131431435;
			public const int app_drawer_publisher_subtitle = 2131431436;
			public const int app_drawer_rating = 2131431437;
			public const int app_drawer_title = 2131431438;
			public const int AppInformationFragment_AppName = 2131431439;
			public const int AppInformationFragment_AppPublisher = 2131431440;
			public const int AppInformationFragment_AppRating = 2131431441;
			public const int AppInformationFragment_Description = 2131431442;
			public const int AppInformationFragment_HeartIcon = 2131431443;
			public const int AppInformationFragment_Icon = 2131431444;
			public const int AppInformationFragment_launchButton = 2131431445;
			public const int AppInformationFragment_unpinButton = 2131431446;
			public const int appPager = 2131431447;
			public const int arcadeIntroButton = 2131431448;
			public const int arcadeIntroChallengeImage = 2131431449;
			public const int arcadeIntroChallengeText = 2131431450;
			public const int arcadeIntroContentFrame = 2131431451;
			public const int arcadeIntroContentFrameShadow = 2131431452;
			public const int arcadeIntroHeaderSubtitle = 2131431453;
			public const int arcadeIntroHeaderTitle = 2131431454;
			public const int arcadeIntroNoNow = 2131431455;
			public const int arcadeIntroOpponent1 = 2131431456;
			public const int arcadeIntroOpponent2 = 2131431457;
			public const int arcadeIntroOpponent3 = 2131431458;
			public const int arcadeIntroOpponentIcon1 = 2131431459;
			public const int arcadeIntroOpponentIcon2 = 2131431460;
			public const int arcadeIntroOpponentIcon3 = 2131431461;
			public const int arcadeIntroVsText = 2131431462;
			public const int arcadeIntroWelcomeFrame = 2131431463;
			public const int arcadeIntroWelcomeMessage = 2131431464;
			public const int arcadeIntroWelcomeSubtitle = 2131431465;
			public const int arcadeIntroWelcomeTitle = 2131431466;
			public const int arcadeIntroYou = 2131431467;
			public const int arcadeIntroYouIcon = 2131431468;
			public const int arcadeIntroYouName = 2131431469;
			public const int arcatdeIntroOpponentName1 = 2131431470;
			public const int aviaryDemoButton = 2131431471;
			public const int bg_win_lose_drawn = 2131431472;
			public const int blockedContactsListView = 2131431473;
			public const int broadcast = 2131431474;
			public const int btn_stroke_0 = 2131431475;
			public const int btn_stroke_1 = 2131431476;
			public const int btn_stroke_2 = 2131431477;
			public const int btn_stroke_3 = 2131431478;
			public const int btn_stroke_4 = 2131431479;
			public const int btn_stroke_5 = 2131431480;
			public const int button_checkin_send = 2131431481;
			public const int button_logout = 2131431482;
			public const int canvasFrame = 2131431483;
			public const int cell_games_list_item_game_name = 2131431484;
			public const int cell_games_list_item_time_stamp = 2131431485;
			public const int challenge_fragment_container = 2131431486;
			public const int challenge_my_score = 2131431487;
			public const int challenge_player_names_layout = 2131431488;
			public const int challenge_player_opponent = 2131431489;
			public const int challenge_player_opponent_message = 2131431490;
			public const int challenge_player_opponent_thumbnail = 2131431491;
			public const int challenge_player_thumbnail = 2131431492;
			public const int challenge_player_vs = 2131431493;
			public const int challenge_sent_title = 2131431494;
			public const int ChallengeButtonText = 2131431495;
			public const int challengeCountText = 2131431496;
			public const int challengee = 2131431497;
			public const int challenger = 2131431498;
			public const int challengers_navella_textview = 2131431499;
			public const int challenges_description_text_view = 2131431500;
			public const int challenges_empty_notifications = 2131431501;
			public const int challenges_list_empty_layout = 2131431502;
			public const int challenges_list_fragment_content = 2131431503;
			public const int challenges_list_item_chal_win_bar = 2131431504;
			public const int challenges_list_item_chal_win_text = 2131431505;
			public const int challenges_list_item_challenger_name = 2131431506;
			public const int challenges_list_item_challenger_thumbnail = 2131431507;
			public const int challenges_list_item_game_disclosure_indicator = 2131431508;
			public const int challenges_list_item_game_thumbnail = 2131431509;
			public const int challenges_list_item_me_thumbnail = 2131431510;
			public const int challenges_list_item_me_win_bar = 2131431511;
			public const int challenges_list_item_me_win_text = 2131431512;
			public const int challenges_no_challenges_text = 2131431513;
			public const int challenges_no_challenges_text_view = 2131431514;
			public const int challenges_notifications_text = 2131431515;
			public const int challenges_result_list_view = 2131431516;
			public const int ChallengeStatus = 2131431517;
			public const int changePhoto = 2131431518;
			public const int chatPhoto = 2131431519;
			public const int chatRoomTitle = 2131431520;
			public const int check = 2131431521;
			public const int check_invites = 2131431522;
			public const int ColorGridViewColors = 2131431523;
			public const int CompledSaveSticker = 2131431524;
			public const int connect = 2131431525;
			public const int contactInfo = 2131431526;
			public const int contactName = 2131431527;
			public const int ContactsActivityMain = 2131431528;
			public const int ContactsViewPagerIndicator = 2131431529;
			public const int ContactsViewPagerPager = 2131431530;
			public const int count = 2131431531;
			public const int count_wrapper = 2131431532;
			public const int createHotspotView = 2131431533;
			public const int createProfileTakePhoto = 2131431534;
			public const int createProfileWelcome = 2131431535;
			public const int CustomPackImage = 2131431536;
			public const int CustomPackName = 2131431537;
			public const int CustomPackText = 2131431538;
			public const int CustomStickerPackPreview_Description = 2131431539;
			public const int CustomStickerPackPreview_LastModified = 2131431540;
			public const int CustomStickerPackPreview_Name = 2131431541;
			public const int CustomStickerPackPreview_Thumb = 2131431542;
			public const int desc = 2131431543;
			public const int displayName = 2131431544;
			public const int done_menu = 2131431545;
			public const int durationDescription = 2131431546;
			public const int durationTitle = 2131431547;
			public const int edit_image_download = 2131431548;
			public const int edit_image_send_pic = 2131431549;
			public const int edit_image_take_pic = 2131431550;
			public const int editorHubMenu = 2131431551;
			public const int encodingOverlay = 2131431552;
			public const int eraser_button = 2131431553;
			public const int eulaText = 2131431554;
			public const int explanatoryMessage = 2131431555;
			public const int fastShareContactIcon = 2131431556;
			public const int fastShareItemsSelected = 2131431557;
			public const int fragment = 2131431558;
			public const int fragmentLayout = 2131431559;
			public const int GameDescription = 2131431560;
			public const int gesture_tip_layout = 2131431561;
			public const int iap_list_content = 2131431562;
			public const int iap_navella_1 = 2131431563;
			public const int iap_navella_2 = 2131431564;
			public const int icon_win_lose_drawn = 2131431565;
			public const int imagebutton_dismiss = 2131431566;
			public const int imageView_icon = 2131431567;
			public const int imageView_kickout = 2131431568;
			public const int InvitePersonButton = 2131431569;
			public const int iv_bg = 2131431570;
			public const int linearLayout_addidentities = 2131431571;
			public const int linearLayout_identities = 2131431572;
			public const int list_container = 2131431573;
			public const int listLine = 2131431574;
			public const int ListView = 2131431575;
			public const int location_custom_name = 2131431576;
			public const int location_static_map = 2131431577;
			public const int location_text = 2131431578;
			public const int locationText = 2131431579;
			public const int makestickerActTeachFrameLayout = 2131431580;
			public const int MakeStickerPreviewImageView = 2131431581;
			public const int MeLayout = 2131431582;
			public const int menuitem_help = 2131431583;
			public const int MeProfileImage = 2131431584;
			public const int MeScore = 2131431585;
			public const int message_button = 2131431586;
			public const int message_button_layout = 2131431587;
			public const int MessageButton = 2131431588;
			public const int MessageButtonLayout = 2131431589;
			public const int MessageButtonText = 2131431590;
			public const int MeWinImage = 2131431591;
			public const int move_text = 2131431592;
			public const int mute = 2131431593;
			public const int NameView = 2131431594;
			public const int new_chat = 2131431595;
			public const int no_challenges_layout = 2131431596;
			public const int no_challenges_textview = 2131431597;
			public const int no_challenges_textview_needtoplay = 2131431598;
			public const int no_chats_wrapper = 2131431599;
			public const int no_exact_name_match = 2131431600;
			public const int no_match = 2131431601;
			public const int NoBlockedContactsSection = 2131431602;
			public const int NoPacksView = 2131431603;
			public const int notifications_challenger_icon = 2131431604;
			public const int notifications_challenger_name = 2131431605;
			public const int notifications_list = 2131431606;
			public const int notifications_timestamp = 2131431607;
			public const int omletIdText = 2131431608;
			public const int OpponentMedallionLayout = 2131431609;
			public const int OpponentProfileImage = 2131431610;
			public const int OpponentScore = 2131431611;
			public const int OpponentWinImage = 2131431612;
			public const int paint_tip_layout = 2131431613;
			public const int pass_button = 2131431614;
			public const int pen_button = 2131431615;
			public const int pending_challenge_player = 2131431616;
			public const int pending_challenge_wants_to_friend = 2131431617;
			public const int pending_challenge_wants_to_friend_description = 2131431618;
			public const int PersonIsAddedButton = 2131431619;
			public const int PersonIsInvitedButton = 2131431620;
			public const int picsayDemoButton = 2131431621;
			public const int pinDescription = 2131431622;
			public const int pinSwitch = 2131431623;
			public const int pinTitle = 2131431624;
			public const int previewImage = 2131431625;
			public const int PrincipalView = 2131431626;
			public const int ProfilePictureView = 2131431627;
			public const int progressText = 2131431628;
			public const int request_list_view = 2131431629;
			public const int score_title_text = 2131431630;
			public const int selection_members_container = 2131431631;
			public const int selection_members_container_ghost = 2131431632;
			public const int selection_members_name = 2131431633;
			public const int setNameEditText = 2131431634;
			public const int setProfileImageView = 2131431635;
			public const int start_elvora = 2131431636;
			public const int startchat_fam = 2131431637;
			public const int status = 2131431638;
			public const int textview_accountmanagement_desc = 2131431639;
			public const int textview_AddID_desc = 2131431640;
			public const int textView_identity_name = 2131431641;
			public const int textView_identity_value = 2131431642;
			public const int textView_item = 2131431643;
			public const int textView_omletid = 2131431644;
			public const int textView_omletid_desc = 2131431645;
			public const int titles = 2131431646;
			public const int TitleView = 2131431647;
			public const int top_btns = 2131431648;
			public const int userNameText = 2131431649;
			public const int userpicture = 2131431650;
			public const int zoom_text = 2131431651;
		}
		
		public partial class Layout {
			public const int accountmanagement_layout = 2130907136;
			public const int all_apps_row_view = 2130907137;
			public const int all_apps_view = 2130907138;
			public const int challenge_item = 2130907139;
			public const int challengecompleted = 2130907140;
			public const int ChallengesListLayout = 2130907141;
			public const int CheckinTile = 2130907142;
			public const int ComboMediaSearchActivity = 2130907143;
			public const int ContactsActivityLayout = 2130907144;
			public const int CreateHotspotActivity = 2130907145;
			public const int custom_pack_info = 2130907146;
			public const int CustomStickerPackPreview = 2130907147;
			public const int CustomStickerPacks = 2130907148;
			public const int empty_fragment = 2130907149;
			public const int fastshare_grid_item = 2130907150;
			public const int introductoryAppsListItem = 2130907151;
			public const int JiffyGifLayout = 2130907152;
			public const int list_sectionheader = 2130907153;
			public const int llListMessages = 2130907154;
			public const int NearbyChallengePopup = 2130907155;
			public const int selectioncontainerview = 2130907156;
			public const int shared_list = 2130907157;
			public const int signup_omletId = 2130907158;
			public const int VStackTabView = 2130907159;
		}
		
		public partial class Menu {
			public const int CreateCustomSticker = 2131693568;
			public const int edit_image_menu = 2131693569;
			public const int empty = 2131693570;
			public const int HomeSaveMenu = 2131693571;
			public const int report = 2131693572;
			public const int scan_menu = 2131693573;
			public const int start_chat = 2131693574;
		}
		
		public partial class String {
			public const int picsay_name = 2131169280;
		}
		
		public partial class Style {
			public const int EPLDialogTheme = 2131562496;
		}
	}
}
