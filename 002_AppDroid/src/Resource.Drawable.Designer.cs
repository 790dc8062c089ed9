#pragma warning disable 1591

namespace App.Droid {
	public partial class Resource {
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int ab_up_icon = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int abc_ab_bottom_solid_dark_holo = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int abc_ab_bottom_solid_light_holo = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int abc_ab_bottom_transparent_dark_holo = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int abc_ab_bottom_transparent_light_holo = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int abc_ab_share_pack_holo_dark = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int abc_ab_share_pack_holo_light = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int abc_ab_solid_dark_holo = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int abc_ab_solid_light_holo = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int abc_ab_stacked_solid_dark_holo = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int abc_ab_stacked_solid_light_holo = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int abc_ab_stacked_transparent_dark_holo = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int abc_ab_stacked_transparent_light_holo = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int abc_ab_transparent_dark_holo = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int abc_ab_transparent_light_holo = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int abc_cab_background_bottom_holo_dark = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int abc_cab_background_bottom_holo_light = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int abc_cab_background_top_holo_dark = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int abc_cab_background_top_holo_light = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int abc_ic_ab_back_holo_dark = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int abc_ic_ab_back_holo_light = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int abc_ic_cab_done_holo_dark = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int abc_ic_cab_done_holo_light = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int abc_ic_clear = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int abc_ic_clear_disabled = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int abc_ic_clear_holo_light = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int abc_ic_clear_normal = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int abc_ic_clear_search_api_disabled_holo_light = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int abc_ic_clear_search_api_holo_light = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int abc_ic_commit_search_api_holo_dark = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int abc_ic_commit_search_api_holo_light = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int abc_ic_go = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int abc_ic_go_search_api_holo_light = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int abc_ic_menu_moreoverflow_normal_holo_dark = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int abc_ic_menu_moreoverflow_normal_holo_light = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int abc_ic_menu_share_holo_dark = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int abc_ic_menu_share_holo_light = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int abc_ic_search = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int abc_ic_search_api_holo_light = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int abc_ic_voice_search = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int abc_ic_voice_search_api_holo_light = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int abc_item_background_holo_dark = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int abc_item_background_holo_light = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int abc_list_divider_holo_dark = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int abc_list_divider_holo_light = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int abc_list_focused_holo = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int abc_list_longpressed_holo = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int abc_list_pressed_holo_dark = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int abc_list_pressed_holo_light = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int abc_list_selector_background_transition_holo_dark = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int abc_list_selector_background_transition_holo_light = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int abc_list_selector_disabled_holo_dark = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int abc_list_selector_disabled_holo_light = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int abc_list_selector_holo_dark = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int abc_list_selector_holo_light = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int abc_menu_dropdown_panel_holo_dark = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int abc_menu_dropdown_panel_holo_light = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int abc_menu_hardkey_panel_holo_dark = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int abc_menu_hardkey_panel_holo_light = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int abc_search_dropdown_dark = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int abc_search_dropdown_light = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int abc_spinner_ab_default_holo_dark = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int abc_spinner_ab_default_holo_light = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int abc_spinner_ab_disabled_holo_dark = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int abc_spinner_ab_disabled_holo_light = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int abc_spinner_ab_focused_holo_dark = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int abc_spinner_ab_focused_holo_light = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int abc_spinner_ab_holo_dark = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int abc_spinner_ab_holo_light = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int abc_spinner_ab_pressed_holo_dark = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int abc_spinner_ab_pressed_holo_light = 2130837574;
			
			// aapt resource value: 0x7f020047
			public const int abc_tab_indicator_ab_holo = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int abc_tab_selected_focused_holo = 2130837576;
			
			// aapt resource value: 0x7f020049
			public const int abc_tab_selected_holo = 2130837577;
			
			// aapt resource value: 0x7f02004a
			public const int abc_tab_selected_pressed_holo = 2130837578;
			
			// aapt resource value: 0x7f02004b
			public const int abc_tab_unselected_pressed_holo = 2130837579;
			
			// aapt resource value: 0x7f02004c
			public const int abc_textfield_search_default_holo_dark = 2130837580;
			
			// aapt resource value: 0x7f02004d
			public const int abc_textfield_search_default_holo_light = 2130837581;
			
			// aapt resource value: 0x7f02004e
			public const int abc_textfield_search_right_default_holo_dark = 2130837582;
			
			// aapt resource value: 0x7f02004f
			public const int abc_textfield_search_right_default_holo_light = 2130837583;
			
			// aapt resource value: 0x7f020050
			public const int abc_textfield_search_right_selected_holo_dark = 2130837584;
			
			// aapt resource value: 0x7f020051
			public const int abc_textfield_search_right_selected_holo_light = 2130837585;
			
			// aapt resource value: 0x7f020052
			public const int abc_textfield_search_selected_holo_dark = 2130837586;
			
			// aapt resource value: 0x7f020053
			public const int abc_textfield_search_selected_holo_light = 2130837587;
			
			// aapt resource value: 0x7f020054
			public const int abc_textfield_searchview_holo_dark = 2130837588;
			
			// aapt resource value: 0x7f020055
			public const int abc_textfield_searchview_holo_light = 2130837589;
			
			// aapt resource value: 0x7f020056
			public const int abc_textfield_searchview_right_holo_dark = 2130837590;
			
			// aapt resource value: 0x7f020057
			public const int abc_textfield_searchview_right_holo_light = 2130837591;
			
			// aapt resource value: 0x7f020058
			public const int AcceptIcon = 2130837592;
			
			// aapt resource value: 0x7f020059
			public const int account_management_button = 2130837593;
			
			// aapt resource value: 0x7f02005a
			public const int account_management_email_btn = 2130837594;
			
			// aapt resource value: 0x7f02005b
			public const int account_management_fb_btn = 2130837595;
			
			// aapt resource value: 0x7f02005c
			public const int account_management_phone_btn = 2130837596;
			
			// aapt resource value: 0x7f02005d
			public const int account_management_rounded_corner = 2130837597;
			
			// aapt resource value: 0x7f02005e
			public const int action_bar_item = 2130837598;
			
			// aapt resource value: 0x7f02005f
			public const int action_bar_item_transparent = 2130837599;
			
			// aapt resource value: 0x7f020060
			public const int action_checkin = 2130837600;
			
			// aapt resource value: 0x7f020061
			public const int action_like = 2130837601;
			
			// aapt resource value: 0x7f020062
			public const int action_open_omlet = 2130837602;
			
			// aapt resource value: 0x7f020063
			public const int action_voicereply = 2130837603;
			
			// aapt resource value: 0x7f020064
			public const int add_feed_member_chip_background = 2130837604;
			
			// aapt resource value: 0x7f020065
			public const int add_from_address_book = 2130837605;
			
			// aapt resource value: 0x7f020066
			public const int add_from_facebook = 2130837606;
			
			// aapt resource value: 0x7f020067
			public const int add_sticker = 2130837607;
			
			// aapt resource value: 0x7f020068
			public const int appDrawerIcon = 2130837608;
			
			// aapt resource value: 0x7f020069
			public const int arcade_intro_frame_bg = 2130837609;
			
			// aapt resource value: 0x7f02006a
			public const int arcade_intro_frame_bg_shadow = 2130837610;
			
			// aapt resource value: 0x7f02006b
			public const int arcade_launcher_icon = 2130837611;
			
			// aapt resource value: 0x7f02006c
			public const int arrow_bottom = 2130837612;
			
			// aapt resource value: 0x7f02006d
			public const int arrow_top = 2130837613;
			
			// aapt resource value: 0x7f02006e
			public const int aviary = 2130837614;
			
			// aapt resource value: 0x7f02006f
			public const int background_game_challenge_waiting = 2130837615;
			
			// aapt resource value: 0x7f020070
			public const int baidu_infowindow_popup_down = 2130837616;
			
			// aapt resource value: 0x7f020071
			public const int baidu_infowindow_popup_middle = 2130837617;
			
			// aapt resource value: 0x7f020072
			public const int baidu_locate_me = 2130837618;
			
			// aapt resource value: 0x7f020073
			public const int baidupcs = 2130837619;
			
			// aapt resource value: 0x7f020074
			public const int beta_icon = 2130837620;
			
			// aapt resource value: 0x7f020075
			public const int bg_arcade_banner = 2130837621;
			
			// aapt resource value: 0x7f020076
			public const int bg_empty = 2130837622;
			
			// aapt resource value: 0x7f020077
			public const int bg_feed_default = 2130837623;
			
			// aapt resource value: 0x7f020078
			public const int bg_game_challenge_result_bottomlight = 2130837624;
			
			// aapt resource value: 0x7f020079
			public const int bg_game_challenge_result_toplight = 2130837625;
			
			// aapt resource value: 0x7f02007a
			public const int bg_game_challenge_sent_toplight = 2130837626;
			
			// aapt resource value: 0x7f02007b
			public const int bg_logingame_1 = 2130837627;
			
			// aapt resource value: 0x7f02007c
			public const int bg_logingame_2_for_text = 2130837628;
			
			// aapt resource value: 0x7f02007d
			public const int bg_logingame_3_for_btn = 2130837629;
			
			// aapt resource value: 0x7f02007e
			public const int bg_sidebar_item = 2130837630;
			
			// aapt resource value: 0x7f02007f
			public const int bg_wear_welcome = 2130837631;
			
			// aapt resource value: 0x7f020080
			public const int black_gradient_alpha_layer_bottom = 2130837632;
			
			// aapt resource value: 0x7f020081
			public const int black_gradient_alpha_layer_top = 2130837633;
			
			// aapt resource value: 0x7f020082
			public const int Block = 2130837634;
			
			// aapt resource value: 0x7f020083
			public const int block_icon = 2130837635;
			
			// aapt resource value: 0x7f020084
			public const int block_icon_active = 2130837636;
			
			// aapt resource value: 0x7f020085
			public const int block_icon_disable = 2130837637;
			
			// aapt resource value: 0x7f020086
			public const int blue_white_bg = 2130837638;
			
			// aapt resource value: 0x7f020087
			public const int Border = 2130837639;
			
			// aapt resource value: 0x7f020088
			public const int box = 2130837640;
			
			// aapt resource value: 0x7f020089
			public const int brand_panel_bottom_layer = 2130837641;
			
			// aapt resource value: 0x7f02008a
			public const int broadcast_cancel_button = 2130837642;
			
			// aapt resource value: 0x7f02008b
			public const int broadcast_create_button = 2130837643;
			
			// aapt resource value: 0x7f02008c
			public const int broadcast_edit_pic = 2130837644;
			
			// aapt resource value: 0x7f02008d
			public const int broadcast_fix_service_button = 2130837645;
			
			// aapt resource value: 0x7f02008e
			public const int broadcast_fix_service_button_text = 2130837646;
			
			// aapt resource value: 0x7f02008f
			public const int broadcast_intro = 2130837647;
			
			// aapt resource value: 0x7f020090
			public const int broadcast_join_button = 2130837648;
			
			// aapt resource value: 0x7f020091
			public const int broadcast_no_map_service = 2130837649;
			
			// aapt resource value: 0x7f020092
			public const int broadcastingIcon = 2130837650;
			
			// aapt resource value: 0x7f020093
			public const int brush_click = 2130837651;
			
			// aapt resource value: 0x7f020094
			public const int brush_normal = 2130837652;
			
			// aapt resource value: 0x7f020095
			public const int btn_account_connect = 2130837653;
			
			// aapt resource value: 0x7f020096
			public const int btn_cancel = 2130837654;
			
			// aapt resource value: 0x7f020097
			public const int btn_check = 2130837655;
			
			// aapt resource value: 0x7f020098
			public const int btn_check_selected = 2130837656;
			
			// aapt resource value: 0x7f020099
			public const int btn_confirm = 2130837657;
			
			// aapt resource value: 0x7f02009a
			public const int btn_connect_account_disconnect = 2130837658;
			
			// aapt resource value: 0x7f02009b
			public const int btn_contact_add = 2130837659;
			
			// aapt resource value: 0x7f02009c
			public const int btn_contact_invite = 2130837660;
			
			// aapt resource value: 0x7f02009d
			public const int btn_cta_cancel = 2130837661;
			
			// aapt resource value: 0x7f02009e
			public const int btn_cta_confirm = 2130837662;
			
			// aapt resource value: 0x7f02009f
			public const int btn_cta_disabled = 2130837663;
			
			// aapt resource value: 0x7f0200a0
			public const int btn_downloadedStatus = 2130837664;
			
			// aapt resource value: 0x7f0200a1
			public const int btn_email = 2130837665;
			
			// aapt resource value: 0x7f0200a2
			public const int btn_email_pressed = 2130837666;
			
			// aapt resource value: 0x7f0200a3
			public const int btn_facebook = 2130837667;
			
			// aapt resource value: 0x7f0200a4
			public const int btn_facebook_pressed = 2130837668;
			
			// aapt resource value: 0x7f0200a5
			public const int btn_feed_setting_add_member = 2130837669;
			
			// aapt resource value: 0x7f0200a6
			public const int btn_game_challenge_back_unableclick = 2130837670;
			
			// aapt resource value: 0x7f0200a7
			public const int btn_game_challenge_back_unclick = 2130837671;
			
			// aapt resource value: 0x7f0200a8
			public const int btn_game_challenge_next_unclick = 2130837672;
			
			// aapt resource value: 0x7f0200a9
			public const int btn_game_challenge_unclick = 2130837673;
			
			// aapt resource value: 0x7f0200aa
			public const int btn_game_chat = 2130837674;
			
			// aapt resource value: 0x7f0200ab
			public const int btn_game_play = 2130837675;
			
			// aapt resource value: 0x7f0200ac
			public const int btn_game_rank_bt = 2130837676;
			
			// aapt resource value: 0x7f0200ad
			public const int btn_gameresult_message_normal = 2130837677;
			
			// aapt resource value: 0x7f0200ae
			public const int btn_gameresult_message_press = 2130837678;
			
			// aapt resource value: 0x7f0200af
			public const int btn_gamerprofile_switch = 2130837679;
			
			// aapt resource value: 0x7f0200b0
			public const int btn_games_beta = 2130837680;
			
			// aapt resource value: 0x7f0200b1
			public const int btn_google_play = 2130837681;
			
			// aapt resource value: 0x7f0200b2
			public const int btn_nearby_moreinfo = 2130837682;
			
			// aapt resource value: 0x7f0200b3
			public const int btn_omletprofile_switch = 2130837683;
			
			// aapt resource value: 0x7f0200b4
			public const int btn_phone = 2130837684;
			
			// aapt resource value: 0x7f0200b5
			public const int btn_phone_pressed = 2130837685;
			
			// aapt resource value: 0x7f0200b6
			public const int btn_x = 2130837686;
			
			// aapt resource value: 0x7f0200b7
			public const int button_background = 2130837687;
			
			// aapt resource value: 0x7f0200b8
			public const int button_blue = 2130837688;
			
			// aapt resource value: 0x7f0200b9
			public const int button_dark_gray = 2130837689;
			
			// aapt resource value: 0x7f0200ba
			public const int button_disabled = 2130837690;
			
			// aapt resource value: 0x7f0200bb
			public const int button_disabled2 = 2130837691;
			
			// aapt resource value: 0x7f0200bc
			public const int button_game_accept = 2130837692;
			
			// aapt resource value: 0x7f0200bd
			public const int button_game_actionbar_profile = 2130837693;
			
			// aapt resource value: 0x7f0200be
			public const int button_game_blue = 2130837694;
			
			// aapt resource value: 0x7f0200bf
			public const int button_game_blue_normal = 2130837695;
			
			// aapt resource value: 0x7f0200c0
			public const int button_game_blue_pressed = 2130837696;
			
			// aapt resource value: 0x7f0200c1
			public const int button_game_challenge = 2130837697;
			
			// aapt resource value: 0x7f0200c2
			public const int button_game_challenge_normal = 2130837698;
			
			// aapt resource value: 0x7f0200c3
			public const int button_game_challenge_player = 2130837699;
			
			// aapt resource value: 0x7f0200c4
			public const int button_game_challenge_player_shadow = 2130837700;
			
			// aapt resource value: 0x7f0200c5
			public const int button_game_challenge_pressed = 2130837701;
			
			// aapt resource value: 0x7f0200c6
			public const int button_game_challenge_runaway = 2130837702;
			
			// aapt resource value: 0x7f0200c7
			public const int button_game_gray = 2130837703;
			
			// aapt resource value: 0x7f0200c8
			public const int button_game_gray_normal = 2130837704;
			
			// aapt resource value: 0x7f0200c9
			public const int button_game_gray_pressed = 2130837705;
			
			// aapt resource value: 0x7f0200ca
			public const int button_game_nophoto = 2130837706;
			
			// aapt resource value: 0x7f0200cb
			public const int button_game_orange = 2130837707;
			
			// aapt resource value: 0x7f0200cc
			public const int button_game_orange_normal = 2130837708;
			
			// aapt resource value: 0x7f0200cd
			public const int button_game_orange_pressed = 2130837709;
			
			// aapt resource value: 0x7f0200ce
			public const int button_game_pass = 2130837710;
			
			// aapt resource value: 0x7f0200cf
			public const int button_game_play = 2130837711;
			
			// aapt resource value: 0x7f0200d0
			public const int button_game_play_normal = 2130837712;
			
			// aapt resource value: 0x7f0200d1
			public const int button_game_play_pressed = 2130837713;
			
			// aapt resource value: 0x7f0200d2
			public const int button_game_request_challenge = 2130837714;
			
			// aapt resource value: 0x7f0200d3
			public const int button_game_white = 2130837715;
			
			// aapt resource value: 0x7f0200d4
			public const int button_game_white_normal = 2130837716;
			
			// aapt resource value: 0x7f0200d5
			public const int button_game_white_pressed = 2130837717;
			
			// aapt resource value: 0x7f0200d6
			public const int button_overlay_background = 2130837718;
			
			// aapt resource value: 0x7f0200d7
			public const int camera_crop_height = 2130837719;
			
			// aapt resource value: 0x7f0200d8
			public const int camera_crop_width = 2130837720;
			
			// aapt resource value: 0x7f0200d9
			public const int cancel = 2130837721;
			
			// aapt resource value: 0x7f0200da
			public const int celebratory_omlet = 2130837722;
			
			// aapt resource value: 0x7f0200db
			public const int challenge_history_item_loss_background = 2130837723;
			
			// aapt resource value: 0x7f0200dc
			public const int challenge_history_item_reject_background = 2130837724;
			
			// aapt resource value: 0x7f0200dd
			public const int challenge_history_item_tie_background = 2130837725;
			
			// aapt resource value: 0x7f0200de
			public const int challenge_history_item_win_background = 2130837726;
			
			// aapt resource value: 0x7f0200df
			public const int change_photo = 2130837727;
			
			// aapt resource value: 0x7f0200e0
			public const int chat_click = 2130837728;
			
			// aapt resource value: 0x7f0200e1
			public const int chat_icon = 2130837729;
			
			// aapt resource value: 0x7f0200e2
			public const int chat_icon_active = 2130837730;
			
			// aapt resource value: 0x7f0200e3
			public const int chat_icon_disable = 2130837731;
			
			// aapt resource value: 0x7f0200e4
			public const int chat_unclick = 2130837732;
			
			// aapt resource value: 0x7f0200e5
			public const int ChatsIcon = 2130837733;
			
			// aapt resource value: 0x7f0200e6
			public const int check = 2130837734;
			
			// aapt resource value: 0x7f0200e7
			public const int checkbox_selector = 2130837735;
			
			// aapt resource value: 0x7f0200e8
			public const int checkin_icon = 2130837736;
			
			// aapt resource value: 0x7f0200e9
			public const int checkmail = 2130837737;
			
			// aapt resource value: 0x7f0200ea
			public const int checkmark_selected = 2130837738;
			
			// aapt resource value: 0x7f0200eb
			public const int checkmark_selector = 2130837739;
			
			// aapt resource value: 0x7f0200ec
			public const int checkmark_unselected = 2130837740;
			
			// aapt resource value: 0x7f0200ed
			public const int circle_blue = 2130837741;
			
			// aapt resource value: 0x7f0200ee
			public const int circle_blue2_with_bolder = 2130837742;
			
			// aapt resource value: 0x7f0200ef
			public const int circle_blue_with_bolder = 2130837743;
			
			// aapt resource value: 0x7f0200f0
			public const int circle_game_winner = 2130837744;
			
			// aapt resource value: 0x7f0200f1
			public const int circle_orange = 2130837745;
			
			// aapt resource value: 0x7f0200f2
			public const int circle_white = 2130837746;
			
			// aapt resource value: 0x7f0200f3
			public const int circle_white_shadow = 2130837747;
			
			// aapt resource value: 0x7f0200f4
			public const int circle_yellow = 2130837748;
			
			// aapt resource value: 0x7f0200f5
			public const int CloseButton = 2130837749;
			
			// aapt resource value: 0x7f0200f6
			public const int cloudstorage_fragment_list_divider = 2130837750;
			
			// aapt resource value: 0x7f0200f7
			public const int com_facebook_button_blue = 2130837751;
			
			// aapt resource value: 0x7f0200f8
			public const int com_facebook_button_blue_focused = 2130837752;
			
			// aapt resource value: 0x7f0200f9
			public const int com_facebook_button_blue_normal = 2130837753;
			
			// aapt resource value: 0x7f0200fa
			public const int com_facebook_button_blue_pressed = 2130837754;
			
			// aapt resource value: 0x7f0200fb
			public const int com_facebook_button_check = 2130837755;
			
			// aapt resource value: 0x7f0200fc
			public const int com_facebook_button_check_off = 2130837756;
			
			// aapt resource value: 0x7f0200fd
			public const int com_facebook_button_check_on = 2130837757;
			
			// aapt resource value: 0x7f0200fe
			public const int com_facebook_button_grey_focused = 2130837758;
			
			// aapt resource value: 0x7f0200ff
			public const int com_facebook_button_grey_normal = 2130837759;
			
			// aapt resource value: 0x7f020100
			public const int com_facebook_button_grey_pressed = 2130837760;
			
			// aapt resource value: 0x7f020101
			public const int com_facebook_close = 2130837761;
			
			// aapt resource value: 0x7f020102
			public const int com_facebook_inverse_icon = 2130837762;
			
			// aapt resource value: 0x7f020103
			public const int com_facebook_list_divider = 2130837763;
			
			// aapt resource value: 0x7f020104
			public const int com_facebook_list_section_header_background = 2130837764;
			
			// aapt resource value: 0x7f020105
			public const int com_facebook_loginbutton_silver = 2130837765;
			
			// aapt resource value: 0x7f020106
			public const int com_facebook_logo = 2130837766;
			
			// aapt resource value: 0x7f020330
			public const int com_facebook_picker_default_separator_color = 2130838320;
			
			// aapt resource value: 0x7f020107
			public const int com_facebook_picker_item_background = 2130837767;
			
			// aapt resource value: 0x7f020108
			public const int com_facebook_picker_list_focused = 2130837768;
			
			// aapt resource value: 0x7f020109
			public const int com_facebook_picker_list_longpressed = 2130837769;
			
			// aapt resource value: 0x7f02010a
			public const int com_facebook_picker_list_pressed = 2130837770;
			
			// aapt resource value: 0x7f02010b
			public const int com_facebook_picker_list_selector = 2130837771;
			
			// aapt resource value: 0x7f02010c
			public const int com_facebook_picker_list_selector_background_transition = 2130837772;
			
			// aapt resource value: 0x7f02010d
			public const int com_facebook_picker_list_selector_disabled = 2130837773;
			
			// aapt resource value: 0x7f02010e
			public const int com_facebook_picker_magnifier = 2130837774;
			
			// aapt resource value: 0x7f02010f
			public const int com_facebook_picker_top_button = 2130837775;
			
			// aapt resource value: 0x7f020110
			public const int com_facebook_place_default_icon = 2130837776;
			
			// aapt resource value: 0x7f020111
			public const int com_facebook_profile_default_icon = 2130837777;
			
			// aapt resource value: 0x7f020112
			public const int com_facebook_profile_picture_blank_portrait = 2130837778;
			
			// aapt resource value: 0x7f020113
			public const int com_facebook_profile_picture_blank_square = 2130837779;
			
			// aapt resource value: 0x7f020114
			public const int com_facebook_tooltip_black_background = 2130837780;
			
			// aapt resource value: 0x7f020115
			public const int com_facebook_tooltip_black_bottomnub = 2130837781;
			
			// aapt resource value: 0x7f020116
			public const int com_facebook_tooltip_black_topnub = 2130837782;
			
			// aapt resource value: 0x7f020117
			public const int com_facebook_tooltip_black_xout = 2130837783;
			
			// aapt resource value: 0x7f020118
			public const int com_facebook_tooltip_blue_background = 2130837784;
			
			// aapt resource value: 0x7f020119
			public const int com_facebook_tooltip_blue_bottomnub = 2130837785;
			
			// aapt resource value: 0x7f02011a
			public const int com_facebook_tooltip_blue_topnub = 2130837786;
			
			// aapt resource value: 0x7f02011b
			public const int com_facebook_tooltip_blue_xout = 2130837787;
			
			// aapt resource value: 0x7f02011c
			public const int com_facebook_top_background = 2130837788;
			
			// aapt resource value: 0x7f02011d
			public const int com_facebook_top_button = 2130837789;
			
			// aapt resource value: 0x7f02011e
			public const int com_facebook_usersettingsfragment_background_gradient = 2130837790;
			
			// aapt resource value: 0x7f02011f
			public const int comment_content = 2130837791;
			
			// aapt resource value: 0x7f020120
			public const int common_full_open_on_phone = 2130837792;
			
			// aapt resource value: 0x7f020121
			public const int common_ic_googleplayservices = 2130837793;
			
			// aapt resource value: 0x7f020122
			public const int common_signin_btn_icon_dark = 2130837794;
			
			// aapt resource value: 0x7f020123
			public const int common_signin_btn_icon_disabled_dark = 2130837795;
			
			// aapt resource value: 0x7f020124
			public const int common_signin_btn_icon_disabled_focus_dark = 2130837796;
			
			// aapt resource value: 0x7f020125
			public const int common_signin_btn_icon_disabled_focus_light = 2130837797;
			
			// aapt resource value: 0x7f020126
			public const int common_signin_btn_icon_disabled_light = 2130837798;
			
			// aapt resource value: 0x7f020127
			public const int common_signin_btn_icon_focus_dark = 2130837799;
			
			// aapt resource value: 0x7f020128
			public const int common_signin_btn_icon_focus_light = 2130837800;
			
			// aapt resource value: 0x7f020129
			public const int common_signin_btn_icon_light = 2130837801;
			
			// aapt resource value: 0x7f02012a
			public const int common_signin_btn_icon_normal_dark = 2130837802;
			
			// aapt resource value: 0x7f02012b
			public const int common_signin_btn_icon_normal_light = 2130837803;
			
			// aapt resource value: 0x7f02012c
			public const int common_signin_btn_icon_pressed_dark = 2130837804;
			
			// aapt resource value: 0x7f02012d
			public const int common_signin_btn_icon_pressed_light = 2130837805;
			
			// aapt resource value: 0x7f02012e
			public const int common_signin_btn_text_dark = 2130837806;
			
			// aapt resource value: 0x7f02012f
			public const int common_signin_btn_text_disabled_dark = 2130837807;
			
			// aapt resource value: 0x7f020130
			public const int common_signin_btn_text_disabled_focus_dark = 2130837808;
			
			// aapt resource value: 0x7f020131
			public const int common_signin_btn_text_disabled_focus_light = 2130837809;
			
			// aapt resource value: 0x7f020132
			public const int common_signin_btn_text_disabled_light = 2130837810;
			
			// aapt resource value: 0x7f020133
			public const int common_signin_btn_text_focus_dark = 2130837811;
			
			// aapt resource value: 0x7f020134
			public const int common_signin_btn_text_focus_light = 2130837812;
			
			// aapt resource value: 0x7f020135
			public const int common_signin_btn_text_light = 2130837813;
			
			// aapt resource value: 0x7f020136
			public const int common_signin_btn_text_normal_dark = 2130837814;
			
			// aapt resource value: 0x7f020137
			public const int common_signin_btn_text_normal_light = 2130837815;
			
			// aapt resource value: 0x7f020138
			public const int common_signin_btn_text_pressed_dark = 2130837816;
			
			// aapt resource value: 0x7f020139
			public const int common_signin_btn_text_pressed_light = 2130837817;
			
			// aapt resource value: 0x7f02013a
			public const int connect_cloud_background = 2130837818;
			
			// aapt resource value: 0x7f02013b
			public const int custom_sticker_eraser = 2130837819;
			
			// aapt resource value: 0x7f02013c
			public const int custom_sticker_eraser_click = 2130837820;
			
			// aapt resource value: 0x7f02013d
			public const int custom_sticker_eraser_unclick = 2130837821;
			
			// aapt resource value: 0x7f02013e
			public const int custom_sticker_gesture_tip_background = 2130837822;
			
			// aapt resource value: 0x7f02013f
			public const int custom_sticker_gesture_tip_bottom_zoom = 2130837823;
			
			// aapt resource value: 0x7f020140
			public const int custom_sticker_gesture_tip_top_pan = 2130837824;
			
			// aapt resource value: 0x7f020141
			public const int custom_sticker_pen_click = 2130837825;
			
			// aapt resource value: 0x7f020142
			public const int custom_sticker_pen_unclick = 2130837826;
			
			// aapt resource value: 0x7f020143
			public const int delete = 2130837827;
			
			// aapt resource value: 0x7f020144
			public const int DeleteButton = 2130837828;
			
			// aapt resource value: 0x7f020145
			public const int DeleteButtonPressed = 2130837829;
			
			// aapt resource value: 0x7f020146
			public const int DeleteButtonSelector = 2130837830;
			
			// aapt resource value: 0x7f020147
			public const int Disclosure = 2130837831;
			
			// aapt resource value: 0x7f020148
			public const int dropbox = 2130837832;
			
			// aapt resource value: 0x7f020149
			public const int ed_adjust = 2130837833;
			
			// aapt resource value: 0x7f02014a
			public const int ed_app_brush_press = 2130837834;
			
			// aapt resource value: 0x7f02014b
			public const int ed_app_brush_unpress = 2130837835;
			
			// aapt resource value: 0x7f02014c
			public const int ed_app_meme_press = 2130837836;
			
			// aapt resource value: 0x7f02014d
			public const int ed_app_meme_unpress = 2130837837;
			
			// aapt resource value: 0x7f02014e
			public const int ed_app_more_press = 2130837838;
			
			// aapt resource value: 0x7f02014f
			public const int ed_app_more_unpress = 2130837839;
			
			// aapt resource value: 0x7f020150
			public const int ed_app_sticker_press = 2130837840;
			
			// aapt resource value: 0x7f020151
			public const int ed_app_sticker_unpress = 2130837841;
			
			// aapt resource value: 0x7f020152
			public const int ed_app_text_press = 2130837842;
			
			// aapt resource value: 0x7f020153
			public const int ed_app_text_unpress = 2130837843;
			
			// aapt resource value: 0x7f020154
			public const int ed_button_app_draw = 2130837844;
			
			// aapt resource value: 0x7f020155
			public const int ed_button_app_meme = 2130837845;
			
			// aapt resource value: 0x7f020156
			public const int ed_button_app_more = 2130837846;
			
			// aapt resource value: 0x7f020157
			public const int ed_button_app_sticker = 2130837847;
			
			// aapt resource value: 0x7f020158
			public const int ed_button_app_text = 2130837848;
			
			// aapt resource value: 0x7f020159
			public const int ed_button_redo = 2130837849;
			
			// aapt resource value: 0x7f02015a
			public const int ed_button_undo = 2130837850;
			
			// aapt resource value: 0x7f02015b
			public const int ed_color_lock = 2130837851;
			
			// aapt resource value: 0x7f02015c
			public const int ed_color_press = 2130837852;
			
			// aapt resource value: 0x7f02015d
			public const int ed_color_unpress = 2130837853;
			
			// aapt resource value: 0x7f02015e
			public const int ed_delete_lock = 2130837854;
			
			// aapt resource value: 0x7f02015f
			public const int ed_delete_press = 2130837855;
			
			// aapt resource value: 0x7f020160
			public const int ed_delete_unpress = 2130837856;
			
			// aapt resource value: 0x7f020161
			public const int ed_font_lock = 2130837857;
			
			// aapt resource value: 0x7f020162
			public const int ed_font_press = 2130837858;
			
			// aapt resource value: 0x7f020163
			public const int ed_font_unpress = 2130837859;
			
			// aapt resource value: 0x7f020164
			public const int ed_h_reflect_lock = 2130837860;
			
			// aapt resource value: 0x7f020165
			public const int ed_h_reflect_press = 2130837861;
			
			// aapt resource value: 0x7f020166
			public const int ed_h_reflect_unpress = 2130837862;
			
			// aapt resource value: 0x7f020167
			public const int ed_layer_down_lock = 2130837863;
			
			// aapt resource value: 0x7f020168
			public const int ed_layer_down_press = 2130837864;
			
			// aapt resource value: 0x7f020169
			public const int ed_layer_down_unpress = 2130837865;
			
			// aapt resource value: 0x7f02016a
			public const int ed_layer_up_lock = 2130837866;
			
			// aapt resource value: 0x7f02016b
			public const int ed_layer_up_press = 2130837867;
			
			// aapt resource value: 0x7f02016c
			public const int ed_layer_up_unpress = 2130837868;
			
			// aapt resource value: 0x7f02016d
			public const int ed_redo_click = 2130837869;
			
			// aapt resource value: 0x7f02016e
			public const int ed_redo_lock = 2130837870;
			
			// aapt resource value: 0x7f02016f
			public const int ed_redo_normal = 2130837871;
			
			// aapt resource value: 0x7f020170
			public const int ed_sticker_press = 2130837872;
			
			// aapt resource value: 0x7f020171
			public const int ed_sticker_unpress = 2130837873;
			
			// aapt resource value: 0x7f020172
			public const int ed_text_press = 2130837874;
			
			// aapt resource value: 0x7f020173
			public const int ed_text_unpress = 2130837875;
			
			// aapt resource value: 0x7f020174
			public const int ed_undo_click = 2130837876;
			
			// aapt resource value: 0x7f020175
			public const int ed_undo_lock = 2130837877;
			
			// aapt resource value: 0x7f020176
			public const int ed_undo_normal = 2130837878;
			
			// aapt resource value: 0x7f020177
			public const int ed_v_reflect_lock = 2130837879;
			
			// aapt resource value: 0x7f020178
			public const int ed_v_reflect_press = 2130837880;
			
			// aapt resource value: 0x7f020179
			public const int ed_v_reflect_unpress = 2130837881;
			
			// aapt resource value: 0x7f02017a
			public const int EditButton = 2130837882;
			
			// aapt resource value: 0x7f02017b
			public const int EditButtonPressed = 2130837883;
			
			// aapt resource value: 0x7f02017c
			public const int EditButtonSelector = 2130837884;
			
			// aapt resource value: 0x7f02017d
			public const int EggFace = 2130837885;
			
			// aapt resource value: 0x7f02017e
			public const int email_icon = 2130837886;
			
			// aapt resource value: 0x7f02017f
			public const int epl_dialog_background = 2130837887;
			
			// aapt resource value: 0x7f020180
			public const int epl_head_image = 2130837888;
			
			// aapt resource value: 0x7f020181
			public const int epl_ic_10_points = 2130837889;
			
			// aapt resource value: 0x7f020182
			public const int epl_ic_2_points = 2130837890;
			
			// aapt resource value: 0x7f020183
			public const int epl_ic_5_points = 2130837891;
			
			// aapt resource value: 0x7f020184
			public const int epl_ic_7_points = 2130837892;
			
			// aapt resource value: 0x7f020185
			public const int epl_ic_drawer = 2130837893;
			
			// aapt resource value: 0x7f020186
			public const int epl_ic_football = 2130837894;
			
			// aapt resource value: 0x7f020187
			public const int epl_ic_jersey = 2130837895;
			
			// aapt resource value: 0x7f020188
			public const int epl_ic_page_3_image = 2130837896;
			
			// aapt resource value: 0x7f020189
			public const int epl_ic_title = 2130837897;
			
			// aapt resource value: 0x7f02018a
			public const int epl_omlet = 2130837898;
			
			// aapt resource value: 0x7f02018b
			public const int erase_click = 2130837899;
			
			// aapt resource value: 0x7f02018c
			public const int erase_normal = 2130837900;
			
			// aapt resource value: 0x7f02018d
			public const int fab_add = 2130837901;
			
			// aapt resource value: 0x7f02018e
			public const int facebook_icon = 2130837902;
			
			// aapt resource value: 0x7f02018f
			public const int facebook_signin_button = 2130837903;
			
			// aapt resource value: 0x7f020190
			public const int FavoriteBackground = 2130837904;
			
			// aapt resource value: 0x7f020191
			public const int favorites_fragment_list_divider = 2130837905;
			
			// aapt resource value: 0x7f020192
			public const int FavoriteUnreadBackground = 2130837906;
			
			// aapt resource value: 0x7f020193
			public const int feed_play = 2130837907;
			
			// aapt resource value: 0x7f020194
			public const int feed_settings_AddMembersIcon = 2130837908;
			
			// aapt resource value: 0x7f020195
			public const int feed_settings_AddMembersIconActive = 2130837909;
			
			// aapt resource value: 0x7f020196
			public const int feed_settings_broadcast_button_close = 2130837910;
			
			// aapt resource value: 0x7f020197
			public const int feed_settings_broadcast_button_private = 2130837911;
			
			// aapt resource value: 0x7f020198
			public const int feed_settings_broadcast_button_public = 2130837912;
			
			// aapt resource value: 0x7f020199
			public const int feed_settings_broadcast_close = 2130837913;
			
			// aapt resource value: 0x7f02019a
			public const int feed_settings_broadcast_close_active = 2130837914;
			
			// aapt resource value: 0x7f02019b
			public const int feed_settings_broadcast_private = 2130837915;
			
			// aapt resource value: 0x7f02019c
			public const int feed_settings_broadcast_private_active = 2130837916;
			
			// aapt resource value: 0x7f02019d
			public const int feed_settings_broadcast_public = 2130837917;
			
			// aapt resource value: 0x7f02019e
			public const int feed_settings_broadcast_public_active = 2130837918;
			
			// aapt resource value: 0x7f02019f
			public const int feed_settings_details_feed_picture_overlay = 2130837919;
			
			// aapt resource value: 0x7f0201a0
			public const int feed_settings_details_notification_button_disable = 2130837920;
			
			// aapt resource value: 0x7f0201a1
			public const int feed_settings_details_notification_button_enable = 2130837921;
			
			// aapt resource value: 0x7f0201a2
			public const int feed_settings_details_star_button_favorite = 2130837922;
			
			// aapt resource value: 0x7f0201a3
			public const int feed_settings_details_star_button_nonfavorite = 2130837923;
			
			// aapt resource value: 0x7f0201a4
			public const int feed_settings_DetailsIcon = 2130837924;
			
			// aapt resource value: 0x7f0201a5
			public const int feed_settings_DetailsIconSelected = 2130837925;
			
			// aapt resource value: 0x7f0201a6
			public const int feed_settings_favorite = 2130837926;
			
			// aapt resource value: 0x7f0201a7
			public const int feed_settings_favorite_active = 2130837927;
			
			// aapt resource value: 0x7f0201a8
			public const int feed_settings_members_divider = 2130837928;
			
			// aapt resource value: 0x7f0201a9
			public const int feed_settings_nonfavorite = 2130837929;
			
			// aapt resource value: 0x7f0201aa
			public const int feed_settings_nonfavorite_active = 2130837930;
			
			// aapt resource value: 0x7f0201ab
			public const int feed_settings_notification_disable = 2130837931;
			
			// aapt resource value: 0x7f0201ac
			public const int feed_settings_notification_disable_active = 2130837932;
			
			// aapt resource value: 0x7f0201ad
			public const int feed_settings_notification_enable = 2130837933;
			
			// aapt resource value: 0x7f0201ae
			public const int feed_settings_notification_enable_active = 2130837934;
			
			// aapt resource value: 0x7f0201af
			public const int feed_settings_photos_icons_bg = 2130837935;
			
			// aapt resource value: 0x7f0201b0
			public const int feed_settings_PhotosIcon = 2130837936;
			
			// aapt resource value: 0x7f0201b1
			public const int feed_settings_PhotosIconSelected = 2130837937;
			
			// aapt resource value: 0x7f0201b2
			public const int feed_settings_ShareIcon = 2130837938;
			
			// aapt resource value: 0x7f0201b3
			public const int feed_settings_ShareIconSelected = 2130837939;
			
			// aapt resource value: 0x7f0201b4
			public const int feed_settings_sharepageicon = 2130837940;
			
			// aapt resource value: 0x7f0201b5
			public const int feed_settings_topPhotosIcon = 2130837941;
			
			// aapt resource value: 0x7f0201b6
			public const int FeedItemCenterBackground = 2130837942;
			
			// aapt resource value: 0x7f0201b7
			public const int FeedItemCenterDeletedBackground = 2130837943;
			
			// aapt resource value: 0x7f0201b8
			public const int FeedItemLeftAnchor = 2130837944;
			
			// aapt resource value: 0x7f0201b9
			public const int FeedItemLeftAnchorDeleted = 2130837945;
			
			// aapt resource value: 0x7f0201ba
			public const int FeedItemLeftBackground = 2130837946;
			
			// aapt resource value: 0x7f0201bb
			public const int FeedItemLeftDeletedBackground = 2130837947;
			
			// aapt resource value: 0x7f0201bc
			public const int FeedItemRightAnchor = 2130837948;
			
			// aapt resource value: 0x7f0201bd
			public const int FeedItemRightAnchorDeleted = 2130837949;
			
			// aapt resource value: 0x7f0201be
			public const int FeedItemRightBackground = 2130837950;
			
			// aapt resource value: 0x7f0201bf
			public const int FeedItemRightDeletedBackground = 2130837951;
			
			// aapt resource value: 0x7f0201c0
			public const int feedlist_nearby_btn_rounded_corner = 2130837952;
			
			// aapt resource value: 0x7f0201c1
			public const int game_challenge_gradient = 2130837953;
			
			// aapt resource value: 0x7f0201c2
			public const int game_challenge_sent_bg = 2130837954;
			
			// aapt resource value: 0x7f0201c3
			public const int game_challenge_sent_gradient = 2130837955;
			
			// aapt resource value: 0x7f0201c4
			public const int game_challenge_sent_toplight_bg = 2130837956;
			
			// aapt resource value: 0x7f0201c5
			public const int game_lose_cover = 2130837957;
			
			// aapt resource value: 0x7f0201c6
			public const int game_profile_big_icon_background = 2130837958;
			
			// aapt resource value: 0x7f0201c7
			public const int game_profile_icon_background = 2130837959;
			
			// aapt resource value: 0x7f0201c8
			public const int game_profile_new_icon_bg = 2130837960;
			
			// aapt resource value: 0x7f0201c9
			public const int game_result_score_bg = 2130837961;
			
			// aapt resource value: 0x7f0201ca
			public const int GameListItemBackground = 2130837962;
			
			// aapt resource value: 0x7f0201cb
			public const int games_list_background = 2130837963;
			
			// aapt resource value: 0x7f0201cc
			public const int gif_play = 2130837964;
			
			// aapt resource value: 0x7f0201cd
			public const int go_selector = 2130837965;
			
			// aapt resource value: 0x7f0201ce
			public const int google_signin_button = 2130837966;
			
			// aapt resource value: 0x7f0201cf
			public const int googledrive = 2130837967;
			
			// aapt resource value: 0x7f0201d0
			public const int GrayBackground = 2130837968;
			
			// aapt resource value: 0x7f0201d1
			public const int heart_gray = 2130837969;
			
			// aapt resource value: 0x7f0201d2
			public const int heart_pink = 2130837970;
			
			// aapt resource value: 0x7f0201d3
			public const int heart_red = 2130837971;
			
			// aapt resource value: 0x7f0201d4
			public const int HeartIcon = 2130837972;
			
			// aapt resource value: 0x7f0201d5
			public const int hotspot_cluster_header_omlet = 2130837973;
			
			// aapt resource value: 0x7f0201d6
			public const int ic_action_favorites = 2130837974;
			
			// aapt resource value: 0x7f0201d7
			public const int ic_action_group = 2130837975;
			
			// aapt resource value: 0x7f0201d8
			public const int ic_action_hotspot_list = 2130837976;
			
			// aapt resource value: 0x7f0201d9
			public const int ic_action_map = 2130837977;
			
			// aapt resource value: 0x7f0201da
			public const int ic_action_more = 2130837978;
			
			// aapt resource value: 0x7f0201db
			public const int ic_action_newchaticon = 2130837979;
			
			// aapt resource value: 0x7f0201dc
			public const int ic_action_notifications = 2130837980;
			
			// aapt resource value: 0x7f0201dd
			public const int ic_add_contacts = 2130837981;
			
			// aapt resource value: 0x7f0201de
			public const int ic_add_others = 2130837982;
			
			// aapt resource value: 0x7f0201df
			public const int ic_album_no_phtotos = 2130837983;
			
			// aapt resource value: 0x7f0201e0
			public const int ic_arcade = 2130837984;
			
			// aapt resource value: 0x7f0201e1
			public const int ic_arcade_empty_page = 2130837985;
			
			// aapt resource value: 0x7f0201e2
			public const int ic_battle_list_lose = 2130837986;
			
			// aapt resource value: 0x7f0201e3
			public const int ic_battle_list_runaway = 2130837987;
			
			// aapt resource value: 0x7f0201e4
			public const int ic_battle_list_win = 2130837988;
			
			// aapt resource value: 0x7f0201e5
			public const int ic_btn_share = 2130837989;
			
			// aapt resource value: 0x7f0201e6
			public const int ic_challenge_accept = 2130837990;
			
			// aapt resource value: 0x7f0201e7
			public const int ic_challenge_next_one = 2130837991;
			
			// aapt resource value: 0x7f0201e8
			public const int ic_challenge_profile_camera = 2130837992;
			
			// aapt resource value: 0x7f0201e9
			public const int ic_challenge_profile_gallery = 2130837993;
			
			// aapt resource value: 0x7f0201ea
			public const int ic_challenge_profile_search = 2130837994;
			
			// aapt resource value: 0x7f0201eb
			public const int ic_challenge_run_away = 2130837995;
			
			// aapt resource value: 0x7f0201ec
			public const int ic_challenge_runaway = 2130837996;
			
			// aapt resource value: 0x7f0201ed
			public const int ic_challenge_waiticon = 2130837997;
			
			// aapt resource value: 0x7f0201ee
			public const int ic_challenge_waiting = 2130837998;
			
			// aapt resource value: 0x7f0201ef
			public const int ic_challengerprofile_challenge = 2130837999;
			
			// aapt resource value: 0x7f0201f0
			public const int ic_challengerprofile_pass = 2130838000;
			
			// aapt resource value: 0x7f0201f1
			public const int ic_challengerprofile_runaway = 2130838001;
			
			// aapt resource value: 0x7f0201f2
			public const int ic_challengerprofile_wins = 2130838002;
			
			// aapt resource value: 0x7f0201f3
			public const int ic_chat_room_plugin = 2130838003;
			
			// aapt resource value: 0x7f0201f4
			public const int ic_close_notification = 2130838004;
			
			// aapt resource value: 0x7f0201f5
			public const int ic_connect_account_fb = 2130838005;
			
			// aapt resource value: 0x7f0201f6
			public const int ic_connect_account_google = 2130838006;
			
			// aapt resource value: 0x7f0201f7
			public const int ic_connect_account_galvorio = 2130838007;
			
			// aapt resource value: 0x7f0201f8
			public const int ic_connect_account_galvorio_gray = 2130838008;
			
			// aapt resource value: 0x7f0201f9
			public const int ic_connect_account_mail = 2130838009;
			
			// aapt resource value: 0x7f0201fa
			public const int ic_connect_account_phone = 2130838010;
			
			// aapt resource value: 0x7f0201fb
			public const int ic_connect_account_unconnectfb = 2130838011;
			
			// aapt resource value: 0x7f0201fc
			public const int ic_connect_account_unconnectgoogle = 2130838012;
			
			// aapt resource value: 0x7f0201fd
			public const int ic_connect_account_unconnectmail = 2130838013;
			
			// aapt resource value: 0x7f0201fe
			public const int ic_connect_account_unconnectphone = 2130838014;
			
			// aapt resource value: 0x7f0201ff
			public const int ic_drawer = 2130838015;
			
			// aapt resource value: 0x7f020200
			public const int ic_feed_album_back = 2130838016;
			
			// aapt resource value: 0x7f020201
			public const int ic_feed_album_biggest_like = 2130838017;
			
			// aapt resource value: 0x7f020202
			public const int ic_feed_album_biggest_unlike = 2130838018;
			
			// aapt resource value: 0x7f020203
			public const int ic_feed_album_close = 2130838019;
			
			// aapt resource value: 0x7f020204
			public const int ic_feed_album_comment = 2130838020;
			
			// aapt resource value: 0x7f020205
			public const int ic_feed_album_download = 2130838021;
			
			// aapt resource value: 0x7f020206
			public const int ic_feed_album_edit_pic = 2130838022;
			
			// aapt resource value: 0x7f020207
			public const int ic_feed_album_image = 2130838023;
			
			// aapt resource value: 0x7f020208
			public const int ic_feed_album_likelist = 2130838024;
			
			// aapt resource value: 0x7f020209
			public const int ic_feed_album_nolikes = 2130838025;
			
			// aapt resource value: 0x7f02020a
			public const int ic_feed_album_select = 2130838026;
			
			// aapt resource value: 0x7f02020b
			public const int ic_feed_album_share = 2130838027;
			
			// aapt resource value: 0x7f02020c
			public const int ic_feed_album_uncomment = 2130838028;
			
			// aapt resource value: 0x7f02020d
			public const int ic_feed_album_unselect = 2130838029;
			
			// aapt resource value: 0x7f02020e
			public const int ic_feed_album_upload = 2130838030;
			
			// aapt resource value: 0x7f02020f
			public const int ic_feed_setting_album = 2130838031;
			
			// aapt resource value: 0x7f020210
			public const int ic_feed_setting_broadcast = 2130838032;
			
			// aapt resource value: 0x7f020211
			public const int ic_feed_setting_cover = 2130838033;
			
			// aapt resource value: 0x7f020212
			public const int ic_feed_setting_duration = 2130838034;
			
			// aapt resource value: 0x7f020213
			public const int ic_feed_setting_edit = 2130838035;
			
			// aapt resource value: 0x7f020214
			public const int ic_feed_setting_favorites = 2130838036;
			
			// aapt resource value: 0x7f020215
			public const int ic_feed_setting_leave_chat = 2130838037;
			
			// aapt resource value: 0x7f020216
			public const int ic_feed_setting_notifications = 2130838038;
			
			// aapt resource value: 0x7f020217
			public const int ic_feed_setting_pin = 2130838039;
			
			// aapt resource value: 0x7f020218
			public const int ic_feed_setting_setting = 2130838040;
			
			// aapt resource value: 0x7f020219
			public const int ic_feed_setting_share_album = 2130838041;
			
			// aapt resource value: 0x7f02021a
			public const int ic_feed_setting_share_chat = 2130838042;
			
			// aapt resource value: 0x7f02021b
			public const int ic_feedlist_nearby = 2130838043;
			
			// aapt resource value: 0x7f02021c
			public const int ic_feedlistfavorites_close = 2130838044;
			
			// aapt resource value: 0x7f02021d
			public const int ic_feedlistfavorites_open = 2130838045;
			
			// aapt resource value: 0x7f02021e
			public const int ic_game_battle_list = 2130838046;
			
			// aapt resource value: 0x7f02021f
			public const int ic_game_battle_list_lose = 2130838047;
			
			// aapt resource value: 0x7f020220
			public const int ic_game_battle_list_more = 2130838048;
			
			// aapt resource value: 0x7f020221
			public const int ic_game_battle_list_runaway = 2130838049;
			
			// aapt resource value: 0x7f020222
			public const int ic_game_battle_list_tie = 2130838050;
			
			// aapt resource value: 0x7f020223
			public const int ic_game_battle_list_waiting = 2130838051;
			
			// aapt resource value: 0x7f020224
			public const int ic_game_battle_list_win = 2130838052;
			
			// aapt resource value: 0x7f020225
			public const int ic_game_challenge_back_noti = 2130838053;
			
			// aapt resource value: 0x7f020226
			public const int ic_game_challenge_left_fist = 2130838054;
			
			// aapt resource value: 0x7f020227
			public const int ic_game_challenge_location = 2130838055;
			
			// aapt resource value: 0x7f020228
			public const int ic_game_challenge_next_noti = 2130838056;
			
			// aapt resource value: 0x7f020229
			public const int ic_game_challenge_next_noti01 = 2130838057;
			
			// aapt resource value: 0x7f02022a
			public const int ic_game_challenge_next_noti02 = 2130838058;
			
			// aapt resource value: 0x7f02022b
			public const int ic_game_challenge_next_noti03 = 2130838059;
			
			// aapt resource value: 0x7f02022c
			public const int ic_game_challenge_right_fist = 2130838060;
			
			// aapt resource value: 0x7f02022d
			public const int ic_game_game_list = 2130838061;
			
			// aapt resource value: 0x7f02022e
			public const int ic_game_list_badge_gb = 2130838062;
			
			// aapt resource value: 0x7f02022f
			public const int ic_game_list_badge_no = 2130838063;
			
			// aapt resource value: 0x7f020230
			public const int ic_game_list_badge_talent = 2130838064;
			
			// aapt resource value: 0x7f020231
			public const int ic_game_list_badge_wow = 2130838065;
			
			// aapt resource value: 0x7f020232
			public const int ic_game_list_free = 2130838066;
			
			// aapt resource value: 0x7f020233
			public const int ic_game_list_local_rank = 2130838067;
			
			// aapt resource value: 0x7f020234
			public const int ic_game_list_no_rank = 2130838068;
			
			// aapt resource value: 0x7f020235
			public const int ic_game_list_world_rank = 2130838069;
			
			// aapt resource value: 0x7f020236
			public const int ic_game_loading = 2130838070;
			
			// aapt resource value: 0x7f020237
			public const int ic_game_over_user_lose = 2130838071;
			
			// aapt resource value: 0x7f020238
			public const int ic_game_profile_normal = 2130838072;
			
			// aapt resource value: 0x7f020239
			public const int ic_game_profile_press = 2130838073;
			
			// aapt resource value: 0x7f02023a
			public const int ic_game_rank_radar = 2130838074;
			
			// aapt resource value: 0x7f02023b
			public const int ic_game_tap_challenge_select = 2130838075;
			
			// aapt resource value: 0x7f02023c
			public const int ic_game_tap_list_select = 2130838076;
			
			// aapt resource value: 0x7f02023d
			public const int ic_gamelist_new = 2130838077;
			
			// aapt resource value: 0x7f02023e
			public const int ic_gamelist_preload = 2130838078;
			
			// aapt resource value: 0x7f02023f
			public const int ic_gamelist_request = 2130838079;
			
			// aapt resource value: 0x7f020240
			public const int ic_gameresult_challengebutton = 2130838080;
			
			// aapt resource value: 0x7f020241
			public const int ic_gameresult_losercover = 2130838081;
			
			// aapt resource value: 0x7f020242
			public const int ic_gameresult_messsagebutton = 2130838082;
			
			// aapt resource value: 0x7f020243
			public const int ic_gameresult_playagain = 2130838083;
			
			// aapt resource value: 0x7f020244
			public const int ic_gameresult_sharetoomlet = 2130838084;
			
			// aapt resource value: 0x7f020245
			public const int ic_gameresult_winner_challenger = 2130838085;
			
			// aapt resource value: 0x7f020246
			public const int ic_gameresult_winner_me = 2130838086;
			
			// aapt resource value: 0x7f020247
			public const int ic_gifpreview_dialogleft = 2130838087;
			
			// aapt resource value: 0x7f020248
			public const int ic_gifpreview_dialogright = 2130838088;
			
			// aapt resource value: 0x7f020249
			public const int ic_gifpreview_loading = 2130838089;
			
			// aapt resource value: 0x7f02024a
			public const int ic_guide1_dashedarrow = 2130838090;
			
			// aapt resource value: 0x7f02024b
			public const int ic_guide2_dashedarrow = 2130838091;
			
			// aapt resource value: 0x7f02024c
			public const int ic_helpbubble_close = 2130838092;
			
			// aapt resource value: 0x7f02024d
			public const int ic_imagesearch = 2130838093;
			
			// aapt resource value: 0x7f02024e
			public const int ic_intro_challenge = 2130838094;
			
			// aapt resource value: 0x7f02024f
			public const int ic_intro_finger = 2130838095;
			
			// aapt resource value: 0x7f020250
			public const int ic_intro_left = 2130838096;
			
			// aapt resource value: 0x7f020251
			public const int ic_intro_omlet_ai = 2130838097;
			
			// aapt resource value: 0x7f020252
			public const int ic_intro_omlet_robot = 2130838098;
			
			// aapt resource value: 0x7f020253
			public const int ic_intro_platform = 2130838099;
			
			// aapt resource value: 0x7f020254
			public const int ic_intro_platform_extend = 2130838100;
			
			// aapt resource value: 0x7f020255
			public const int ic_intro_right = 2130838101;
			
			// aapt resource value: 0x7f020256
			public const int ic_intro_rocking_bar = 2130838102;
			
			// aapt resource value: 0x7f020257
			public const int ic_jersey = 2130838103;
			
			// aapt resource value: 0x7f020258
			public const int ic_keyboard = 2130838104;
			
			// aapt resource value: 0x7f020259
			public const int ic_launcher = 2130838105;
			
			// aapt resource value: 0x7f02025a
			public const int ic_leaderboard_more = 2130838106;
			
			// aapt resource value: 0x7f02025b
			public const int ic_loading = 2130838107;
			
			// aapt resource value: 0x7f02025c
			public const int ic_locked_feed = 2130838108;
			
			// aapt resource value: 0x7f02025d
			public const int ic_logingame_notice = 2130838109;
			
			// aapt resource value: 0x7f02025e
			public const int ic_logongame_title = 2130838110;
			
			// aapt resource value: 0x7f02025f
			public const int ic_menu_save = 2130838111;
			
			// aapt resource value: 0x7f020260
			public const int ic_menu_share = 2130838112;
			
			// aapt resource value: 0x7f020261
			public const int ic_my_profile_arrow_right = 2130838113;
			
			// aapt resource value: 0x7f020262
			public const int ic_my_profile_changephoto = 2130838114;
			
			// aapt resource value: 0x7f020263
			public const int ic_mygameprofile_myscores = 2130838115;
			
			// aapt resource value: 0x7f020264
			public const int ic_mygameprofile_records = 2130838116;
			
			// aapt resource value: 0x7f020265
			public const int ic_nearby_setid = 2130838117;
			
			// aapt resource value: 0x7f020266
			public const int ic_notification = 2130838118;
			
			// aapt resource value: 0x7f020267
			public const int ic_notification_00 = 2130838119;
			
			// aapt resource value: 0x7f020268
			public const int ic_notification_01 = 2130838120;
			
			// aapt resource value: 0x7f020269
			public const int ic_notification_10 = 2130838121;
			
			// aapt resource value: 0x7f02026a
			public const int ic_notification_11 = 2130838122;
			
			// aapt resource value: 0x7f02026b
			public const int ic_notification_20 = 2130838123;
			
			// aapt resource value: 0x7f02026c
			public const int ic_notification_21 = 2130838124;
			
			// aapt resource value: 0x7f02026d
			public const int ic_notification_cloud = 2130838125;
			
			// aapt resource value: 0x7f02026e
			public const int ic_notification_off = 2130838126;
			
			// aapt resource value: 0x7f02026f
			public const int ic_omlet_gray = 2130838127;
			
			// aapt resource value: 0x7f020270
			public const int ic_photo = 2130838128;
			
			// aapt resource value: 0x7f020271
			public const int ic_plusone_medium_off_client = 2130838129;
			
			// aapt resource value: 0x7f020272
			public const int ic_plusone_small_off_client = 2130838130;
			
			// aapt resource value: 0x7f020273
			public const int ic_plusone_standard_off_client = 2130838131;
			
			// aapt resource value: 0x7f020274
			public const int ic_plusone_tall_off_client = 2130838132;
			
			// aapt resource value: 0x7f020275
			public const int ic_popup_10_points = 2130838133;
			
			// aapt resource value: 0x7f020276
			public const int ic_popup_2_points = 2130838134;
			
			// aapt resource value: 0x7f020277
			public const int ic_popup_5_points = 2130838135;
			
			// aapt resource value: 0x7f020278
			public const int ic_predict = 2130838136;
			
			// aapt resource value: 0x7f020279
			public const int ic_profile_block = 2130838137;
			
			// aapt resource value: 0x7f02027a
			public const int ic_profile_favorites_normal = 2130838138;
			
			// aapt resource value: 0x7f02027b
			public const int ic_profile_favorites_press = 2130838139;
			
			// aapt resource value: 0x7f02027c
			public const int ic_rank_radar = 2130838140;
			
			// aapt resource value: 0x7f02027d
			public const int ic_request_bubble_left = 2130838141;
			
			// aapt resource value: 0x7f02027e
			public const int ic_request_bubble_right = 2130838142;
			
			// aapt resource value: 0x7f02027f
			public const int ic_request_tab_waiting = 2130838143;
			
			// aapt resource value: 0x7f020280
			public const int ic_requests_tab_challenge = 2130838144;
			
			// aapt resource value: 0x7f020281
			public const int ic_sb_badges = 2130838145;
			
			// aapt resource value: 0x7f020282
			public const int ic_sb_chats = 2130838146;
			
			// aapt resource value: 0x7f020283
			public const int ic_sb_contacts = 2130838147;
			
			// aapt resource value: 0x7f020284
			public const int ic_sb_developer = 2130838148;
			
			// aapt resource value: 0x7f020285
			public const int ic_sb_feedback = 2130838149;
			
			// aapt resource value: 0x7f020286
			public const int ic_sb_games = 2130838150;
			
			// aapt resource value: 0x7f020287
			public const int ic_sb_hotspots = 2130838151;
			
			// aapt resource value: 0x7f020288
			public const int ic_sb_settings = 2130838152;
			
			// aapt resource value: 0x7f020289
			public const int ic_search = 2130838153;
			
			// aapt resource value: 0x7f02028a
			public const int ic_searching_close = 2130838154;
			
			// aapt resource value: 0x7f02028b
			public const int ic_searching_search = 2130838155;
			
			// aapt resource value: 0x7f02028c
			public const int ic_sidebar_chats = 2130838156;
			
			// aapt resource value: 0x7f02028d
			public const int ic_sidebar_contacts = 2130838157;
			
			// aapt resource value: 0x7f02028e
			public const int ic_sidebar_gameprofile = 2130838158;
			
			// aapt resource value: 0x7f02028f
			public const int ic_sidebar_games = 2130838159;
			
			// aapt resource value: 0x7f020290
			public const int ic_sidebar_nearby = 2130838160;
			
			// aapt resource value: 0x7f020291
			public const int ic_sidebar_requests = 2130838161;
			
			// aapt resource value: 0x7f020292
			public const int ic_sidebar_setting = 2130838162;
			
			// aapt resource value: 0x7f020293
			public const int ic_stranger_profile_add = 2130838163;
			
			// aapt resource value: 0x7f020294
			public const int ic_stranger_profile_block = 2130838164;
			
			// aapt resource value: 0x7f020295
			public const int ic_stranger_profile_display = 2130838165;
			
			// aapt resource value: 0x7f020296
			public const int ic_stranger_profile_hide = 2130838166;
			
			// aapt resource value: 0x7f020297
			public const int ic_stranger_profile_more = 2130838167;
			
			// aapt resource value: 0x7f020298
			public const int ic_stranger_profile_report = 2130838168;
			
			// aapt resource value: 0x7f020299
			public const int ic_stranger_profile_startachat = 2130838169;
			
			// aapt resource value: 0x7f02029a
			public const int ic_watchpoll_vote = 2130838170;
			
			// aapt resource value: 0x7f02029b
			public const int ic_welcomepage_logo = 2130838171;
			
			// aapt resource value: 0x7f02029c
			public const int icon_markh = 2130838172;
			
			// aapt resource value: 0x7f02029d
			public const int ilbc_pause = 2130838173;
			
			// aapt resource value: 0x7f02029e
			public const int ilbc_play = 2130838174;
			
			// aapt resource value: 0x7f02029f
			public const int ilbc_play_button = 2130838175;
			
			// aapt resource value: 0x7f0202a0
			public const int ilbc_stop = 2130838176;
			
			// aapt resource value: 0x7f0202a1
			public const int ilbc_tracker = 2130838177;
			
			// aapt resource value: 0x7f0202a2
			public const int ilbc_tracker_progress = 2130838178;
			
			// aapt resource value: 0x7f0202a3
			public const int image_search_bg_tile = 2130838179;
			
			// aapt resource value: 0x7f0202a4
			public const int indicator_autocrop = 2130838180;
			
			// aapt resource value: 0x7f0202a5
			public const int intro_user1_pic = 2130838181;
			
			// aapt resource value: 0x7f0202a6
			public const int intro_user2_pic = 2130838182;
			
			// aapt resource value: 0x7f0202a7
			public const int intro_user3_pic = 2130838183;
			
			// aapt resource value: 0x7f0202a8
			public const int keyboardFeedIcon = 2130838184;
			
			// aapt resource value: 0x7f0202a9
			public const int launch_botton = 2130838185;
			
			// aapt resource value: 0x7f0202aa
			public const int launch_button = 2130838186;
			
			// aapt resource value: 0x7f0202ab
			public const int leaderboard_background = 2130838187;
			
			// aapt resource value: 0x7f0202ac
			public const int leaderboard_map_background = 2130838188;
			
			// aapt resource value: 0x7f0202ad
			public const int LeaderboardBackground = 2130838189;
			
			// aapt resource value: 0x7f0202ae
			public const int LeaderboardBackgroundBottom = 2130838190;
			
			// aapt resource value: 0x7f0202af
			public const int LeaderboardBackgroundTop = 2130838191;
			
			// aapt resource value: 0x7f0202b0
			public const int LeaderboardMyItemBackground = 2130838192;
			
			// aapt resource value: 0x7f0202b1
			public const int LeaderboardMyItemShadow = 2130838193;
			
			// aapt resource value: 0x7f0202b2
			public const int LeaderboardShadowTop = 2130838194;
			
			// aapt resource value: 0x7f0202b3
			public const int list_divider = 2130838195;
			
			// aapt resource value: 0x7f0202b4
			public const int list_pin_click = 2130838196;
			
			// aapt resource value: 0x7f0202b5
			public const int list_pin_pin = 2130838197;
			
			// aapt resource value: 0x7f0202b6
			public const int list_pin_unpin = 2130838198;
			
			// aapt resource value: 0x7f0202b7
			public const int logo = 2130838199;
			
			// aapt resource value: 0x7f0202b8
			public const int logo_1 = 2130838200;
			
			// aapt resource value: 0x7f0202b9
			public const int logo_briveria_omlet = 2130838201;
			
			// aapt resource value: 0x7f0202ba
			public const int logo_omlet_briveria = 2130838202;
			
			// aapt resource value: 0x7f0202bb
			public const int logo_omlet_title = 2130838203;
			
			// aapt resource value: 0x7f0202bc
			public const int MakeStickerButton = 2130838204;
			
			// aapt resource value: 0x7f0202bd
			public const int MakeStickerButtonPressed = 2130838205;
			
			// aapt resource value: 0x7f0202be
			public const int MakeStickerButtonSelector = 2130838206;
			
			// aapt resource value: 0x7f0202bf
			public const int MemberCount = 2130838207;
			
			// aapt resource value: 0x7f0202c0
			public const int MenuShadow = 2130838208;
			
			// aapt resource value: 0x7f0202c1
			public const int MenuShadowRight = 2130838209;
			
			// aapt resource value: 0x7f0202c2
			public const int Microphone = 2130838210;
			
			// aapt resource value: 0x7f0202c3
			public const int Microphone_Active = 2130838211;
			
			// aapt resource value: 0x7f0202c4
			public const int Microphone_Disable = 2130838212;
			
			// aapt resource value: 0x7f0202c5
			public const int MmsButton = 2130838213;
			
			// aapt resource value: 0x7f0202c6
			public const int more_icon = 2130838214;
			
			// aapt resource value: 0x7f0202c7
			public const int muteIcon = 2130838215;
			
			// aapt resource value: 0x7f0202c8
			public const int my_apps_unpin = 2130838216;
			
			// aapt resource value: 0x7f0202c9
			public const int nearby_game_challenge_item_background = 2130838217;
			
			// aapt resource value: 0x7f0202ca
			public const int nearby_game_challenge_item_footer = 2130838218;
			
			// aapt resource value: 0x7f0202cb
			public const int nearby_game_challenge_item_name_background = 2130838219;
			
			// aapt resource value: 0x7f0202cc
			public const int nearby_game_challenge_item_shadow = 2130838220;
			
			// aapt resource value: 0x7f0202cd
			public const int newcontact = 2130838221;
			
			// aapt resource value: 0x7f0202ce
			public const int NoRecordButton = 2130838222;
			
			// aapt resource value: 0x7f0202cf
			public const int NoSendButton = 2130838223;
			
			// aapt resource value: 0x7f0202d0
			public const int NoSendMessageButton = 2130838224;
			
			// aapt resource value: 0x7f0202d1
			public const int NotificationsBackground = 2130838225;
			
			// aapt resource value: 0x7f0202d2
			public const int oml_app_ico_border = 2130838226;
			
			// aapt resource value: 0x7f0202d3
			public const int omlet = 2130838227;
			
			// aapt resource value: 0x7f0202d4
			public const int omlet_icon = 2130838228;
			
			// aapt resource value: 0x7f0202d5
			public const int omlet_splash = 2130838229;
			
			// aapt resource value: 0x7f0202d6
			public const int onedrive = 2130838230;
			
			// aapt resource value: 0x7f0202d7
			public const int orange_text = 2130838231;
			
			// aapt resource value: 0x7f0202d8
			public const int PeopleCountBackground = 2130838232;
			
			// aapt resource value: 0x7f0202d9
			public const int phone_icon = 2130838233;
			
			// aapt resource value: 0x7f0202da
			public const int pic_ai = 2130838234;
			
			// aapt resource value: 0x7f0202db
			public const int pic_intro_dododash = 2130838235;
			
			// aapt resource value: 0x7f0202dc
			public const int pic_robot = 2130838236;
			
			// aapt resource value: 0x7f0202dd
			public const int PicsayIcon = 2130838237;
			
			// aapt resource value: 0x7f0202de
			public const int pin_botton = 2130838238;
			
			// aapt resource value: 0x7f0202df
			public const int pin_button = 2130838239;
			
			// aapt resource value: 0x7f0202e0
			public const int profile_block_button = 2130838240;
			
			// aapt resource value: 0x7f0202e1
			public const int profile_chat_button = 2130838241;
			
			// aapt resource value: 0x7f0202e2
			public const int profile_pin_button = 2130838242;
			
			// aapt resource value: 0x7f0202e3
			public const int profile_unblock_button = 2130838243;
			
			// aapt resource value: 0x7f0202e4
			public const int profile_unpin_button = 2130838244;
			
			// aapt resource value: 0x7f0202e5
			public const int progress_bar = 2130838245;
			
			// aapt resource value: 0x7f0202e6
			public const int qr = 2130838246;
			
			// aapt resource value: 0x7f0202e7
			public const int rate_heart_full = 2130838247;
			
			// aapt resource value: 0x7f0202e8
			public const int rate_heart_half = 2130838248;
			
			// aapt resource value: 0x7f0202e9
			public const int rate_heart_non = 2130838249;
			
			// aapt resource value: 0x7f0202ea
			public const int RecordButton = 2130838250;
			
			// aapt resource value: 0x7f0202eb
			public const int red_dot = 2130838251;
			
			// aapt resource value: 0x7f0202ec
			public const int remove_entity = 2130838252;
			
			// aapt resource value: 0x7f0202ed
			public const int ReplyIcon = 2130838253;
			
			// aapt resource value: 0x7f0202ee
			public const int sayhi_bg = 2130838254;
			
			// aapt resource value: 0x7f0202ef
			public const int scale_rotate_icon = 2130838255;
			
			// aapt resource value: 0x7f0202f0
			public const int searchbox_gray = 2130838256;
			
			// aapt resource value: 0x7f0202f1
			public const int Send = 2130838257;
			
			// aapt resource value: 0x7f0202f2
			public const int Send_Disable = 2130838258;
			
			// aapt resource value: 0x7f0202f3
			public const int SendActive = 2130838259;
			
			// aapt resource value: 0x7f0202f4
			public const int SendButton = 2130838260;
			
			// aapt resource value: 0x7f0202f5
			public const int SendMessageButton = 2130838261;
			
			// aapt resource value: 0x7f0202f6
			public const int shadowed_background = 2130838262;
			
			// aapt resource value: 0x7f0202f7
			public const int share_click = 2130838263;
			
			// aapt resource value: 0x7f0202f8
			public const int share_unclick = 2130838264;
			
			// aapt resource value: 0x7f0202f9
			public const int show_icon = 2130838265;
			
			// aapt resource value: 0x7f0202fa
			public const int show_icon_active = 2130838266;
			
			// aapt resource value: 0x7f0202fb
			public const int show_icon_disable = 2130838267;
			
			// aapt resource value: 0x7f0202fc
			public const int sidebar_gradient_bg = 2130838268;
			
			// aapt resource value: 0x7f0202fd
			public const int sidebar_indicator_blue_icon = 2130838269;
			
			// aapt resource value: 0x7f0202fe
			public const int sidebar_indicator_orange_icon = 2130838270;
			
			// aapt resource value: 0x7f0202ff
			public const int sidebar_indicator_red_icon = 2130838271;
			
			// aapt resource value: 0x7f020300
			public const int SideMenuIcon = 2130838272;
			
			// aapt resource value: 0x7f020301
			public const int signup_facebook_icon = 2130838273;
			
			// aapt resource value: 0x7f020302
			public const int signup_google_icon = 2130838274;
			
			// aapt resource value: 0x7f020303
			public const int signup_galvorio_icon = 2130838275;
			
			// aapt resource value: 0x7f020304
			public const int signup_galvorio_icon_opacity60 = 2130838276;
			
			// aapt resource value: 0x7f020305
			public const int signup_phone_input = 2130838277;
			
			// aapt resource value: 0x7f020306
			public const int signup_profile_background = 2130838278;
			
			// aapt resource value: 0x7f020307
			public const int small_heart_full = 2130838279;
			
			// aapt resource value: 0x7f020308
			public const int small_heart_half = 2130838280;
			
			// aapt resource value: 0x7f020309
			public const int small_heart_non = 2130838281;
			
			// aapt resource value: 0x7f02030a
			public const int StatusInputBar = 2130838282;
			
			// aapt resource value: 0x7f02030b
			public const int StatusText = 2130838283;
			
			// aapt resource value: 0x7f02030c
			public const int stickerFeedIcon = 2130838284;
			
			// aapt resource value: 0x7f02030d
			public const int stickerstore_customprogress = 2130838285;
			
			// aapt resource value: 0x7f02030e
			public const int stickerstore_pillbutton = 2130838286;
			
			// aapt resource value: 0x7f02030f
			public const int storeIcon = 2130838287;
			
			// aapt resource value: 0x7f020310
			public const int tab_divider = 2130838288;
			
			// aapt resource value: 0x7f020311
			public const int tab_indicator = 2130838289;
			
			// aapt resource value: 0x7f020312
			public const int tab_indicator_gray = 2130838290;
			
			// aapt resource value: 0x7f020313
			public const int tab_selected = 2130838291;
			
			// aapt resource value: 0x7f020314
			public const int tab_selected_gray = 2130838292;
			
			// aapt resource value: 0x7f020315
			public const int tab_text_color = 2130838293;
			
			// aapt resource value: 0x7f020316
			public const int tab_unselected = 2130838294;
			
			// aapt resource value: 0x7f020317
			public const int tab_unselected_gray = 2130838295;
			
			// aapt resource value: 0x7f020318
			public const int teach_dialog = 2130838296;
			
			// aapt resource value: 0x7f020319
			public const int tutorial_dialog_message = 2130838297;
			
			// aapt resource value: 0x7f02031a
			public const int tutorial_dialog_triangle_down = 2130838298;
			
			// aapt resource value: 0x7f02031b
			public const int tutorial_dialog_triangle_up = 2130838299;
			
			// aapt resource value: 0x7f02031c
			public const int unblock_icon = 2130838300;
			
			// aapt resource value: 0x7f02031d
			public const int unblock_icon_active = 2130838301;
			
			// aapt resource value: 0x7f02031e
			public const int unblock_icon_disable = 2130838302;
			
			// aapt resource value: 0x7f02031f
			public const int unpin_botton = 2130838303;
			
			// aapt resource value: 0x7f020320
			public const int UnreadBackground = 2130838304;
			
			// aapt resource value: 0x7f020321
			public const int vpi__tab_indicator = 2130838305;
			
			// aapt resource value: 0x7f020322
			public const int vpi__tab_selected_focused_holo = 2130838306;
			
			// aapt resource value: 0x7f020323
			public const int vpi__tab_selected_holo = 2130838307;
			
			// aapt resource value: 0x7f020324
			public const int vpi__tab_selected_pressed_holo = 2130838308;
			
			// aapt resource value: 0x7f020325
			public const int vpi__tab_unselected_focused_holo = 2130838309;
			
			// aapt resource value: 0x7f020326
			public const int vpi__tab_unselected_holo = 2130838310;
			
			// aapt resource value: 0x7f020327
			public const int vpi__tab_unselected_pressed_holo = 2130838311;
			
			// aapt resource value: 0x7f020328
			public const int white = 2130838312;
			
			// aapt resource value: 0x7f020329
			public const int white_text = 2130838313;
			
			// aapt resource value: 0x7f02032a
			public const int WhiteBackground = 2130838314;
			
			// aapt resource value: 0x7f02032b
			public const int win_background = 2130838315;
			
			// aapt resource value: 0x7f02032c
			public const int x_button = 2130838316;
			
			// aapt resource value: 0x7f02032d
			public const int xmark_selected = 2130838317;
			
			// aapt resource value: 0x7f02032e
			public const int xmark_selector = 2130838318;
			
			// aapt resource value: 0x7f02032f
			public const int xmark_unselected = 2130838319;
		}
	}
}
#pragma warning restore 1591
