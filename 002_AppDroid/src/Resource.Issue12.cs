#pragma warning disable 1591

namespace App.Droid {

	/// <summary>
	/// Resource ids that the M-R screens and the start look up and the first commit's generated
	/// pieces of this class do not hold. Each kind keeps its aapt type byte; the new entries are
	/// numbered from 0x1200 within it, clear of the generated ones. The layouts and values they
	/// name are under Resources/.
	/// </summary>
	public partial class Resource {

		public partial class Animation {
			public const int slide_left_in = 2130973184;
			public const int slide_left_out = 2130973185;
			public const int anim_left_in = 2130973186;
			public const int anim_left_out = 2130973187;
			public const int fragment_slide_left_enter = 2130973188;
			public const int fragment_slide_left_exit = 2130973189;
			public const int not_move = 2130973190;
			public const int RightSlideIn = 2130973191;
			public const int RightSlideOut = 2130973192;
			public const int shake = 2130973193;
			public const int slide_from_left = 2130973194;
			public const int slide_from_right = 2130973195;
			public const int slide_to_right = 2130973196;
		}

		public partial class Color {
			public const int dark_red_text = 2131235328;
		}

		public partial class Drawable {
			public const int welcome_omlet = 2130842112;
			public const int android_robot = 2130842113;
			public const int arrow_blue = 2130842114;
			public const int arrow_u_turn = 2130842115;
			public const int down_arrow = 2130842116;
			public const int feedlist_people = 2130842117;
			public const int left_arrow_center = 2130842118;
			public const int nearby_challenge_pic = 2130842119;
			public const int oval_yellow_menu = 2130842120;
			public const int right_arrow_center = 2130842121;
			public const int robot_boy = 2130842122;
			public const int Tab_ChallengeRecord = 2130842123;
			public const int Tab_Scores = 2130842124;
			public const int tap_here = 2130842125;
		}

		public partial class Id {
			public const int tvStartScreenTitle = 2131431936;
			public const int tvStartVersion = 2131431937;
			public const int all_caught_up_text = 2131431938;
			public const int backBtn = 2131431939;
			public const int BackgroundOmletLogoView = 2131431940;
			public const int btn_profile = 2131431941;
			public const int butClose = 2131431942;
			public const int button_camera_text = 2131431943;
			public const int button_gallery_text = 2131431944;
			public const int button_search_text = 2131431945;
			public const int circles = 2131431946;
			public const int coverCloudIcon = 2131431947;
			public const int coverIcon = 2131431948;
			public const int done = 2131431949;
			public const int empty = 2131431950;
			public const int empty_app_layout = 2131431951;
			public const int fgImage = 2131431952;
			public const int fragment_content = 2131431953;
			public const int frame_content = 2131431954;
			public const int GalvorioButtonLayout = 2131431955;
			public const int GalvorioLogoLayout = 2131431956;
			public const int GalvorioLogoLbl = 2131431957;
			public const int GalvorioSignupBtn = 2131431958;
			public const int gameApp1Icon = 2131431959;
			public const int gameApp2Icon = 2131431960;
			public const int gameChallengeCountText = 2131431961;
			public const int gamerLocationText = 2131431962;
			public const int gamerNameText = 2131431963;
			public const int iconOverlayLayout = 2131431964;
			public const int notificationLayoutId = 2131431965;
			public const int notificationsItemText = 2131431966;
			public const int notificationsItemTime = 2131431967;
			public const int notificationsListView = 2131431968;
			public const int opautil_ViewPager = 2131431969;
			public const int OtherSignupOptions = 2131431970;
			public const int PersonalProfile_Accounts_Label = 2131431971;
			public const int PersonalProfile_AccountsFlavorText = 2131431972;
			public const int PersonalProfile_AccountsSection = 2131431973;
			public const int PersonalProfile_Fragment = 2131431974;
			public const int PersonalProfile_GameProfile_Label = 2131431975;
			public const int PersonalProfile_GameProfileNew_Label = 2131431976;
			public const int PersonalProfile_GameProfileSection = 2131431977;
			public const int PersonalProfile_Logout_Label = 2131431978;
			public const int PersonalProfile_LogoutSection = 2131431979;
			public const int PersonalProfile_Name_Label = 2131431980;
			public const int PersonalProfile_Name_Value = 2131431981;
			public const int PersonalProfile_OmletId_Label = 2131431982;
			public const int PersonalProfile_OmletId_Section = 2131431983;
			public const int PersonalProfile_OmletId_Value = 2131431984;
			public const int PersonalProfile_OmletIdFlavorText = 2131431985;
			public const int PersonalProfile_QRCodeReader_Label = 2131431986;
			public const int PersonalProfile_QRCodeReaderSection = 2131431987;
			public const int PersonalProfile_Thumbnail = 2131431988;
			public const int PersonalProfile_Thumbnail_Container = 2131431989;
			public const int picture_selection_text = 2131431990;
			public const int playerImageView = 2131431991;
			public const int previousImage = 2131431992;
			public const int profile_thumbnail_image = 2131431993;
			public const int ProfileIndicator = 2131431994;
			public const int ProfilePager = 2131431995;
			public const int ProfileView = 2131431996;
			public const int prompt_profile_thumbnail_button_close = 2131431997;
			public const int reportButton = 2131431998;
			public const int runIcon = 2131431999;
			public const int SignupTextLbl = 2131432000;
			public const int SignupTitleLbl = 2131432001;
			public const int StartOmletBtn = 2131432002;
			public const int text1 = 2131432003;
			public const int ThumbnailOverlay = 2131432004;
			public const int title_text = 2131432005;
			public const int titleLabel = 2131432006;
			public const int userName = 2131432007;
		}

		public partial class Layout {
			public const int screen_splash_arcade = 2130907648;
			public const int Empty = 2130907649;
			public const int FragmentNearbyGameChallenge = 2130907650;
			public const int gamer_home = 2130907651;
			public const int GenericFragmentWithActionBarLayout = 2130907652;
			public const int NearbyGamerListView = 2130907653;
			public const int NoProfileThumbnailPromptLayout = 2130907654;
			public const int Notifications = 2130907655;
			public const int NotificationsItem = 2130907656;
			public const int OmletBrand_FeatureCell = 2130907657;
			public const int OmletBrand_Layout = 2130907658;
			public const int OmletBrand_TitleImageCell = 2130907659;
			public const int OmletBrand_TitleTextCell = 2130907660;
			public const int PersonalProfileActivity = 2130907661;
			public const int PersonalProfileFragment = 2130907662;
			public const int ProfileThumbnailPromptLayout = 2130907663;
			public const int SignUpCell = 2130907664;
		}

		public partial class Menu {
			public const int select_contacts = 2131694080;
		}
	}
}
