namespace App.Droid {
    
    
    /// <summary>
    ///  Wrapper class for the Android resources located in the R.java file
    /// </summary>
    public partial class Resource {
        
        /// <summary>
        /// Wrapper class for resource: String
        /// </summary>
        public partial class String {
            
            public const int AddChatMember = 2131165294;
            
            public const int AddContacts = 2131165293;
            
            public const int AddFromDirectory = 2131165301;
            
            public const int AddNewContact = 2131165295;
            
            public const int AddressBook = 2131165296;
            
            public const int App = 2131165322;
            
            public const int BlockedContacts = 2131165297;
            
            public const int Cancel = 2131165231;
            
            public const int Chats = 2131165318;
            
            public const int ChooseaSticker = 2131165302;
            
            public const int CloudStorage = 2131165324;
            
            public const int ConfirmEmail = 2131165304;
            
            public const int ConfirmGoogle = 2131165344;
            
            public const int ConfirmPhone = 2131165315;
            
            public const int ConnectedAccounts = 2131165292;
            
            public const int ConnectionEstablishedMsg = 2131165232;
            
            public const int Conversation = 2131165308;
            
            public const int DeleteGroup = 2131165300;
            
            public const int Dialog = 2131165299;
            
            public const int EditPicture = 2131165303;
            
            public const int EmailSignUp = 2131165305;
            
            public const int FBConnect = 2131165306;
            
            public const int FeedSettingsAlbum = 2131165363;
            
            public const int Gallery = 2131165320;
            
            public const int GifViewer = 2131165312;
            
            public const int Hello_prefix = 2131165233;
            
            public const int HiddenContacts = 2131165298;
            
            public const int Hint_msg = 2131165234;
            
            public const int HotspotsNearby = 2131165313;
            
            public const int Import = 2131165336;
            
            public const int Install = 2131165235;
            
            public const int Install_omlet_msg = 2131165236;
            
            public const int Letsgetyoustarted = 2131165310;
            
            public const int Location_Name_hint = 2131165335;
            
            public const int Logedin_omlet_msg = 2131165237;
            
            public const int Login = 2131165238;
            
            public const int Login_omlet_msg = 2131165239;
            
            public const int MoreApps = 2131165314;
            
            public const int NS_Connected = 2131165240;
            
            public const int NS_WaitForConnection = 2131165241;
            
            public const int Omlet = 2131165309;
            
            public const int Or = 2131165345;
            
            public const int PhoneSignUp = 2131165316;
            
            public const int Profile = 2131165317;
            
            public const int Reset = 2131165242;
            
            public const int Reset_gear_service_msg = 2131165243;
            
            public const int Settings = 2131165319;
            
            public const int SignUp = 2131165311;
            
            public const int CalnelixSignUp = 2131165321;
            
            public const int StickerTipMove = 2131165340;
            
            public const int StickerTipZoomInOut = 2131165341;
            
            public const int Vernacular_P0_123012512311251232125isalreadyinyourOmletcontacts46 = 2131165380;
            
            public const int Vernacular_P0_12301251231125your123212546 = 2131165381;
            
            public const int Vernacular_P0_12301251231125youranimatedpicture46 = 2131165382;
            
            public const int Vernacular_P0_12301251231125yourapp46 = 2131165383;
            
            public const int Vernacular_P0_12301251231125yourcomment58123212546 = 2131165384;
            
            public const int Vernacular_P0_12301251231125yourfile46 = 2131165385;
            
            public const int Vernacular_P0_12301251231125yourlocation46 = 2131165386;
            
            public const int Vernacular_P0_12301251231125yourpicremix46 = 2131165387;
            
            public const int Vernacular_P0_12301251231125yourpicture46 = 2131165388;
            
            public const int Vernacular_P0_12301251231125yoursticker46 = 2131165389;
            
            public const int Vernacular_P0_12301251231125yourtext58123212546 = 2131165390;
            
            public const int Vernacular_P0_12301251231125yourvideo46 = 2131165391;
            
            public const int Vernacular_P0_12301251231125yourvoicenote46 = 2131165392;
            
            public const int Vernacular_P0_1230125381231125others = 2131165393;
            
            public const int Vernacular_P0_1230125381other = 2131165394;
            
            public const int Vernacular_P0_123012539sChat = 2131165395;
            
            public const int Vernacular_P0_123012539sProfile = 2131165396;
            
            public const int Vernacular_P0_123012558Addnewcontact = 2131165397;
            
            public const int Vernacular_P0_1230125Rank581231125 = 2131165442;
            
            public const int Vernacular_P0_1230125addedsomeonetothechat46 = 2131165398;
            
            public const int Vernacular_P0_1230125cancelledaninvitation46 = 2131165399;
            
            public const int Vernacular_P0_1230125challengedyou33Willyouaccept63 = 2131165400;
            
            public const int Vernacular_P0_1230125changedthechatdetails = 2131165401;
            
            public const int Vernacular_P0_1230125chats = 2131165402;
            
            public const int Vernacular_P0_1230125checkedinsomewhere46 = 2131165403;
            
            public const int Vernacular_P0_1230125completedyourchallenge46Findoutwhowon33 = 2131165404;
            
            public const int Vernacular_P0_1230125day = 2131165405;
            
            public const int Vernacular_P0_1230125days = 2131165407;
            
            public const int Vernacular_P0_1230125doesn39tsupportalbumsharing46 = 2131165408;
            
            public const int Vernacular_P0_1230125hasbeenblocked46 = 2131165409;
            
            public const int Vernacular_P0_1230125haschallengedyouin123112533 = 2131165410;
            
            public const int Vernacular_P0_1230125hour = 2131165411;
            
            public const int Vernacular_P0_1230125hours = 2131165413;
            
            public const int Vernacular_P0_1230125invitedsomeonetothechat46 = 2131165414;
            
            public const int Vernacular_P0_1230125isat123112546 = 2131165415;
            
            public const int Vernacular_P0_1230125isnowhiddenfromyourcontactslist46 = 2131165416;
            
            public const int Vernacular_P0_1230125isrecordingaudio464646 = 2131165417;
            
            public const int Vernacular_P0_1230125istakingapicture464646 = 2131165418;
            
            public const int Vernacular_P0_1230125istyping464646 = 2131165419;
            
            public const int Vernacular_P0_1230125joined46 = 2131165420;
            
            public const int Vernacular_P0_1230125joinedthechat46 = 2131165421;
            
            public const int Vernacular_P0_1230125justjoinedOmlet46Sendthemamessage33 = 2131165422;
            
            public const int Vernacular_P0_1230125left46 = 2131165423;
            
            public const int Vernacular_P0_1230125leftthechat46 = 2131165424;
            
            public const int Vernacular_P0_1230125like = 2131165425;
            
            public const int Vernacular_P0_1230125likesthis = 2131165427;
            
            public const int Vernacular_P0_1230125likesthisx1231125 = 2131165428;
            
            public const int Vernacular_P0_1230125madeapicture = 2131165429;
            
            public const int Vernacular_P0_1230125member = 2131165430;
            
            public const int Vernacular_P0_1230125min = 2131165432;
            
            public const int Vernacular_P0_1230125minute = 2131165433;
            
            public const int Vernacular_P0_1230125newOmlets = 2131165437;
            
            public const int Vernacular_P0_1230125newchallengerequest = 2131165435;
            
            public const int Vernacular_P0_1230125of1231125 = 2131165438;
            
            public const int Vernacular_P0_1230125of1231125used464646 = 2131165439;
            
            public const int Vernacular_P0_1230125people = 2131165440;
            
            public const int Vernacular_P0_1230125ranawayfromyourchallenge33 = 2131165441;
            
            public const int Vernacular_P0_1230125removedsomeonefromthechat46 = 2131166660;
            
            public const int Vernacular_P0_1230125sent1231125 = 2131165443;
            
            public const int Vernacular_P0_1230125sent123112546 = 2131165444;
            
            public const int Vernacular_P0_1230125sentafile = 2131165445;
            
            public const int Vernacular_P0_1230125sentahighscore = 2131165446;
            
            public const int Vernacular_P0_1230125sentalocation = 2131165447;
            
            public const int Vernacular_P0_1230125sentananimatedpicture = 2131165448;
            
            public const int Vernacular_P0_1230125sentapicture = 2131165449;
            
            public const int Vernacular_P0_1230125sentasticker = 2131165450;
            
            public const int Vernacular_P0_1230125sentavideo = 2131165451;
            
            public const int Vernacular_P0_1230125sentavoicememo = 2131165452;
            
            public const int Vernacular_P0_1230125shared1231125 = 2131165453;
            
            public const int Vernacular_P0_1230125startedbroadcastingthischatnearby46 = 2131165454;
            
            public const int Vernacular_P0_1230125startedbroadcastingthischatnearbywithPIN5860b6212311256047b6246 = 2131165455;
            
            public const int Vernacular_P0_1230125wasadded46 = 2131165456;
            
            public const int Vernacular_P0_1230125wasinvited33Youcansendthemmessagesnowandtheywillseethemwhentheygettheapp46 = 2131165457;
            
            public const int Vernacular_P0_1230125wasinvited46 = 2131165458;
            
            public const int Vernacular_P0_1230125wasuninvited46 = 2131165459;
            
            public const int Vernacular_P0_1230125willnowshowinyourcontactslist46 = 2131165460;
            
            public const int Vernacular_P0_1230125win = 2131165461;
            
            public const int Vernacular_P0_12hours = 2131165463;
            
            public const int Vernacular_P0_15minutes = 2131165464;
            
            public const int Vernacular_P0_174235122760941 = 2131165465;
            
            public const int Vernacular_P0_1day = 2131165466;
            
            public const int Vernacular_P0_1hour = 2131165467;
            
            public const int Vernacular_P0_1min = 2131165468;
            
            public const int Vernacular_P0_1minute = 2131165469;
            
            public const int Vernacular_P0_1week = 2131165470;
            
            public const int Vernacular_P0_39123012539wouldliketopublishcontentto39123112539 = 2131165471;
            
            public const int Vernacular_P0_3minutes = 2131165472;
            
            public const int Vernacular_P0_3rdpartyapps = 2131165473;
            
            public const int Vernacular_P0_3rdpartyappscannotaccessyourchatdata46 = 2131165474;
            
            public const int Vernacular_P0_3rdpartyappsmayaccessyourchatdata46 = 2131165475;
            
            public const int Vernacular_P0_40PrivateNearbyChat41 = 2131165476;
            
            public const int Vernacular_P0_45 = 2131165477;
            
            public const int Vernacular_P0_4hours = 2131165478;
            
            public const int Vernacular_P0_60b6212301256047b62waitingfor = 2131165479;
            
            public const int Vernacular_P0_64520characters = 2131165480;
            
            public const int Vernacular_P0_ACCEPT = 2131165482;
            
            public const int Vernacular_P0_APINcodecouldn39tbesenttoyourphonenumber3912301253946Pleasecheckthenumberandtryagain46 = 2131165531;
            
            public const int Vernacular_P0_ASUSfreetextmessagingispoweredbyOmlet45afun44free44andsecuremessagingplatform46 = 2131165550;
            
            public const int Vernacular_P0_ASUSsocialgallery = 2131165551;
            
            public const int Vernacular_P0_AboutOmlet = 2131165481;
            
            public const int Vernacular_P0_Acceptchallenge = 2131165483;
            
            public const int Vernacular_P0_AccessDenied = 2131165485;
            
            public const int Vernacular_P0_Accesschatdata = 2131165484;
            
            public const int Vernacular_P0_AccountManagement = 2131165486;
            
            public const int Vernacular_P0_Activatingsubscription464646 = 2131165487;
            
            public const int Vernacular_P0_Add = 2131165488;
            
            public const int Vernacular_P0_AddContact = 2131165494;
            
            public const int Vernacular_P0_AddFromDirectory = 2131165502;
            
            public const int Vernacular_P0_AddMembers = 2131165503;
            
            public const int Vernacular_P0_AddOmletID = 2131165507;
            
            public const int Vernacular_P0_AddPicture = 2131165509;
            
            public const int Vernacular_P0_AddStickers = 2131165512;
            
            public const int Vernacular_P0_Addamessage = 2131165489;
            
            public const int Vernacular_P0_AddandInviteviaEmail = 2131165490;
            
            public const int Vernacular_P0_AddandInviteviaFreeSMS = 2131165491;
            
            public const int Vernacular_P0_Addchatmember = 2131165492;
            
            public const int Vernacular_P0_Addcontact = 2131165493;
            
            public const int Vernacular_P0_Addcontacts = 2131165495;
            
            public const int Vernacular_P0_Added = 2131165496;
            
            public const int Vernacular_P0_Added1230125asacontact46 = 2131165497;
            
            public const int Vernacular_P0_Added1230125tofavorites = 2131165498;
            
            public const int Vernacular_P0_Addedcontact46 = 2131165499;
            
            public const int Vernacular_P0_Addfriend = 2131165500;
            
            public const int Vernacular_P0_Addfriendtoyourcontactslist = 2131165501;
            
            public const int Vernacular_P0_Addmoreaccounts = 2131165504;
            
            public const int Vernacular_P0_Addmorefriends = 2131165505;
            
            public const int Vernacular_P0_Addnewcontact = 2131165506;
            
            public const int Vernacular_P0_Addothers = 2131165508;
            
            public const int Vernacular_P0_AddressBook = 2131165510;
            
            public const int Vernacular_P0_Addressbookfriends = 2131165511;
            
            public const int Vernacular_P0_Addthisstickertoyourlibrary63 = 2131165513;
            
            public const int Vernacular_P0_Addtochat = 2131165514;
            
            public const int Vernacular_P0_Afterdeletion44yourcustomstickerswon39texistanymore33 = 2131165515;
            
            public const int Vernacular_P0_Album = 2131165516;
            
            public const int Vernacular_P0_Albums = 2131165517;
            
            public const int Vernacular_P0_All = 2131165518;
            
            public const int Vernacular_P0_AllofyourOmletfriendsareinthechat46 = 2131165520;
            
            public const int Vernacular_P0_Allofyourgroup39sphotosinonealbum46 = 2131165519;
            
            public const int Vernacular_P0_Allow = 2131165521;
            
            public const int Vernacular_P0_AllowOmlettoaccessyourcamerabygoingtoyourdevice39sSettings62Privacy62Camera = 2131165522;
            
            public const int Vernacular_P0_AllowOmlettoaccessyourlocationbygoingtoyourdevice39sSettings62Privacy62LocationServices = 2131165523;
            
            public const int Vernacular_P0_AllowOmlettoaccessyourmicrophonebygoingtoyourphone39sSettings62Privacy62Microphone = 2131165524;
            
            public const int Vernacular_P0_AllowOmlettoaccessyourphotosbygoingtoyourdevice39sSettings62Privacy62Photos = 2131165525;
            
            public const int Vernacular_P0_Allthechallengeswillexpireafter7days46 = 2131165526;
            
            public const int Vernacular_P0_Amazon = 2131165527;
            
            public const int Vernacular_P0_AndroidWearEditor = 2131165528;
            
            public const int Vernacular_P0_Anerroroccuredwhiletryingtolaunchthegame46Pleasetryagainfromthelistofgames46 = 2131165529;
            
            public const int Vernacular_P0_Anupdateisrequired44pleasewaitwhileitdownloads = 2131165530;
            
            public const int Vernacular_P0_App = 2131165532;
            
            public const int Vernacular_P0_ApproveSubscription = 2131165533;
            
            public const int Vernacular_P0_Apps = 2131165534;
            
            public const int Vernacular_P0_Arcade = 2131165535;
            
            public const int Vernacular_P0_Areyousureyou39reconnectedtotheInternet63 = 2131165536;
            
            public const int Vernacular_P0_Areyousureyouwanttodeletethisfromeveryoneinthegroup63 = 2131165537;
            
            public const int Vernacular_P0_Areyousureyouwanttodiscardyourchanges63 = 2131165538;
            
            public const int Vernacular_P0_AreyousureyouwanttodisconnectCloudstorage63 = 2131165539;
            
            public const int Vernacular_P0_AreyousureyouwanttodownloadthisFREEstickerpack63 = 2131165540;
            
            public const int Vernacular_P0_Areyousureyouwanttoleavethechat3912301253963Youwillnotreceivefuturemessagesforthischat46 = 2131165541;
            
            public const int Vernacular_P0_Areyousureyouwanttooverwriteyourexistingtext63 = 2131165542;
            
            public const int Vernacular_P0_Areyousureyouwanttopinthisapp63 = 2131165543;
            
            public const int Vernacular_P0_Areyousureyouwanttoremove1230125fromthischat63 = 2131165544;
            
            public const int Vernacular_P0_Areyousureyouwanttoremoveallchatswith123012544preventfutureattemptstocontactyou44andflagthemforbeinginappropriate63 = 2131165545;
            
            public const int Vernacular_P0_Areyousureyouwanttostopreceivingnewmessagesfor39123012539onallyourdevices63 = 2131165546;
            
            public const int Vernacular_P0_Areyousureyouwanttounpinthisapp63 = 2131165547;
            
            public const int Vernacular_P0_Areyousureyouwouldliketodeletethiswearentry63 = 2131165548;
            
            public const int Vernacular_P0_Aserverwiththespecifiedhostnamecouldnotbefound46 = 2131165549;
            
            public const int Vernacular_P0_AsusfreetextmessagingispoweredbyOmlet45afun44free44andsecuremessagingplatform46 = 2131166661;
            
            public const int Vernacular_P0_AuthenticationError = 2131165552;
            
            public const int Vernacular_P0_AvailablePhotoActions = 2131165553;
            
            public const int Vernacular_P0_BACK = 2131165555;
            
            public const int Vernacular_P0_BESTSCORES = 2131165564;
            
            public const int Vernacular_P0_Back = 2131165554;
            
            public const int Vernacular_P0_BadOmletID = 2131165558;
            
            public const int Vernacular_P0_BadPIN = 2131165559;
            
            public const int Vernacular_P0_BadgeUnlocked33 = 2131165557;
            
            public const int Vernacular_P0_Badges = 2131165556;
            
            public const int Vernacular_P0_Baidu = 2131165560;
            
            public const int Vernacular_P0_BaiduMap = 2131165561;
            
            public const int Vernacular_P0_BeCreative = 2131165562;
            
            public const int Vernacular_P0_Ben = 2131165563;
            
            public const int Vernacular_P0_Beta1460 = 2131165565;
            
            public const int Vernacular_P0_BingMaps = 2131165566;
            
            public const int Vernacular_P0_Block = 2131165567;
            
            public const int Vernacular_P0_Block1230125 = 2131165568;
            
            public const int Vernacular_P0_Blockedcontacts = 2131165571;
            
            public const int Vernacular_P0_Blockedcontactsinchat = 2131165572;
            
            public const int Vernacular_P0_Bottomtext464646 = 2131165573;
            
            public const int Vernacular_P0_Box = 2131165574;
            
            public const int Vernacular_P0_Broadcastingyourchatnearby33 = 2131165575;
            
            public const int Vernacular_P0_Broadcastingyourchatnearbyletspeoplewhereyouarejoiniteasily46 = 2131165576;
            
            public const int Vernacular_P0_Broadcastnearbychatopenly = 2131165577;
            
            public const int Vernacular_P0_BroadcastnearbychatwithPIN = 2131165578;
            
            public const int Vernacular_P0_ByOmletID44phonenumber44oremail = 2131165580;
            
            public const int Vernacular_P0_Bye126 = 2131165579;
            
            public const int Vernacular_P0_Bypressing39Continue39Iagreetothe1230125PrivacyPolicy1231125and1232125EULA1233125ofOmlet46 = 2131165581;
            
            public const int Vernacular_P0_Bypressing39Next39IagreetoOmlet39s1230125PrivacyPolicy1231125and1232125EULA123312546 = 2131165582;
            
            public const int Vernacular_P0_CHALLENGE = 2131165602;
            
            public const int Vernacular_P0_CHALLENGEAGAIN = 2131165605;
            
            public const int Vernacular_P0_CHALLENGES = 2131165614;
            
            public const int Vernacular_P0_CLOSE = 2131165656;
            
            public const int Vernacular_P0_CREATING = 2131165721;
            
            public const int Vernacular_P0_Callme33 = 2131165583;
            
            public const int Vernacular_P0_Camera = 2131165584;
            
            public const int Vernacular_P0_Cameranotavailable = 2131165585;
            
            public const int Vernacular_P0_Can39taccesscamera = 2131165586;
            
            public const int Vernacular_P0_Can39taccessphotos = 2131165587;
            
            public const int Vernacular_P0_Can39taccessthecamera46Pleasecheckpermissionsettingsandtryagain33 = 2131165588;
            
            public const int Vernacular_P0_Can39tgoback = 2131165589;
            
            public const int Vernacular_P0_Can39trecordaudio = 2131165590;
            
            public const int Vernacular_P0_Can39tsetchatname = 2131165591;
            
            public const int Vernacular_P0_Cancel = 2131165592;
            
            public const int Vernacular_P0_Cancelled = 2131165594;
            
            public const int Vernacular_P0_CannotSaveSticker = 2131165600;
            
            public const int Vernacular_P0_Cannotaddthisstickertoyourlibrary46 = 2131165595;
            
            public const int Vernacular_P0_Cannotconnecttomapservice33 = 2131165596;
            
            public const int Vernacular_P0_Cannotloadthisimage46 = 2131165597;
            
            public const int Vernacular_P0_Cannotopencamera = 2131165598;
            
            public const int Vernacular_P0_Cannotregisterforpushnotifications46PleasemakesurethatyouhavethePlayStoreinstalledandthatyouareconnectedtotheinternet46Contactdeveloperwithdetailsifthispersists46 = 2131165599;
            
            public const int Vernacular_P0_Challenge = 2131165601;
            
            public const int Vernacular_P0_Challenge1230125time = 2131165603;
            
            public const int Vernacular_P0_ChallengeCompleted33 = 2131165606;
            
            public const int Vernacular_P0_ChallengeFriend = 2131165609;
            
            public const int Vernacular_P0_ChallengeReceived = 2131165610;
            
            public const int Vernacular_P0_ChallengeReceived33 = 2131165611;
            
            public const int Vernacular_P0_ChallengeRequests = 2131165612;
            
            public const int Vernacular_P0_Challenges = 2131165613;
            
            public const int Vernacular_P0_Challengesaredisabled = 2131165615;
            
            public const int Vernacular_P0_Challengesuccessfullysent33 = 2131165616;
            
            public const int Vernacular_P0_Challengeswillexpireafter7days46Ifyoudonotwanttorecievechallenges44youcanturnthemoffin60b62GameSettings6047b62 = 2131165617;
            
            public const int Vernacular_P0_ChangeChatPhoto = 2131165618;
            
            public const int Vernacular_P0_ChangethelanguageforOmlet = 2131165619;
            
            public const int Vernacular_P0_Changewebappsettings = 2131165620;
            
            public const int Vernacular_P0_Changeyourphoto = 2131165621;
            
            public const int Vernacular_P0_Changeyourprofilepicture = 2131165622;
            
            public const int Vernacular_P0_Changingnotificationprovider464646 = 2131165623;
            
            public const int Vernacular_P0_ChatAlbum = 2131165624;
            
            public const int Vernacular_P0_ChatSettings = 2131165630;
            
            public const int Vernacular_P0_Chatin1230125 = 2131165625;
            
            public const int Vernacular_P0_Chatnotavailable = 2131165626;
            
            public const int Vernacular_P0_Chatnotfound33 = 2131165627;
            
            public const int Vernacular_P0_Chatnow = 2131165628;
            
            public const int Vernacular_P0_Chats = 2131165629;
            
            public const int Vernacular_P0_ChatsNearby = 2131165632;
            
            public const int Vernacular_P0_Chatsincommon581230125 = 2131165631;
            
            public const int Vernacular_P0_Chattingwithfriendsiseasy46Addthemhere46TheycanstartchattingwithoutinstallingOmlet46 = 2131165633;
            
            public const int Vernacular_P0_Chatwith1230125 = 2131165634;
            
            public const int Vernacular_P0_ChatwithTeamOmlet = 2131165636;
            
            public const int Vernacular_P0_ChatwithmeonOmlet33 = 2131165635;
            
            public const int Vernacular_P0_Check45In = 2131165637;
            
            public const int Vernacular_P0_CheckyourSMS33 = 2131165638;
            
            public const int Vernacular_P0_Checkyourspamfolder = 2131165639;
            
            public const int Vernacular_P0_ChooseApp = 2131165643;
            
            public const int Vernacular_P0_ChooseBrush = 2131165645;
            
            public const int Vernacular_P0_ChooseColor = 2131165646;
            
            public const int Vernacular_P0_ChooseEditor = 2131165648;
            
            public const int Vernacular_P0_ChooseStore = 2131165649;
            
            public const int Vernacular_P0_ChooseaSticker = 2131165644;
            
            public const int Vernacular_P0_Chooseacontact = 2131165640;
            
            public const int Vernacular_P0_Chooseagroup = 2131165641;
            
            public const int Vernacular_P0_Chooseapicture = 2131165642;
            
            public const int Vernacular_P0_Choosecontacts = 2131165647;
            
            public const int Vernacular_P0_Click33 = 2131165650;
            
            public const int Vernacular_P0_Clickheretofindcontacts44nearbychats44andothergreatfeatures46 = 2131165651;
            
            public const int Vernacular_P0_Clicktoopenaudio39123012539 = 2131165652;
            
            public const int Vernacular_P0_Clicktoopencontact39123012539 = 2131165653;
            
            public const int Vernacular_P0_Clicktoopenfile39123012539 = 2131165654;
            
            public const int Vernacular_P0_Close = 2131165655;
            
            public const int Vernacular_P0_Cloud = 2131165657;
            
            public const int Vernacular_P0_Cloudstorage = 2131165658;
            
            public const int Vernacular_P0_Cloudstorageaccountwasdisconnected = 2131165659;
            
            public const int Vernacular_P0_Cloudstorageisdisabledbecauseyouareoutofspace = 2131165660;
            
            public const int Vernacular_P0_Collectphotoseasily = 2131165661;
            
            public const int Vernacular_P0_Commandnotfound = 2131165662;
            
            public const int Vernacular_P0_Comment = 2131165663;
            
            public const int Vernacular_P0_Comments = 2131165664;
            
            public const int Vernacular_P0_Confirm = 2131165665;
            
            public const int Vernacular_P0_ConfirmDeletion = 2131165666;
            
            public const int Vernacular_P0_ConfirmDownload = 2131165667;
            
            public const int Vernacular_P0_ConfirmEmail = 2131165668;
            
            public const int Vernacular_P0_ConfirmPhone = 2131165669;
            
            public const int Vernacular_P0_ConfirmSaveSticker = 2131165670;
            
            public const int Vernacular_P0_Confirmyouremail = 2131165671;
            
            public const int Vernacular_P0_Congratulations33 = 2131165672;
            
            public const int Vernacular_P0_Congratulations3333 = 2131165673;
            
            public const int Vernacular_P0_Congratulations33NowyouarereadytoentertheArcadeandsendchallenges46 = 2131165674;
            
            public const int Vernacular_P0_Connect = 2131165675;
            
            public const int Vernacular_P0_ConnectYourOwnCloud = 2131165686;
            
            public const int Vernacular_P0_Connectandmanagemoreofyouraccountssothatyourfriendscanfindyoueasily46 = 2131165676;
            
            public const int Vernacular_P0_ConnectedService = 2131165678;
            
            public const int Vernacular_P0_Connectedaccounts = 2131165677;
            
            public const int Vernacular_P0_Connecting464646 = 2131165679;
            
            public const int Vernacular_P0_ConnectingtoGalvorio464646 = 2131165680;
            
            public const int Vernacular_P0_Connectiontowearablefailed = 2131165681;
            
            public const int Vernacular_P0_Connecttocloudstoragetosaveyourchathistory46 = 2131165682;
            
            public const int Vernacular_P0_Connecttosaveeverythingtoyourfavoritecloudservice = 2131165683;
            
            public const int Vernacular_P0_ConnectwithGoogle = 2131165684;
            
            public const int Vernacular_P0_ConnectyouridentitiestoOmletsothatyourfriendscanfindyou33 = 2131165685;
            
            public const int Vernacular_P0_Contactdetails = 2131165687;
            
            public const int Vernacular_P0_Contacts = 2131165688;
            
            public const int Vernacular_P0_Continue = 2131165689;
            
            public const int Vernacular_P0_Conversation = 2131165690;
            
            public const int Vernacular_P0_Copy = 2131165691;
            
            public const int Vernacular_P0_Copylink = 2131165692;
            
            public const int Vernacular_P0_Copylinktoclipboard = 2131165693;
            
            public const int Vernacular_P0_Copyrightinfringment = 2131165694;
            
            public const int Vernacular_P0_Couldn39taddthiscontact46 = 2131165695;
            
            public const int Vernacular_P0_Couldn39tconnectFacebook46Checkyournetworkconnection = 2131165696;
            
            public const int Vernacular_P0_Couldn39tfindachat = 2131165697;
            
            public const int Vernacular_P0_Couldn39tfindasourcetopickphotos33 = 2131165698;
            
            public const int Vernacular_P0_Couldn39tfindthischat = 2131165699;
            
            public const int Vernacular_P0_Couldn39tfindthisgroup = 2131165700;
            
            public const int Vernacular_P0_Couldn39tfindthispost = 2131165701;
            
            public const int Vernacular_P0_Couldn39tgetmap46Checkyournetworkconnection46 = 2131165702;
            
            public const int Vernacular_P0_Couldn39tidentifyyourlocation46 = 2131165703;
            
            public const int Vernacular_P0_Couldn39tmakesticker = 2131165704;
            
            public const int Vernacular_P0_Couldn39topenfile = 2131165705;
            
            public const int Vernacular_P0_Couldn39topenphoto = 2131165706;
            
            public const int Vernacular_P0_Couldn39tsavepicture = 2131165707;
            
            public const int Vernacular_P0_Couldn39tsavepictures = 2131165708;
            
            public const int Vernacular_P0_Couldn39tsendaSMSfromthisdevice46 = 2131165710;
            
            public const int Vernacular_P0_Couldn39tsendanemailfromthisdevice46 = 2131165709;
            
            public const int Vernacular_P0_Couldn39tunsharethisgroup46 = 2131165711;
            
            public const int Vernacular_P0_Couldnotgetstickerpackpreview = 2131165712;
            
            public const int Vernacular_P0_Couldnotloadpage = 2131165713;
            
            public const int Vernacular_P0_Create = 2131165714;
            
            public const int Vernacular_P0_CreateNearbyChat = 2131165716;
            
            public const int Vernacular_P0_CreateOmletID = 2131165718;
            
            public const int Vernacular_P0_CreatePack = 2131165719;
            
            public const int Vernacular_P0_Created = 2131165715;
            
            public const int Vernacular_P0_Createnewgroup = 2131165717;
            
            public const int Vernacular_P0_Createyourownstickers44editphotos44andmore46 = 2131165720;
            
            public const int Vernacular_P0_Creativetools = 2131165722;
            
            public const int Vernacular_P0_Croparea = 2131165723;
            
            public const int Vernacular_P0_Cropthephototoselectaneditregion46 = 2131165724;
            
            public const int Vernacular_P0_CustomPacks = 2131165725;
            
            public const int Vernacular_P0_CustomStickers = 2131165726;
            
            public const int Vernacular_P0_Default = 2131165727;
            
            public const int Vernacular_P0_Delete = 2131165728;
            
            public const int Vernacular_P0_DeleteGroup = 2131165730;
            
            public const int Vernacular_P0_DeleteSticker = 2131165732;
            
            public const int Vernacular_P0_DeleteStickerPack = 2131165733;
            
            public const int Vernacular_P0_Deletedbysomeone46 = 2131165729;
            
            public const int Vernacular_P0_Deleteselectedstickers63 = 2131165731;
            
            public const int Vernacular_P0_Deletestickerpack63 = 2131165734;
            
            public const int Vernacular_P0_Deletingallstickerswilldeletethisstickerpack4610Afterdeletion44yourcustomstickerpackwon39texistanymore33 = 2131165735;
            
            public const int Vernacular_P0_Delivernotificationsusing = 2131165736;
            
            public const int Vernacular_P0_Deny = 2131165737;
            
            public const int Vernacular_P0_Denyaccess = 2131165738;
            
            public const int Vernacular_P0_Details = 2131165739;
            
            public const int Vernacular_P0_Developer = 2131165740;
            
            public const int Vernacular_P0_Dialog = 2131165741;
            
            public const int Vernacular_P0_Didn39tgetanemail63 = 2131165742;
            
            public const int Vernacular_P0_DidyouforgettoenteraPIN63 = 2131165743;
            
            public const int Vernacular_P0_DisableShare = 2131165745;
            
            public const int Vernacular_P0_Disablednotificationsforthischat46 = 2131165744;
            
            public const int Vernacular_P0_Discardchanges63 = 2131165746;
            
            public const int Vernacular_P0_Disconnect = 2131165747;
            
            public const int Vernacular_P0_DisconnectAccount = 2131165748;
            
            public const int Vernacular_P0_DisconnectBaidu = 2131165749;
            
            public const int Vernacular_P0_DisconnectBox = 2131165750;
            
            public const int Vernacular_P0_DisconnectDropbox = 2131165751;
            
            public const int Vernacular_P0_DisconnectOmStore = 2131165752;
            
            public const int Vernacular_P0_DisconnectOneDrive = 2131165753;
            
            public const int Vernacular_P0_Discovernewgamesandpeoplebycreatingchallenges33 = 2131165754;
            
            public const int Vernacular_P0_Doitnow = 2131165755;
            
            public const int Vernacular_P0_Don39tshownotifications46 = 2131165756;
            
            public const int Vernacular_P0_Done = 2131165757;
            
            public const int Vernacular_P0_Donotreceiverequestfromthisperson = 2131165758;
            
            public const int Vernacular_P0_Download = 2131165759;
            
            public const int Vernacular_P0_Downloadcomplete = 2131165760;
            
            public const int Vernacular_P0_Downloadfailed44tryagain = 2131165761;
            
            public const int Vernacular_P0_Downloadfreegame33 = 2131165762;
            
            public const int Vernacular_P0_Downloadinghigh45resolutionpicture = 2131165763;
            
            public const int Vernacular_P0_Downloadinghigh45resolutionpictures = 2131165764;
            
            public const int Vernacular_P0_Doyouwanttodeletethissticker63 = 2131165765;
            
            public const int Vernacular_P0_Doyouwanttodeletethisstickerpack63 = 2131165766;
            
            public const int Vernacular_P0_Doyouwanttojointhischat63 = 2131165767;
            
            public const int Vernacular_P0_Doyouwanttoleavewithoutconnectingtoanycloud63 = 2131165768;
            
            public const int Vernacular_P0_Doyouwanttoremovethisnearbyshortcut6310Afterremoving44youcanstilljointhenearbyfromleftsidebar46 = 2131165769;
            
            public const int Vernacular_P0_Doyouwanttosaveyourchanges63 = 2131165770;
            
            public const int Vernacular_P0_Doyouwanttosharethisdatainthechat3912301253963 = 2131165771;
            
            public const int Vernacular_P0_Doyouwanttostartanewchat63 = 2131165772;
            
            public const int Vernacular_P0_Doyouwanttostartanewchatwith123012563 = 2131165773;
            
            public const int Vernacular_P0_Draw = 2131165774;
            
            public const int Vernacular_P0_Drawing = 2131165775;
            
            public const int Vernacular_P0_Dropbox = 2131165776;
            
            public const int Vernacular_P0_Duration = 2131165777;
            
            public const int Vernacular_P0_EULA = 2131165808;
            
            public const int Vernacular_P0_Earth = 2131165778;
            
            public const int Vernacular_P0_Edit = 2131165779;
            
            public const int Vernacular_P0_EditCustomStickers = 2131165780;
            
            public const int Vernacular_P0_EditNearbyChat = 2131165781;
            
            public const int Vernacular_P0_EditPhoto = 2131165782;
            
            public const int Vernacular_P0_EditPicture = 2131165783;
            
            public const int Vernacular_P0_Email = 2131165784;
            
            public const int Vernacular_P0_EmailSignUp = 2131165785;
            
            public const int Vernacular_P0_Enable = 2131165786;
            
            public const int Vernacular_P0_EnableFullOmletMode = 2131165788;
            
            public const int Vernacular_P0_EnableShare = 2131165789;
            
            public const int Vernacular_P0_Enablednotificationsforthischat46 = 2131165787;
            
            public const int Vernacular_P0_EnterText = 2131165793;
            
            public const int Vernacular_P0_EnteranID44email44orphonenumber = 2131165790;
            
            public const int Vernacular_P0_EnteranID44phonenumber44oremail = 2131165791;
            
            public const int Vernacular_P0_Enternumberforthisphone = 2131165792;
            
            public const int Vernacular_P0_EnterthePINtojoin39123012539 = 2131165794;
            
            public const int Vernacular_P0_EnteryourPIN = 2131165797;
            
            public const int Vernacular_P0_Enteryouremail = 2131165795;
            
            public const int Vernacular_P0_Enteryourphonenumber = 2131165796;
            
            public const int Vernacular_P0_Error = 2131165798;
            
            public const int Vernacular_P0_Errorbroadcastingthenearbychat = 2131165799;
            
            public const int Vernacular_P0_Errorcreatingchat = 2131165800;
            
            public const int Vernacular_P0_Errorcreatinghotspot = 2131165801;
            
            public const int Vernacular_P0_Errorloggingout = 2131165802;
            
            public const int Vernacular_P0_Errorlookingupuserprofile46 = 2131165803;
            
            public const int Vernacular_P0_Erroropeningthisfile46Areyouconnectedtotheinternet63 = 2131165804;
            
            public const int Vernacular_P0_Errorplayingaudio46 = 2131165805;
            
            public const int Vernacular_P0_ErrorreadingQRcode46 = 2131165806;
            
            public const int Vernacular_P0_Errorstoppingbroadcastofthenearbychat46Pleasetryagain46 = 2131165807;
            
            public const int Vernacular_P0_ExchangeQRcodes = 2131165809;
            
            public const int Vernacular_P0_Exiting = 2131165810;
            
            public const int Vernacular_P0_Expressyourself = 2131165811;
            
            public const int Vernacular_P0_FAQ = 2131165823;
            
            public const int Vernacular_P0_Facebook = 2131165812;
            
            public const int Vernacular_P0_FacebookServiceUnavailable = 2131165814;
            
            public const int Vernacular_P0_FacebookSignUp = 2131165815;
            
            public const int Vernacular_P0_FacebookUser = 2131165816;
            
            public const int Vernacular_P0_Facebookfriends = 2131165813;
            
            public const int Vernacular_P0_FailedatconnectingtoGoogle = 2131165817;
            
            public const int Vernacular_P0_Failedtodeliveryourmessagetothegroup46 = 2131165818;
            
            public const int Vernacular_P0_Failedtolookupyouraccount46 = 2131165819;
            
            public const int Vernacular_P0_Failedtosendcontent1230125 = 2131165820;
            
            public const int Vernacular_P0_Failure58Itemnotadded33 = 2131165821;
            
            public const int Vernacular_P0_Family = 2131165822;
            
            public const int Vernacular_P0_Favorite = 2131165824;
            
            public const int Vernacular_P0_Favoritechats40123012541 = 2131165825;
            
            public const int Vernacular_P0_Favoritecontacts40123012541 = 2131165826;
            
            public const int Vernacular_P0_Favorites = 2131165827;
            
            public const int Vernacular_P0_Favorites40123012541 = 2131165828;
            
            public const int Vernacular_P0_Feedback = 2131165831;
            
            public const int Vernacular_P0_Feednotfound33 = 2131165832;
            
            public const int Vernacular_P0_Fetchingfile = 2131165833;
            
            public const int Vernacular_P0_Fetchinglocation464646 = 2131165834;
            
            public const int Vernacular_P0_Filetoolarge46Maximumsizeis4MB46 = 2131165835;
            
            public const int Vernacular_P0_Findingfriend464646 = 2131165836;
            
            public const int Vernacular_P0_Findingfriends464646 = 2131165837;
            
            public const int Vernacular_P0_Findyourfriends = 2131165838;
            
            public const int Vernacular_P0_Findyourfriends63 = 2131165839;
            
            public const int Vernacular_P0_Finishingsignup44justamoment464646 = 2131165840;
            
            public const int Vernacular_P0_Flag1230125formoderation63 = 2131165841;
            
            public const int Vernacular_P0_Flickr = 2131165842;
            
            public const int Vernacular_P0_FlyTrap = 2131165843;
            
            public const int Vernacular_P0_Foundanexistingchat = 2131165844;
            
            public const int Vernacular_P0_Free = 2131165845;
            
            public const int Vernacular_P0_Friends = 2131165846;
            
            public const int Vernacular_P0_Friends40123012541 = 2131165847;
            
            public const int Vernacular_P0_Fun44Free38Private = 2131165848;
            
            public const int Vernacular_P0_GAMELIST = 2131165854;
            
            public const int Vernacular_P0_GIFItBack = 2131165870;
            
            public const int Vernacular_P0_GIFSearch = 2131165872;
            
            public const int Vernacular_P0_Galaxy = 2131165849;
            
            public const int Vernacular_P0_Gallery = 2131165850;
            
            public const int Vernacular_P0_GameError33 = 2131165852;
            
            public const int Vernacular_P0_GameIdcouldnotbefoundbecausethetokenwasnotpassedbackcorrectly46 = 2131165853;
            
            public const int Vernacular_P0_GameProfile = 2131165855;
            
            public const int Vernacular_P0_GameSettings = 2131165858;
            
            public const int Vernacular_P0_GameSettingsPage = 2131165859;
            
            public const int Vernacular_P0_Gamechallengesaredisabled46GototheGameSettingsPagetoturnthemon46 = 2131165851;
            
            public const int Vernacular_P0_Gamerswillnotabletochallengeyouunlessyousetyourprofilepicture46 = 2131165856;
            
            public const int Vernacular_P0_Games = 2131165857;
            
            public const int Vernacular_P0_Gamesplayed = 2131165860;
            
            public const int Vernacular_P0_GeneratingQRcode464646 = 2131165861;
            
            public const int Vernacular_P0_GetMyApp = 2131165862;
            
            public const int Vernacular_P0_GetMyApp581230125 = 2131165863;
            
            public const int Vernacular_P0_GetMyStickerPack = 2131165864;
            
            public const int Vernacular_P0_GetMyStickerPack581230125 = 2131165865;
            
            public const int Vernacular_P0_GetOmletsowecanchatforfree33 = 2131165866;
            
            public const int Vernacular_P0_GetOmletsowecanchatforfree331230125 = 2131165867;
            
            public const int Vernacular_P0_GetStarted = 2131165868;
            
            public const int Vernacular_P0_Gettingalinktoshare464646 = 2131165869;
            
            public const int Vernacular_P0_GifViewer = 2131165873;
            
            public const int Vernacular_P0_Gifnotavailable = 2131165871;
            
            public const int Vernacular_P0_GitChat = 2131165874;
            
            public const int Vernacular_P0_Go = 2131165875;
            
            public const int Vernacular_P0_Google = 2131165876;
            
            public const int Vernacular_P0_GoogleDrive = 2131165877;
            
            public const int Vernacular_P0_GoogleMaps = 2131165878;
            
            public const int Vernacular_P0_GooglePlayServices = 2131165879;
            
            public const int Vernacular_P0_GooglePlayServicesnotavailableonthisdevice46 = 2131165880;
            
            public const int Vernacular_P0_GoogleTranslatemayneedtobeinstalledorupdated = 2131165881;
            
            public const int Vernacular_P0_Gototheappstoretodownloadthisapp63 = 2131165882;
            
            public const int Vernacular_P0_Grantaccess = 2131165883;
            
            public const int Vernacular_P0_Grantlocationaccess63 = 2131165884;
            
            public const int Vernacular_P0_Grantmediaaccess63 = 2131165885;
            
            public const int Vernacular_P0_Groupdetails = 2131165886;
            
            public const int Vernacular_P0_HappyGaming33 = 2131165887;
            
            public const int Vernacular_P0_Harassment = 2131165888;
            
            public const int Vernacular_P0_Haveyoucheckedyourspamfolderfortheconfirmationemail63 = 2131165891;
            
            public const int Vernacular_P0_Here = 2131165892;
            
            public const int Vernacular_P0_HereMaps = 2131165893;
            
            public const int Vernacular_P0_Hi = 2131165894;
            
            public const int Vernacular_P0_Hi44IamOmletRobot33LetmeshowyouaroundtheArcade33First44clickCHALLENGEtoplayagainstotherOmletGamers46 = 2131165895;
            
            public const int Vernacular_P0_Hiddencontact = 2131165896;
            
            public const int Vernacular_P0_Hiddencontacts = 2131165898;
            
            public const int Vernacular_P0_Hidefromcontactlist = 2131165899;
            
            public const int Vernacular_P0_HideinContacts = 2131165901;
            
            public const int Vernacular_P0_Hideincontacts = 2131165900;
            
            public const int Vernacular_P0_Galvorio = 2131165906;
            
            public const int Vernacular_P0_I39dliketoleavesomefeedback33 = 2131165907;
            
            public const int Vernacular_P0_I39llcallyoulater = 2131165908;
            
            public const int Vernacular_P0_I39monOmlet44sendmeamessage33 = 2131165909;
            
            public const int Vernacular_P0_ID58 = 2131166662;
            
            public const int Vernacular_P0_ITWASADRAW = 2131165948;
            
            public const int Vernacular_P0_Ichecked = 2131165910;
            
            public const int Vernacular_P0_Identities = 2131165911;
            
            public const int Vernacular_P0_Ididn39treceiveaverificationemailfor1230125 = 2131165912;
            
            public const int Vernacular_P0_Ifitgetstoonoisyinhere44youcanturnoffpushnotificationsforjustthischatinthesettingsmenu46 = 2131165913;
            
            public const int Vernacular_P0_Ifyou39restillhavetroublereceivingaPIN44youcantryto1230125connectusinganotheraccount1231125 = 2131165914;
            
            public const int Vernacular_P0_Ifyoudonotwanttorecievechallenges44youcanturnthemoffin = 2131165915;
            
            public const int Vernacular_P0_IfyouenjoyusingOmlet44wouldyoumindtakingamomenttorateit63Itwon8217ttakemorethanaminute46Thanksforyoursupport33 = 2131165916;
            
            public const int Vernacular_P0_Ifyoureportthisperson44wewillalsotrytopreventtheirprofilefromshowingupforyou46 = 2131165917;
            
            public const int Vernacular_P0_Ifyoustillhavetroublesigningin44please1230125contactOmlet1231125 = 2131165918;
            
            public const int Vernacular_P0_IhadtroublelogginginwithFacebook46 = 2131165919;
            
            public const int Vernacular_P0_Ijustscored464646123012533 = 2131165920;
            
            public const int Vernacular_P0_ImageSearch = 2131165922;
            
            public const int Vernacular_P0_Imagenotfoundforediting46 = 2131165921;
            
            public const int Vernacular_P0_Imissyou = 2131165923;
            
            public const int Vernacular_P0_Imissyou33 = 2131165924;
            
            public const int Vernacular_P0_ImportChatData = 2131165925;
            
            public const int Vernacular_P0_ImportSticker = 2131165927;
            
            public const int Vernacular_P0_Importingfacebookfriends = 2131165926;
            
            public const int Vernacular_P0_In45AppPurchases = 2131165928;
            
            public const int Vernacular_P0_Install = 2131165929;
            
            public const int Vernacular_P0_Instantlyconnecttothepeoplearoundyou33 = 2131165930;
            
            public const int Vernacular_P0_Invalidemailaddress = 2131165931;
            
            public const int Vernacular_P0_Invalidname = 2131165932;
            
            public const int Vernacular_P0_Invalidphonenumber = 2131165933;
            
            public const int Vernacular_P0_Invalidsignupcode = 2131165934;
            
            public const int Vernacular_P0_InvitationSent33 = 2131165935;
            
            public const int Vernacular_P0_Invite = 2131165936;
            
            public const int Vernacular_P0_InviteFriends = 2131165939;
            
            public const int Vernacular_P0_Invited = 2131165937;
            
            public const int Vernacular_P0_Invitefailed44checkyournetworkconnection = 2131165938;
            
            public const int Vernacular_P0_Invitefriendsvia39Addothers3946 = 2131165940;
            
            public const int Vernacular_P0_Invitemorefriendstothischatroom46 = 2131165941;
            
            public const int Vernacular_P0_Inviteyourfriend = 2131165942;
            
            public const int Vernacular_P0_Inviteyourfriend1230125441231125 = 2131165943;
            
            public const int Vernacular_P0_ItappearsOmletdoesnotrecognizetheappyouaretryingtoplay46 = 2131165944;
            
            public const int Vernacular_P0_Itdoesn39tseemlikeyoucansendSMS46 = 2131165946;
            
            public const int Vernacular_P0_Itdoesn39tseemlikeyoucansendemail46 = 2131165945;
            
            public const int Vernacular_P0_Itemadded33 = 2131165947;
            
            public const int Vernacular_P0_JiffyGIF = 2131165949;
            
            public const int Vernacular_P0_JiffyVID = 2131165950;
            
            public const int Vernacular_P0_Join = 2131165951;
            
            public const int Vernacular_P0_JoinGameBeta = 2131165952;
            
            public const int Vernacular_P0_JoinOmletArcade = 2131165957;
            
            public const int Vernacular_P0_JoinOmletArcade33 = 2131165958;
            
            public const int Vernacular_P0_JoinOmletArcadetoplayagainstotherOmletgamers33 = 2131165959;
            
            public const int Vernacular_P0_JoinOmletArcadetoseethisperson39schallenge33 = 2131165960;
            
            public const int Vernacular_P0_JoinOmletArcadetoseethisperson39sgamerprofile33 = 2131165961;
            
            public const int Vernacular_P0_Joiningthechat464646 = 2131165953;
            
            public const int Vernacular_P0_Joinmychat = 2131165954;
            
            public const int Vernacular_P0_Joinmychat40123012541581231125 = 2131165955;
            
            public const int Vernacular_P0_Joinmychat581230125 = 2131165956;
            
            public const int Vernacular_P0_JointheOmletGamesBeta = 2131165962;
            
            public const int Vernacular_P0_JustBetweenUs = 2131165965;
            
            public const int Vernacular_P0_Justamoment = 2131165963;
            
            public const int Vernacular_P0_Justamoment464646 = 2131165964;
            
            public const int Vernacular_P0_Justyou = 2131165967;
            
            public const int Vernacular_P0_Kelly = 2131165968;
            
            public const int Vernacular_P0_Later = 2131165969;
            
            public const int Vernacular_P0_Learnmore = 2131165970;
            
            public const int Vernacular_P0_Leave = 2131165971;
            
            public const int Vernacular_P0_Leave123012563 = 2131165972;
            
            public const int Vernacular_P0_Leaveacommenthere = 2131165973;
            
            public const int Vernacular_P0_Leavethischatroom = 2131165974;
            
            public const int Vernacular_P0_Let39schatonOmlet = 2131165975;
            
            public const int Vernacular_P0_Let39schatonOmlet33 = 2131165976;
            
            public const int Vernacular_P0_Let39screateone33 = 2131165977;
            
            public const int Vernacular_P0_Let39sfindouthowyoudid464646 = 2131165978;
            
            public const int Vernacular_P0_Let39sgetyoustarted = 2131165979;
            
            public const int Vernacular_P0_Let39sjoinOmletArcadeandmeetpeoplethroughchallengegames33 = 2131165980;
            
            public const int Vernacular_P0_Let39ssharesomephotosinthischatroom33 = 2131165981;
            
            public const int Vernacular_P0_Let39sstartchatting33 = 2131165982;
            
            public const int Vernacular_P0_Letotherappsaccesschatdata63 = 2131165983;
            
            public const int Vernacular_P0_Letotherappsaccessyourchatdata = 2131165984;
            
            public const int Vernacular_P0_Like = 2131165985;
            
            public const int Vernacular_P0_Likes = 2131165986;
            
            public const int Vernacular_P0_Likethisphoto63Let39sgiveitmany34likes3433 = 2131165988;
            
            public const int Vernacular_P0_Linkcopiedtoclipboard = 2131165990;
            
            public const int Vernacular_P0_Loading464646 = 2131165991;
            
            public const int Vernacular_P0_Loadingpleasewait464646 = 2131165992;
            
            public const int Vernacular_P0_Loadingyouraccount = 2131165993;
            
            public const int Vernacular_P0_LocalRank = 2131165994;
            
            public const int Vernacular_P0_LocalStorageLimit = 2131165995;
            
            public const int Vernacular_P0_Locationservicesdisabled = 2131165996;
            
            public const int Vernacular_P0_Loggingyouout464646 = 2131165997;
            
            public const int Vernacular_P0_LoginwithGalvorioID = 2131165998;
            
            public const int Vernacular_P0_Logout = 2131165999;
            
            public const int Vernacular_P0_LogoutofOmletandclearalldataonlyonthisdevice63 = 2131166000;
            
            public const int Vernacular_P0_Longpresssomethingtounlikeit46 = 2131166001;
            
            public const int Vernacular_P0_Lookingfornearbyplayers464646 = 2131166002;
            
            public const int Vernacular_P0_MESSAGE = 2131166019;
            
            public const int Vernacular_P0_MakeGIFsofyourselfandsendthemtothechat33 = 2131166005;
            
            public const int Vernacular_P0_MakeSticker = 2131166006;
            
            public const int Vernacular_P0_Makeasticker = 2131166003;
            
            public const int Vernacular_P0_Makefriendsnearby33 = 2131166004;
            
            public const int Vernacular_P0_Makeyourchatnearby = 2131166007;
            
            public const int Vernacular_P0_ManageCustomPacks = 2131166008;
            
            public const int Vernacular_P0_ManageFriends = 2131166009;
            
            public const int Vernacular_P0_ManageStickers = 2131166010;
            
            public const int Vernacular_P0_Manageyourstickerpurchases46 = 2131166011;
            
            public const int Vernacular_P0_Mapserviceprovider = 2131166012;
            
            public const int Vernacular_P0_Mary = 2131166013;
            
            public const int Vernacular_P0_Meetnewfriendswithchallenges33 = 2131166014;
            
            public const int Vernacular_P0_Members = 2131166015;
            
            public const int Vernacular_P0_Meme = 2131166016;
            
            public const int Vernacular_P0_Menu = 2131166017;
            
            public const int Vernacular_P0_Message = 2131166018;
            
            public const int Vernacular_P0_MoreApps = 2131166020;
            
            public const int Vernacular_P0_Morefeatures = 2131166021;
            
            public const int Vernacular_P0_Move = 2131166022;
            
            public const int Vernacular_P0_Multimediamessagingfromacollectionofapps46 = 2131166023;
            
            public const int Vernacular_P0_MusthaveOmletIDforthisfeature33 = 2131166024;
            
            public const int Vernacular_P0_MyApps = 2131166026;
            
            public const int Vernacular_P0_MyBest = 2131166028;
            
            public const int Vernacular_P0_MyGameProfile = 2131166029;
            
            public const int Vernacular_P0_MyID = 2131166030;
            
            public const int Vernacular_P0_MyProfile = 2131166032;
            
            public const int Vernacular_P0_MyQRcode = 2131166033;
            
            public const int Vernacular_P0_MyStickers = 2131166034;
            
            public const int Vernacular_P0_Myaccounts = 2131166025;
            
            public const int Vernacular_P0_Mybadges = 2131166027;
            
            public const int Vernacular_P0_Myprofile = 2131166031;
            
            public const int Vernacular_P0_N47A = 2131166035;
            
            public const int Vernacular_P0_NEW = 2131166046;
            
            public const int Vernacular_P0_NEXT = 2131166053;
            
            public const int Vernacular_P0_NO = 2131166055;
            
            public const int Vernacular_P0_NOTICE58 = 2131166080;
            
            public const int Vernacular_P0_Name = 2131166036;
            
            public const int Vernacular_P0_Namecannotbeempty46 = 2131166037;
            
            public const int Vernacular_P0_NearbyChat = 2131166039;
            
            public const int Vernacular_P0_NearbyChatClosed = 2131166040;
            
            public const int Vernacular_P0_NearbyChats = 2131166041;
            
            public const int Vernacular_P0_Nearbychat = 2131166038;
            
            public const int Vernacular_P0_Nearbychatsaretheeasiestwaytoconnectwiththepeoplearoundyou46Seethechatsthatpeoplehavebroadcastednearyou44orstartyourown46 = 2131166042;
            
            public const int Vernacular_P0_Nearme = 2131166043;
            
            public const int Vernacular_P0_NetworkError = 2131166044;
            
            public const int Vernacular_P0_NetworkUnavailable = 2131166045;
            
            public const int Vernacular_P0_NewChat = 2131166049;
            
            public const int Vernacular_P0_NewContact = 2131166050;
            
            public const int Vernacular_P0_NewHotspot = 2131166051;
            
            public const int Vernacular_P0_Next = 2131166052;
            
            public const int Vernacular_P0_No = 2131166054;
            
            public const int Vernacular_P0_No44Thanks = 2131166056;
            
            public const int Vernacular_P0_NoChallengers33 = 2131166061;
            
            public const int Vernacular_P0_NoLocation = 2131166066;
            
            public const int Vernacular_P0_NoLocation33 = 2131166067;
            
            public const int Vernacular_P0_NoOmletalertfrequencyoptionsavailable = 2131166071;
            
            public const int Vernacular_P0_NoPIN40OpenNearbyChat41 = 2131166074;
            
            public const int Vernacular_P0_NoPhotosorVideos = 2131166073;
            
            public const int Vernacular_P0_NoScoreYet33 = 2131166077;
            
            public const int Vernacular_P0_Noactivityfoundtoopenthisdata = 2131166057;
            
            public const int Vernacular_P0_Noappfoundtoopenlocationdata = 2131166058;
            
            public const int Vernacular_P0_Noapplicationavailabletoopenthislink = 2131166059;
            
            public const int Vernacular_P0_Noblockedcontacts = 2131166060;
            
            public const int Vernacular_P0_Nocommentsyet46 = 2131166062;
            
            public const int Vernacular_P0_Nofavorites33 = 2131166063;
            
            public const int Vernacular_P0_Nohiddencontacts = 2131166064;
            
            public const int Vernacular_P0_Noimagespecifiedforediting46 = 2131166065;
            
            public const int Vernacular_P0_Nomapserviceprovidersareavailable = 2131166068;
            
            public const int Vernacular_P0_Nomatchesfound46 = 2131166069;
            
            public const int Vernacular_P0_Noname = 2131166070;
            
            public const int Vernacular_P0_Nophotos33 = 2131166072;
            
            public const int Vernacular_P0_Nopushnotificationprovidersareavailable = 2131166075;
            
            public const int Vernacular_P0_Noresultsfound46 = 2131166076;
            
            public const int Vernacular_P0_Nosoundwasrecorded = 2131166078;
            
            public const int Vernacular_P0_NotNow = 2131166086;
            
            public const int Vernacular_P0_Nothanks464646 = 2131166079;
            
            public const int Vernacular_P0_Notificationprovider = 2131166081;
            
            public const int Vernacular_P0_Notifications = 2131166082;
            
            public const int Vernacular_P0_Notinaddressbook = 2131166083;
            
            public const int Vernacular_P0_Notnow = 2131166085;
            
            public const int Vernacular_P0_NowMakingChatNearbyHere33 = 2131166087;
            
            public const int Vernacular_P0_NowSharing33 = 2131166088;
            
            public const int Vernacular_P0_OFF = 2131166089;
            
            public const int Vernacular_P0_OK = 2131166092;
            
            public const int Vernacular_P0_OMLETARCADE = 2131166100;
            
            public const int Vernacular_P0_ON = 2131166130;
            
            public const int Vernacular_P0_Officialnearby = 2131166090;
            
            public const int Vernacular_P0_Ok = 2131166091;
            
            public const int Vernacular_P0_Okay = 2131166093;
            
            public const int Vernacular_P0_Okay33Let39sdoit33 = 2131166094;
            
            public const int Vernacular_P0_Omlet = 2131166095;
            
            public const int Vernacular_P0_OmletAI = 2131166096;
            
            public const int Vernacular_P0_OmletArcade = 2131166099;
            
            public const int Vernacular_P0_OmletChat = 2131166101;
            
            public const int Vernacular_P0_OmletData = 2131166102;
            
            public const int Vernacular_P0_OmletEditor = 2131166103;
            
            public const int Vernacular_P0_OmletGameArcade = 2131166105;
            
            public const int Vernacular_P0_OmletGroup = 2131166106;
            
            public const int Vernacular_P0_OmletID = 2131166107;
            
            public const int Vernacular_P0_OmletID58 = 2131166108;
            
            public const int Vernacular_P0_OmletID581230125 = 2131166109;
            
            public const int Vernacular_P0_OmletIDcannotbeallnumbers = 2131166110;
            
            public const int Vernacular_P0_OmletIDisalreadytaken44pleasetryanother46 = 2131166111;
            
            public const int Vernacular_P0_OmletIDmustbe64520characterslong4640lettersa45z44numbers045944dot44andunderscore41 = 2131166112;
            
            public const int Vernacular_P0_OmletIDmuststartwithaletter40a45z41ornumber40045941 = 2131166113;
            
            public const int Vernacular_P0_OmletIDmuststartwithletter40a45z41ornumber40045941 = 2131166114;
            
            public const int Vernacular_P0_OmletMMS = 2131166116;
            
            public const int Vernacular_P0_OmletNetwork = 2131166120;
            
            public const int Vernacular_P0_OmletRobot = 2131166124;
            
            public const int Vernacular_P0_Omletalertfrequency = 2131166097;
            
            public const int Vernacular_P0_Omletalertstyle = 2131166098;
            
            public const int Vernacular_P0_OmletforGalvorio = 2131166104;
            
            public const int Vernacular_P0_Omletisthemostfun44collaborativeandFREEwaytostayconnectedonachatapp46 = 2131166115;
            
            public const int Vernacular_P0_Omletneedsaccesstoyourlocation46PleaseturnonLocationServices46 = 2131166117;
            
            public const int Vernacular_P0_Omletneedstoclose = 2131166118;
            
            public const int Vernacular_P0_Omletneedstoclosetofinishchangingtoanewlanguage46 = 2131166119;
            
            public const int Vernacular_P0_OmletonFacebook = 2131166121;
            
            public const int Vernacular_P0_OmletonTwitter = 2131166122;
            
            public const int Vernacular_P0_Omletreservestherighttomonitor44modify44ordeletereportedscoresduringBeta46 = 2131166123;
            
            public const int Vernacular_P0_Omletserveronlystoreschatdatafor2weeks46Connecttoacloudstorageoptionbelowtoarchiveyourmessages4610 = 2131166125;
            
            public const int Vernacular_P0_Omletwillalertonceper = 2131166126;
            
            public const int Vernacular_P0_Omletwillcreateashortcutonyourhomescreen46 = 2131166127;
            
            public const int Vernacular_P0_Omletwillnowexit46 = 2131166128;
            
            public const int Vernacular_P0_Omletwilluseyourlocationtofindyounearbygamers46 = 2131166129;
            
            public const int Vernacular_P0_Oncethepersonanswersthechallenge44you39llbenotified46 = 2131166131;
            
            public const int Vernacular_P0_OneDrive = 2131166132;
            
            public const int Vernacular_P0_Only1230125photosplease33 = 2131166133;
            
            public const int Vernacular_P0_OnlyYou = 2131166136;
            
            public const int Vernacular_P0_Onlyonechancetobackwhenyouclicknext33 = 2131166134;
            
            public const int Vernacular_P0_Onlypeoplewiththecorrect4digitPINcanjointhisnearbychat = 2131166135;
            
            public const int Vernacular_P0_Onmyway33 = 2131166137;
            
            public const int Vernacular_P0_Oops = 2131166138;
            
            public const int Vernacular_P0_Oops33 = 2131166139;
            
            public const int Vernacular_P0_Oops33therearenonotifications33 = 2131166140;
            
            public const int Vernacular_P0_OpenStreetMap = 2131166144;
            
            public const int Vernacular_P0_Openin464646 = 2131166141;
            
            public const int Vernacular_P0_Openinbrowser = 2131166142;
            
            public const int Vernacular_P0_Opensettingsmenu = 2131166143;
            
            public const int Vernacular_P0_Openwith464646 = 2131166145;
            
            public const int Vernacular_P0_Option = 2131166146;
            
            public const int Vernacular_P0_Option1230125 = 2131166147;
            
            public const int Vernacular_P0_Or = 2131166148;
            
            public const int Vernacular_P0_Others = 2131166149;
            
            public const int Vernacular_P0_Ourserversareundergoingmaintenance44pleasetryagaininafewminutes46 = 2131166150;
            
            public const int Vernacular_P0_OverwriteMessage = 2131166151;
            
            public const int Vernacular_P0_PIN = 2131166175;
            
            public const int Vernacular_P0_PIN58 = 2131166176;
            
            public const int Vernacular_P0_PLAY = 2131166181;
            
            public const int Vernacular_P0_PLAYAGAIN = 2131166182;
            
            public const int Vernacular_P0_PLAYNOW = 2131166184;
            
            public const int Vernacular_P0_Paintyourdesiredstickerregion46 = 2131166152;
            
            public const int Vernacular_P0_Peoplewhojoinusingthislinkwillseeyourcontactinformation46 = 2131166153;
            
            public const int Vernacular_P0_Performaction = 2131166154;
            
            public const int Vernacular_P0_Permissionrequest = 2131166155;
            
            public const int Vernacular_P0_PersonalBest = 2131166156;
            
            public const int Vernacular_P0_PhoneNumber = 2131166158;
            
            public const int Vernacular_P0_PhoneSignUp = 2131166160;
            
            public const int Vernacular_P0_Phonenumber = 2131166157;
            
            public const int Vernacular_P0_Phonenumberverified4610Signupcompleted46 = 2131166159;
            
            public const int Vernacular_P0_PhotoLibrary = 2131166161;
            
            public const int Vernacular_P0_Photos = 2131166162;
            
            public const int Vernacular_P0_Photosnotavailable = 2131166163;
            
            public const int Vernacular_P0_PicSay = 2131166169;
            
            public const int Vernacular_P0_PickAccount = 2131166164;
            
            public const int Vernacular_P0_PickOmletID = 2131166166;
            
            public const int Vernacular_P0_PickPhoto = 2131166167;
            
            public const int Vernacular_P0_PickPhotos = 2131166168;
            
            public const int Vernacular_P0_PickaLanguage = 2131166165;
            
            public const int Vernacular_P0_Picturealreadysaved = 2131166170;
            
            public const int Vernacular_P0_PicturefromOmlet = 2131166171;
            
            public const int Vernacular_P0_Picturehasbeendeleted = 2131166172;
            
            public const int Vernacular_P0_Pictureimporterror46 = 2131166173;
            
            public const int Vernacular_P0_PicturesentfromOmletchat46 = 2131166174;
            
            public const int Vernacular_P0_Pinincorrect46PleaseentercorrectPintojoin39123012539 = 2131166177;
            
            public const int Vernacular_P0_Pinit33 = 2131166178;
            
            public const int Vernacular_P0_Pintoappdrawer63 = 2131166179;
            
            public const int Vernacular_P0_Pintocontactlist = 2131166180;
            
            public const int Vernacular_P0_PlayGame = 2131166183;
            
            public const int Vernacular_P0_Please60b62CheckYourEmail6047b62 = 2131166185;
            
            public const int Vernacular_P0_PleaseCheckYourEmail = 2131166188;
            
            public const int Vernacular_P0_PleaseUpdatetheApp = 2131166201;
            
            public const int Vernacular_P0_PleaseallowOmlettocreatefolderandaccessfileonyourBaiducloudstorage46 = 2131166186;
            
            public const int Vernacular_P0_PleasecheckOmlethaspermissiontousemicrophoneandtryagain = 2131166187;
            
            public const int Vernacular_P0_Pleasecheckyourinternetconnectionandtryagain46 = 2131166189;
            
            public const int Vernacular_P0_Pleaseconnectacloudstorageaccounttoenablesharingalbums46 = 2131166190;
            
            public const int Vernacular_P0_PleaseenableLocationServicesinordertouseCheckIn = 2131166191;
            
            public const int Vernacular_P0_Pleaseenteramessagetoadd = 2131166192;
            
            public const int Vernacular_P0_Pleaseenteravalidemail46 = 2131166193;
            
            public const int Vernacular_P0_Pleaseretrylater = 2131166194;
            
            public const int Vernacular_P0_Pleaseselectanyregionfirst46 = 2131166195;
            
            public const int Vernacular_P0_Pleaseselectphotostosave = 2131166196;
            
            public const int Vernacular_P0_Pleaseselectphotostoshare = 2131166197;
            
            public const int Vernacular_P0_PleasesetyourOmletIDtolikeapps33 = 2131166198;
            
            public const int Vernacular_P0_Pleasesigninagain46 = 2131166199;
            
            public const int Vernacular_P0_Pleasetryagainlater33 = 2131166200;
            
            public const int Vernacular_P0_Pleasewait = 2131166202;
            
            public const int Vernacular_P0_Pleasewait4439123012539isdownloading464646 = 2131166203;
            
            public const int Vernacular_P0_Pleasewait44yourfileisdownloading464646 = 2131166204;
            
            public const int Vernacular_P0_Pleasewait464646 = 2131166205;
            
            public const int Vernacular_P0_Pleasewaituntilthepicturehasdownloaded = 2131166206;
            
            public const int Vernacular_P0_Pleasewaitwhilewesetupyouraccount464646 = 2131166207;
            
            public const int Vernacular_P0_PornPictures = 2131166208;
            
            public const int Vernacular_P0_Preparingaudiodata = 2131166209;
            
            public const int Vernacular_P0_Press45and45holdthemicrophonetorecordavoicenote44releasetosend46 = 2131166210;
            
            public const int Vernacular_P0_Preview = 2131166211;
            
            public const int Vernacular_P0_PrivacySettings = 2131166213;
            
            public const int Vernacular_P0_Privacypolicy = 2131166212;
            
            public const int Vernacular_P0_Producingthesticker464646 = 2131166214;
            
            public const int Vernacular_P0_Profile = 2131166215;
            
            public const int Vernacular_P0_ProtectwithPIN = 2131166217;
            
            public const int Vernacular_P0_Protectwithpin = 2131166216;
            
            public const int Vernacular_P0_Public = 2131166218;
            
            public const int Vernacular_P0_PurchaseHistory = 2131166219;
            
            public const int Vernacular_P0_Pushnotifications = 2131166220;
            
            public const int Vernacular_P0_QR = 2131166221;
            
            public const int Vernacular_P0_QRCode = 2131166222;
            
            public const int Vernacular_P0_QRcodefor1230125 = 2131166223;
            
            public const int Vernacular_P0_QRsignin = 2131166224;
            
            public const int Vernacular_P0_QuickPoll = 2131166225;
            
            public const int Vernacular_P0_RECORD = 2131166234;
            
            public const int Vernacular_P0_REMATCH = 2131166237;
            
            public const int Vernacular_P0_REQUEST = 2131166253;
            
            public const int Vernacular_P0_REQUESTS = 2131166255;
            
            public const int Vernacular_P0_RUNAWAY = 2131166262;
            
            public const int Vernacular_P0_RateItNow = 2131166226;
            
            public const int Vernacular_P0_RateOmlet = 2131166227;
            
            public const int Vernacular_P0_Re45invite = 2131166228;
            
            public const int Vernacular_P0_Readandwritetoyourconversations = 2131166230;
            
            public const int Vernacular_P0_RecommendedFriends40123012541 = 2131166231;
            
            public const int Vernacular_P0_Reconnect = 2131166232;
            
            public const int Vernacular_P0_Record = 2131166233;
            
            public const int Vernacular_P0_Recording = 2131166235;
            
            public const int Vernacular_P0_RecordingCancelled = 2131166236;
            
            public const int Vernacular_P0_RemindMeLater = 2131166240;
            
            public const int Vernacular_P0_Reminder = 2131166238;
            
            public const int Vernacular_P0_Remindmelater = 2131166239;
            
            public const int Vernacular_P0_Remove123012563 = 2131166241;
            
            public const int Vernacular_P0_Removeallthe603syousentforthispicture63 = 2131166242;
            
            public const int Vernacular_P0_Removed1230125fromfavorites = 2131166243;
            
            public const int Vernacular_P0_Removefromappdrawer63 = 2131166244;
            
            public const int Vernacular_P0_Removefromchat = 2131166245;
            
            public const int Vernacular_P0_Removefromfavorites = 2131166246;
            
            public const int Vernacular_P0_Removeshortcut63 = 2131166247;
            
            public const int Vernacular_P0_Reply = 2131166248;
            
            public const int Vernacular_P0_Report = 2131166249;
            
            public const int Vernacular_P0_ReportUser = 2131166252;
            
            public const int Vernacular_P0_Reportthisperson = 2131166250;
            
            public const int Vernacular_P0_Requestcancelled = 2131166254;
            
            public const int Vernacular_P0_Restrictspaceusedbyphotosandfiles46 = 2131166256;
            
            public const int Vernacular_P0_RetrievingLocation464646 = 2131166258;
            
            public const int Vernacular_P0_Retrievingfullsizeimages = 2131166257;
            
            public const int Vernacular_P0_Retrievingstoragestatus = 2131166663;
            
            public const int Vernacular_P0_Retry = 2131166259;
            
            public const int Vernacular_P0_Returntochat63 = 2131166260;
            
            public const int Vernacular_P0_Reviewthetermsthatyouhaveagreedto = 2131166261;
            
            public const int Vernacular_P0_SEND = 2131166301;
            
            public const int Vernacular_P0_SHARE = 2131166339;
            
            public const int Vernacular_P0_SMS = 2131166377;
            
            public const int Vernacular_P0_SMSSettings = 2131166378;
            
            public const int Vernacular_P0_STARTCHAT = 2131166405;
            
            public const int Vernacular_P0_Save = 2131166263;
            
            public const int Vernacular_P0_Save40123012541 = 2131166264;
            
            public const int Vernacular_P0_SaveSticker = 2131166269;
            
            public const int Vernacular_P0_Savechanges63 = 2131166265;
            
            public const int Vernacular_P0_Savedpicturestodevice46 = 2131166266;
            
            public const int Vernacular_P0_Savedpicturetodevice46 = 2131166267;
            
            public const int Vernacular_P0_SavedtoCameraRoll = 2131166268;
            
            public const int Vernacular_P0_Savethisimageasyoursticker33 = 2131166270;
            
            public const int Vernacular_P0_SavetoCameraRoll = 2131166271;
            
            public const int Vernacular_P0_Say34Hi34 = 2131166272;
            
            public const int Vernacular_P0_SayingHitoyourfriends = 2131166273;
            
            public const int Vernacular_P0_ScamorProstitution = 2131166274;
            
            public const int Vernacular_P0_Scanfriend39sQRcode = 2131166275;
            
            public const int Vernacular_P0_Search = 2131166276;
            
            public const int Vernacular_P0_Search464646 = 2131166277;
            
            public const int Vernacular_P0_SearchanyGIFsyouwant = 2131166278;
            
            public const int Vernacular_P0_Searchanyimagesyouwant = 2131166279;
            
            public const int Vernacular_P0_Searchapps464646 = 2131166280;
            
            public const int Vernacular_P0_Searchchats38contacts464646 = 2131166281;
            
            public const int Vernacular_P0_Searchchats464646 = 2131166282;
            
            public const int Vernacular_P0_Searchcontacts464646 = 2131166283;
            
            public const int Vernacular_P0_SearchforGIF = 2131166284;
            
            public const int Vernacular_P0_SearchforGIFimages464646 = 2131166285;
            
            public const int Vernacular_P0_Searchforimage = 2131166286;
            
            public const int Vernacular_P0_Searchforimages464646 = 2131166287;
            
            public const int Vernacular_P0_Seeifyoubeat123012533 = 2131166288;
            
            public const int Vernacular_P0_Seetheworldaroundyou33 = 2131166289;
            
            public const int Vernacular_P0_Seewholikedyourmessages46 = 2131166290;
            
            public const int Vernacular_P0_Select = 2131166291;
            
            public const int Vernacular_P0_SelectAll = 2131166292;
            
            public const int Vernacular_P0_SelectfriendsinContactsoraddnewfriends44thentapOKtostartachatwiththem46 = 2131166293;
            
            public const int Vernacular_P0_Selectpictureyouwanttoedit = 2131166294;
            
            public const int Vernacular_P0_Selectpictureyouwanttomakesticker = 2131166295;
            
            public const int Vernacular_P0_Selectregion = 2131166296;
            
            public const int Vernacular_P0_Selectstickersthatyouwanttopack33 = 2131166297;
            
            public const int Vernacular_P0_Selectyourcompetitionbypressingthe34CHALLENGE34button33 = 2131166298;
            
            public const int Vernacular_P0_SelectyourcompetitionbypressingtheCHALLENGEbutton44thenplaythegame33 = 2131166299;
            
            public const int Vernacular_P0_Send = 2131166300;
            
            public const int Vernacular_P0_SendGIF = 2131166305;
            
            public const int Vernacular_P0_SendImage = 2131166306;
            
            public const int Vernacular_P0_SendPINagain = 2131166310;
            
            public const int Vernacular_P0_SendPicture = 2131166309;
            
            public const int Vernacular_P0_Sendagain = 2131166302;
            
            public const int Vernacular_P0_Sendaninvite = 2131166303;
            
            public const int Vernacular_P0_Sendemail = 2131166304;
            
            public const int Vernacular_P0_SendingPINcode464646 = 2131166308;
            
            public const int Vernacular_P0_Sendingchallenge464646 = 2131166307;
            
            public const int Vernacular_P0_Sendthisimagetochat63 = 2131166311;
            
            public const int Vernacular_P0_Sendto39123012539 = 2131166312;
            
            public const int Vernacular_P0_Sendtochat464646 = 2131166313;
            
            public const int Vernacular_P0_Sendtootherchat = 2131166314;
            
            public const int Vernacular_P0_Sendtootherchat464646 = 2131166315;
            
            public const int Vernacular_P0_SentfrommyWear = 2131166316;
            
            public const int Vernacular_P0_ServerError33 = 2131166317;
            
            public const int Vernacular_P0_Set = 2131166318;
            
            public const int Vernacular_P0_SetChatName = 2131166321;
            
            public const int Vernacular_P0_SetName = 2131166326;
            
            public const int Vernacular_P0_Setanewnameforthischat33 = 2131166319;
            
            public const int Vernacular_P0_Setchatname = 2131166320;
            
            public const int Vernacular_P0_Setchatpicture = 2131166322;
            
            public const int Vernacular_P0_Setdurationtime = 2131166323;
            
            public const int Vernacular_P0_Sethowlongyournearbychatwillbebroadcasted = 2131166324;
            
            public const int Vernacular_P0_Setlanguage = 2131166325;
            
            public const int Vernacular_P0_Setprofilepicture = 2131166327;
            
            public const int Vernacular_P0_Setthenameyou39dlikeyourfriendstosee46 = 2131166328;
            
            public const int Vernacular_P0_Settheproviderofmapservice = 2131166329;
            
            public const int Vernacular_P0_Settheproviderofnotifications = 2131166330;
            
            public const int Vernacular_P0_Settings = 2131166331;
            
            public const int Vernacular_P0_Settingupnearbychat464646 = 2131166332;
            
            public const int Vernacular_P0_Setyourname = 2131166333;
            
            public const int Vernacular_P0_Setyourname44picture44andconnectedaccounts = 2131166334;
            
            public const int Vernacular_P0_Setyournameandpicture = 2131166335;
            
            public const int Vernacular_P0_Setyournameoryourpicture = 2131166336;
            
            public const int Vernacular_P0_Setyourprofilepicture = 2131166337;
            
            public const int Vernacular_P0_Share = 2131166338;
            
            public const int Vernacular_P0_ShareAlbum = 2131166340;
            
            public const int Vernacular_P0_SharePicture = 2131166347;
            
            public const int Vernacular_P0_ShareaPTThottopic = 2131166342;
            
            public const int Vernacular_P0_Shareananimatedfeeling = 2131166341;
            
            public const int Vernacular_P0_Sharedpicturetochat46 = 2131166343;
            
            public const int Vernacular_P0_Sharedwith1230125 = 2131166344;
            
            public const int Vernacular_P0_Sharehowmuchyoulike = 2131166345;
            
            public const int Vernacular_P0_Sharehowyoufeel = 2131166346;
            
            public const int Vernacular_P0_SharesomepicturesorGIFsfirst33 = 2131166348;
            
            public const int Vernacular_P0_Sharethisalbum464646 = 2131166349;
            
            public const int Vernacular_P0_Sharethischat = 2131166350;
            
            public const int Vernacular_P0_Sharethischat464646 = 2131166351;
            
            public const int Vernacular_P0_Sharethispicture63 = 2131166352;
            
            public const int Vernacular_P0_Shareto1230125 = 2131166353;
            
            public const int Vernacular_P0_SharetoChat = 2131166355;
            
            public const int Vernacular_P0_Sharetochat = 2131166354;
            
            public const int Vernacular_P0_Sharetootherchatroom = 2131166356;
            
            public const int Vernacular_P0_Sharewith464646 = 2131166357;
            
            public const int Vernacular_P0_SharingPhotostoFacebook = 2131166358;
            
            public const int Vernacular_P0_SharingPhotostoFlickr = 2131166359;
            
            public const int Vernacular_P0_ShowGames = 2131166361;
            
            public const int Vernacular_P0_Showaslist = 2131166360;
            
            public const int Vernacular_P0_Showincontacts = 2131166362;
            
            public const int Vernacular_P0_Showmapsusing = 2131166363;
            
            public const int Vernacular_P0_ShowmyQRcode = 2131166364;
            
            public const int Vernacular_P0_Sign45inRequired = 2131166365;
            
            public const int Vernacular_P0_SignUp = 2131166369;
            
            public const int Vernacular_P0_SignintoOmlet = 2131166366;
            
            public const int Vernacular_P0_SignintoOmlettocreatealbumssharedwithfriends46It39sthefastestwaytosendandreceivephotosfromanyoneinyouraddressbook46 = 2131166367;
            
            public const int Vernacular_P0_SignintoOmlettocreatesharedalbumsinyourBRIVERIAGallery46Thisisthefastestwaytosendandreceivephotosfromanyoneinyouraddressbook46 = 2131166368;
            
            public const int Vernacular_P0_SignintoOmlettocreatesharedalbumsinyourBriveriaGallery46Thisisthefastestwaytosendandreceivephotosfromanyoneinyouraddressbook46 = 2131166664;
            
            public const int Vernacular_P0_SignupwithFacebook = 2131166370;
            
            public const int Vernacular_P0_SignupwithGoogle = 2131166371;
            
            public const int Vernacular_P0_Signupwithotheraccount = 2131166372;
            
            public const int Vernacular_P0_SignupwithyourEmail = 2131166373;
            
            public const int Vernacular_P0_Signupwithyourphonenumber = 2131166374;
            
            public const int Vernacular_P0_Skip = 2131166375;
            
            public const int Vernacular_P0_Snap = 2131166379;
            
            public const int Vernacular_P0_Someofyourblockedcontactsarehereandyoucanchatwiththem46Doyouwanttoleaveorstay63 = 2131166380;
            
            public const int Vernacular_P0_Someone = 2131166381;
            
            public const int Vernacular_P0_Somethinghappened = 2131166382;
            
            public const int Vernacular_P0_Somethingwentwrong46Pleasetryagainlater46 = 2131166383;
            
            public const int Vernacular_P0_Somethingwentwrongwhengettingthequota = 2131166384;
            
            public const int Vernacular_P0_Sorry44can39ttalknow33 = 2131166385;
            
            public const int Vernacular_P0_Sorry44couldn39tsendthiscontent46 = 2131166386;
            
            public const int Vernacular_P0_Sorry44failedtoopenthisfile46Doyouhaveanapplicationthatcanhandlethisfiletype63 = 2131166387;
            
            public const int Vernacular_P0_Sorry44failedtoopenthisphoto46Doyouhaveanapplicationthatcanhandlephotos63 = 2131166388;
            
            public const int Vernacular_P0_Sorry44there39snocameraavailableonyourdevice46 = 2131166389;
            
            public const int Vernacular_P0_Sorry44therewasanerrorsavingthispicturetoyourdevice46 = 2131166390;
            
            public const int Vernacular_P0_Sorry44therewasaproblemfindingthisfriend46 = 2131166391;
            
            public const int Vernacular_P0_Sorry44therewasaproblemjoiningthischat46 = 2131166392;
            
            public const int Vernacular_P0_Sorry44wecouldn39trunthiscommand46 = 2131166393;
            
            public const int Vernacular_P0_Sorry44youarenolongerinthischatandcan39tsendmessages46Askoneofthemembersofthechatroomtore45addyou = 2131166394;
            
            public const int Vernacular_P0_Sorry44youcan39tsharefilesuntilyouareloggedintoOmlet46 = 2131166395;
            
            public const int Vernacular_P0_Sorryyoudon8217thaveanychallengerecordsyet33 = 2131166396;
            
            public const int Vernacular_P0_Sound44vibrateandscreenwakeup = 2131166397;
            
            public const int Vernacular_P0_Soundenabled = 2131166398;
            
            public const int Vernacular_P0_SpamAdvertisement = 2131166399;
            
            public const int Vernacular_P0_Specifyhowoftenyouarealerted = 2131166400;
            
            public const int Vernacular_P0_CalnelixSignUp = 2131166401;
            
            public const int Vernacular_P0_StartChatting = 2131166408;
            
            public const int Vernacular_P0_StartNearbyChat = 2131166410;
            
            public const int Vernacular_P0_Startanewchat = 2131166402;
            
            public const int Vernacular_P0_Startanewchat46 = 2131166403;
            
            public const int Vernacular_P0_Startchat = 2131166404;
            
            public const int Vernacular_P0_Startchat63 = 2131166406;
            
            public const int Vernacular_P0_Startchatting = 2131166407;
            
            public const int Vernacular_P0_Startchattingwith123012563 = 2131166409;
            
            public const int Vernacular_P0_StartyourFUN44freemessagingnow33 = 2131166411;
            
            public const int Vernacular_P0_Stay = 2131166412;
            
            public const int Vernacular_P0_StayingintouchandmakingnewfriendswithOmlet46Itiseasy44fun44andsecure33 = 2131166413;
            
            public const int Vernacular_P0_StickerNotSaved = 2131166414;
            
            public const int Vernacular_P0_StickerStore = 2131166416;
            
            public const int Vernacular_P0_Stickers = 2131166415;
            
            public const int Vernacular_P0_StopBroadcastingNearbyChat = 2131166417;
            
            public const int Vernacular_P0_Stopbroadcastingnearbychat63 = 2131166418;
            
            public const int Vernacular_P0_Stopnearbychat = 2131166419;
            
            public const int Vernacular_P0_StorageAvailable = 2131166420;
            
            public const int Vernacular_P0_Success = 2131166422;
            
            public const int Vernacular_P0_Successfullysignedup = 2131166423;
            
            public const int Vernacular_P0_SuggestedContacts = 2131166424;
            
            public const int Vernacular_P0_SuperOmlet = 2131166425;
            
            public const int Vernacular_P0_Swipetoviewthenextgamer33 = 2131166426;
            
            public const int Vernacular_P0_Switchontomakeyournearbychatprivate = 2131166427;
            
            public const int Vernacular_P0_SystemSettings = 2131166428;
            
            public const int Vernacular_P0_THEWORLD3333 = 2131166464;
            
            public const int Vernacular_P0_THEYRANAWAY = 2131166466;
            
            public const int Vernacular_P0_Tagyourfavoritechatsandtheywillappearhere33 = 2131166429;
            
            public const int Vernacular_P0_Tagyourfavoritepeopleandchatsandtheywillappearhere33 = 2131166430;
            
            public const int Vernacular_P0_Takecontrolofyourdata = 2131166431;
            
            public const int Vernacular_P0_Tap43tosendpictures44animatedGIFs44personalizedstickers44andusemanyothercreativetools33 = 2131166432;
            
            public const int Vernacular_P0_TapOKtostartchat = 2131166438;
            
            public const int Vernacular_P0_TapaGIFtopreview = 2131166434;
            
            public const int Vernacular_P0_Tapagiftoplayaftersearching = 2131166433;
            
            public const int Vernacular_P0_Tapanicontolaunchthatapp46Long45pressanicontopinittotheAppDrawer46 = 2131166435;
            
            public const int Vernacular_P0_Tapanimagetopreview = 2131166436;
            
            public const int Vernacular_P0_Tapforyourlife33Keepawayfromflytraps46 = 2131166437;
            
            public const int Vernacular_P0_Taptoselectaftersearching = 2131166439;
            
            public const int Vernacular_P0_TaptosetyourOmletID = 2131166440;
            
            public const int Vernacular_P0_Taptostartanewchat33 = 2131166441;
            
            public const int Vernacular_P0_Taptoview = 2131166442;
            
            public const int Vernacular_P0_TellyourfriendsyourOmletIDsotheycanaddyou46 = 2131166443;
            
            public const int Vernacular_P0_Text = 2131166444;
            
            public const int Vernacular_P0_Thankyou = 2131166445;
            
            public const int Vernacular_P0_ThePINyouenteredwasincorrect46 = 2131166452;
            
            public const int Vernacular_P0_ThePINyouenteredwasincorrect46Pleasetryconnectingwithanotheraccount46 = 2131166453;
            
            public const int Vernacular_P0_Thechatnamecannotbeempty33 = 2131166446;
            
            public const int Vernacular_P0_Thedeveloperdidnotaddadownloadlinkfortheirapp46TrysearchingforthisgameontheAppStore46 = 2131166447;
            
            public const int Vernacular_P0_Theimagefileistoolarge4610Sendlinkinstead63 = 2131166449;
            
            public const int Vernacular_P0_Thepermissionisrequiredtoimportyourfacebookfriends = 2131166450;
            
            public const int Vernacular_P0_Thepicturecouldn39tbeloaded46 = 2131166451;
            
            public const int Vernacular_P0_There39snocameraonthisdevice33 = 2131166454;
            
            public const int Vernacular_P0_Therearenonearbychats46 = 2131166455;
            
            public const int Vernacular_P0_Therearenophotostoshareinthisalbum = 2131166456;
            
            public const int Vernacular_P0_Therewasaproblemconnectingnetwork44pleasetryagain33 = 2131166457;
            
            public const int Vernacular_P0_Therewasaproblemcontinuingwiththischallenge46Pleasetryagainlater33 = 2131166458;
            
            public const int Vernacular_P0_TherewasaproblemgettingthesharingURL46Pleasetryagain46 = 2131166459;
            
            public const int Vernacular_P0_Therewasaproblemloadingthischallenge46 = 2131166460;
            
            public const int Vernacular_P0_Therewasaproblempurchasingthestickerpack46 = 2131166461;
            
            public const int Vernacular_P0_Therewasaproblemretreivingnearbyplayers44pleasetryagain33 = 2131166462;
            
            public const int Vernacular_P0_Therewasaproblemsubmittingyourscore44butdon39tworry44we39llresenditlater5841 = 2131166463;
            
            public const int Vernacular_P0_TheyRanAway = 2131166465;
            
            public const int Vernacular_P0_ThisStickeralreadybelongstooneofyourpacks = 2131166483;
            
            public const int Vernacular_P0_Thisappdoesn39thaveawebURL46 = 2131166467;
            
            public const int Vernacular_P0_Thisappdoesnothaveaccesstoyourphotosorvideos46 = 2131166468;
            
            public const int Vernacular_P0_Thischallengehasexpired33 = 2131166469;
            
            public const int Vernacular_P0_Thischatisnolongerbeingbroadcastednearby = 2131166470;
            
            public const int Vernacular_P0_Thisdevicedoesn39thaveamicrophone33 = 2131166471;
            
            public const int Vernacular_P0_Thisdevicedoesn39thavepermissiontorecordaudio33 = 2131166472;
            
            public const int Vernacular_P0_Thisdevicedoesnothaveanemailapp46 = 2131166473;
            
            public const int Vernacular_P0_ThisdevicedoesnothavetheFacebookapporawebbrowser46 = 2131166474;
            
            public const int Vernacular_P0_Thisdeviceisnotabletomakephonecalls46 = 2131166475;
            
            public const int Vernacular_P0_Thisdeviceoraccounthasbeenblockedfortoomanyfailedattempts46Pleasecontactus46 = 2131166476;
            
            public const int Vernacular_P0_Thisgameralreadyhavealotofunreadchallenges46Let39sgotochallengeothergamers33 = 2131166477;
            
            public const int Vernacular_P0_Thisimagealreadyhastransparency44importitdirectlyasasticker63 = 2131166478;
            
            public const int Vernacular_P0_Thisisabetaversion44whichmeansdatamaybereseteverynowandthen46 = 2131166479;
            
            public const int Vernacular_P0_Thispersonhasn39tjoinedOmletArcade44doyouwanttojoinfirst63 = 2131166480;
            
            public const int Vernacular_P0_Thispicturehasbeendeleted46 = 2131166481;
            
            public const int Vernacular_P0_Thisranksmeas351230125intheworld33 = 2131166482;
            
            public const int Vernacular_P0_Thisuserhasbeenreported46 = 2131166484;
            
            public const int Vernacular_P0_Thisuserhasn39tjoinedtheOmletArcadeBetayet33 = 2131166485;
            
            public const int Vernacular_P0_Thisuserhasturnedoffchallenges46 = 2131166486;
            
            public const int Vernacular_P0_ThisuseriscurrentlyBLOCKED46Youwillnotreceivemessagestheysendtoyou46 = 2131166487;
            
            public const int Vernacular_P0_Thiswilldeletethephotofromthedeviceofeveryoneinthechat46 = 2131166488;
            
            public const int Vernacular_P0_Tie = 2131166489;
            
            public const int Vernacular_P0_Timeleft581230125 = 2131166490;
            
            public const int Vernacular_P0_Topscorefor1230125 = 2131166491;
            
            public const int Vernacular_P0_Toptext464646 = 2131166492;
            
            public const int Vernacular_P0_Translate = 2131166493;
            
            public const int Vernacular_P0_Transparent = 2131166494;
            
            public const int Vernacular_P0_Tryagain = 2131166495;
            
            public const int Vernacular_P0_TrydownloadingsomeChinaAppStore33 = 2131166496;
            
            public const int Vernacular_P0_TrydownloadingtheGooglePlayStore33 = 2131166497;
            
            public const int Vernacular_P0_Tryingtojoinchat464646 = 2131166498;
            
            public const int Vernacular_P0_TudouSearch = 2131166499;
            
            public const int Vernacular_P0_TurnoffPushNotifications = 2131166500;
            
            public const int Vernacular_P0_UhOh = 2131166502;
            
            public const int Vernacular_P0_Uhoh = 2131166501;
            
            public const int Vernacular_P0_Uhoh33 = 2131166503;
            
            public const int Vernacular_P0_Unabletofindyourlocation = 2131166504;
            
            public const int Vernacular_P0_Unabletoloadwebpageat3412301253446 = 2131166505;
            
            public const int Vernacular_P0_Unabletoverifyphonenumber5860br476260fontcolor6139red396212301256047font6260br4762Pleasecheckyournetworkorphonenumberandtryagain46 = 2131166506;
            
            public const int Vernacular_P0_Unblock = 2131166507;
            
            public const int Vernacular_P0_Unblock1230125 = 2131166508;
            
            public const int Vernacular_P0_Unblockpeoplewhoyouareignoring = 2131166509;
            
            public const int Vernacular_P0_Understandhowyourdataisused = 2131166510;
            
            public const int Vernacular_P0_Unfavorite = 2131166511;
            
            public const int Vernacular_P0_Unlike = 2131166513;
            
            public const int Vernacular_P0_Unlikethispicture63 = 2131166514;
            
            public const int Vernacular_P0_Unlimited44freemessagingwithcontroloveryourdata33 = 2131166515;
            
            public const int Vernacular_P0_Unlist = 2131166516;
            
            public const int Vernacular_P0_Unpin = 2131166517;
            
            public const int Vernacular_P0_Unpinpeoplewhoyouarehiding = 2131166518;
            
            public const int Vernacular_P0_Untitled = 2131166519;
            
            public const int Vernacular_P0_UntitledChat = 2131166520;
            
            public const int Vernacular_P0_Update = 2131166521;
            
            public const int Vernacular_P0_UpdateRequired = 2131166522;
            
            public const int Vernacular_P0_Updatingidentities464646 = 2131166523;
            
            public const int Vernacular_P0_Updatingsuggestedcontacts = 2131166524;
            
            public const int Vernacular_P0_Upload = 2131166525;
            
            public const int Vernacular_P0_Upload40123012541 = 2131166526;
            
            public const int Vernacular_P0_Uploading1230125of1231125 = 2131166527;
            
            public const int Vernacular_P0_Uploadingprofilepicture464646 = 2131166528;
            
            public const int Vernacular_P0_UploadyourAddressBooktofindwhichofyourfriendsareonOmlet63 = 2131166529;
            
            public const int Vernacular_P0_Useimage = 2131166530;
            
            public const int Vernacular_P0_Usernotfound46 = 2131166531;
            
            public const int Vernacular_P0_Usethisimage63 = 2131166532;
            
            public const int Vernacular_P0_UseyourOmletIDtojoinnearbychatswithoutdisclosingyouremailorphonenumber46YourfriendscanaddyouasacontactbyOmletID46 = 2131166533;
            
            public const int Vernacular_P0_UseyourOmletIDtojoinnearbychatswithoutsharingyouremailorphonenumber46WithOmletID44yourfriendscanalsoaddyoutotheircontact46 = 2131166534;
            
            public const int Vernacular_P0_VERIFY = 2131166536;
            
            public const int Vernacular_P0_VS46 = 2131166553;
            
            public const int Vernacular_P0_Verificationsent33 = 2131166535;
            
            public const int Vernacular_P0_Verifyingyouraccount = 2131166537;
            
            public const int Vernacular_P0_VersionNumber = 2131166538;
            
            public const int Vernacular_P0_Veryingyourphonenumber464646 = 2131166539;
            
            public const int Vernacular_P0_Vibrateenabled = 2131166540;
            
            public const int Vernacular_P0_VideoSearch = 2131166542;
            
            public const int Vernacular_P0_Videoimporterror46 = 2131166541;
            
            public const int Vernacular_P0_ViewinOmlet = 2131166543;
            
            public const int Vernacular_P0_Viewmyphotoalbum = 2131166544;
            
            public const int Vernacular_P0_Viewmyphotoalbum40123012541581231125 = 2131166545;
            
            public const int Vernacular_P0_Viewmyphotoalbum58 = 2131166546;
            
            public const int Vernacular_P0_Viewmyphotoalbum581230125 = 2131166547;
            
            public const int Vernacular_P0_Viewnow33 = 2131166548;
            
            public const int Vernacular_P0_Viewprofile = 2131166549;
            
            public const int Vernacular_P0_Viewyourfavoritechats46 = 2131166550;
            
            public const int Vernacular_P0_VoiceNote = 2131166551;
            
            public const int Vernacular_P0_WAITING = 2131166555;
            
            public const int Vernacular_P0_WINS = 2131166585;
            
            public const int Vernacular_P0_WORLD = 2131166587;
            
            public const int Vernacular_P0_WOW33You39rethelastpersononEarth33Thereisnobodytochallenge33 = 2131166594;
            
            public const int Vernacular_P0_Waiting = 2131166554;
            
            public const int Vernacular_P0_Wakeupscreen = 2131166557;
            
            public const int Vernacular_P0_Warning = 2131166558;
            
            public const int Vernacular_P0_We39vesavedyourstickertoyourcollection33 = 2131166559;
            
            public const int Vernacular_P0_We39vesentanemailto = 2131166560;
            
            public const int Vernacular_P0_We39vesentanemailto1230125 = 2131166561;
            
            public const int Vernacular_P0_WeareprohibitedfromsendingSMSinyourcountrybetweenthehoursof9PMand9AM46Pleasetryagainlaterorsigninwithanotheraccount46 = 2131166562;
            
            public const int Vernacular_P0_WebApp = 2131166563;
            
            public const int Vernacular_P0_WebAppSettings = 2131166564;
            
            public const int Vernacular_P0_Wecouldn39tfindyourlocation46Pleasetryagainwhenyourdevicecanfinditslocation46 = 2131166565;
            
            public const int Vernacular_P0_Wedidn39tfindanyonefromyouraddressbookonOmletyet46Invitemorefriendstosharethelove33 = 2131166566;
            
            public const int Vernacular_P0_Wefound1230125friendfromyouraddressbookusingOmlet46Invitemoretosharethelove33 = 2131166567;
            
            public const int Vernacular_P0_WejustsentanSMSwithaPINtoyouat123012546 = 2131166569;
            
            public const int Vernacular_P0_Welcome33 = 2131166570;
            
            public const int Vernacular_P0_WelcometoOmlet = 2131166571;
            
            public const int Vernacular_P0_WelcometoOmletArcade = 2131166572;
            
            public const int Vernacular_P0_Weupgradedourservices44youwillneedtoupdateOmlettousethem33 = 2131166573;
            
            public const int Vernacular_P0_Wewantyoutokeepyourowndata33Pleaseconnectafreecloudstorageaccount46 = 2131166574;
            
            public const int Vernacular_P0_Wewereunabletosendanemailto123012546Pleasetryadifferentone46 = 2131166575;
            
            public const int Vernacular_P0_What39stheirname63 = 2131166576;
            
            public const int Vernacular_P0_What39sup63 = 2131166577;
            
            public const int Vernacular_P0_Whenyoureportthisperson44youwillNEVERreceivechallengesfromthisperson46Areyousurewanttoreportthisperson63 = 2131166578;
            
            public const int Vernacular_P0_Whereareyou63 = 2131166579;
            
            public const int Vernacular_P0_WhyOmletID63 = 2131166582;
            
            public const int Vernacular_P0_Whydoyouwanttoreportthisperson63 = 2131166580;
            
            public const int Vernacular_P0_Whynotchallengefirst6333 = 2131166581;
            
            public const int Vernacular_P0_World = 2131166586;
            
            public const int Vernacular_P0_WorldRank = 2131166588;
            
            public const int Vernacular_P0_WorldRank581230125 = 2131166589;
            
            public const int Vernacular_P0_WouldyouliketodownloadthisgamefromaChineseappstore63 = 2131166590;
            
            public const int Vernacular_P0_WouldyouliketodownloadthisgamefromthePlayStore63 = 2131166591;
            
            public const int Vernacular_P0_Wouldyouliketoreturntochat63Youmightloseanyunsaveddata46 = 2131166592;
            
            public const int Vernacular_P0_Wouldyouliketoturnongamechallenges63 = 2131166593;
            
            public const int Vernacular_P0_YES = 2131166597;
            
            public const int Vernacular_P0_YOU = 2131166601;
            
            public const int Vernacular_P0_YOUARETHEKINGOF = 2131166607;
            
            public const int Vernacular_P0_YOULOSE = 2131166633;
            
            public const int Vernacular_P0_YOURANAWAY = 2131166640;
            
            public const int Vernacular_P0_YOUWON = 2131166658;
            
            public const int Vernacular_P0_Yay33Youhave1230125friendsusingOmlet33Say39Hi39toyourfriends33 = 2131166595;
            
            public const int Vernacular_P0_Yes = 2131166596;
            
            public const int Vernacular_P0_Yesterday = 2131166599;
            
            public const int Vernacular_P0_You = 2131166600;
            
            public const int Vernacular_P0_You39vealreadyconnectedthisaccount46 = 2131166602;
            
            public const int Vernacular_P0_You39vewon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131166603;
            
            public const int Vernacular_P0_YouLost = 2131166634;
            
            public const int Vernacular_P0_YouRanAway = 2131166639;
            
            public const int Vernacular_P0_YouTubeSearch = 2131166653;
            
            public const int Vernacular_P0_YouWon = 2131166657;
            
            public const int Vernacular_P0_YoualreadyhaveOmletID33 = 2131166606;
            
            public const int Vernacular_P0_YoualreadyhaveanOmletID33 = 2131166605;
            
            public const int Vernacular_P0_Youblockedthisperson46 = 2131166608;
            
            public const int Vernacular_P0_Youcan39tmessagethispersonunlessthechallengewascompleted46 = 2131166609;
            
            public const int Vernacular_P0_Youcanalreadybefoundat58 = 2131166610;
            
            public const int Vernacular_P0_YoucanenableaccessinPrivacySettings46 = 2131166611;
            
            public const int Vernacular_P0_Youcanmeetnewpeopleinnearbychats46 = 2131166612;
            
            public const int Vernacular_P0_Youcannotremovethecreatorofchat46 = 2131166613;
            
            public const int Vernacular_P0_Youcanonlysend1230125photosatatime46 = 2131166614;
            
            public const int Vernacular_P0_YoucanonlysetyourOmletIDonce46 = 2131166615;
            
            public const int Vernacular_P0_YoucansyncphotosandvideosontoyouriPhoneusingiTunes46 = 2131166616;
            
            public const int Vernacular_P0_Youdidn39thaverequestyet33 = 2131166617;
            
            public const int Vernacular_P0_Youdon39thaveanycustomstickerpacksyet33 = 2131166618;
            
            public const int Vernacular_P0_Youdon39thavefriendsinyouraddressbookyet46 = 2131166619;
            
            public const int Vernacular_P0_Youdon39thavefriendsinyourcontactslistyet46 = 2131166620;
            
            public const int Vernacular_P0_Youdon39thavepermissiontochangethissetting46 = 2131166621;
            
            public const int Vernacular_P0_YoudonothaveaconnectedGoogleaccount = 2131166622;
            
            public const int Vernacular_P0_Youhaven39tchallengeanyone44let39splaythegame33 = 2131166623;
            
            public const int Vernacular_P0_Youhaven39tunlockedanyyet33 = 2131166624;
            
            public const int Vernacular_P0_Youhavenochallengerequests46Challengesomeonefirst33 = 2131166625;
            
            public const int Vernacular_P0_YouhavesuccessfullysignedupmessagingviaOmlet46 = 2131166626;
            
            public const int Vernacular_P0_Youhavetocompletethesetting46 = 2131166627;
            
            public const int Vernacular_P0_Youhavetonavigateoursuperomletpasttheobstaclesbytaptap33 = 2131166628;
            
            public const int Vernacular_P0_Youjoined46 = 2131166629;
            
            public const int Vernacular_P0_Youleft46 = 2131166630;
            
            public const int Vernacular_P0_Youlikethis = 2131166631;
            
            public const int Vernacular_P0_Youlikethisx1230125 = 2131166632;
            
            public const int Vernacular_P0_Youmayneedtore45enteryourFacebookpasswordintheiPhoneSettingsApp46 = 2131166635;
            
            public const int Vernacular_P0_Youmightbemissingoldermessages46Taptoconnectacloudstorageservicetoneverloseoldmessagesagain33 = 2131166636;
            
            public const int Vernacular_P0_YouneedtocreateanOmletIDtousethisfeature46 = 2131166637;
            
            public const int Vernacular_P0_Youownthisstickeralready46 = 2131166638;
            
            public const int Vernacular_P0_YourFacebookfriend1230125joinedOmlet46 = 2131166643;
            
            public const int Vernacular_P0_YourOmletIDistheeasiestwayforyourfriendstofindyouonOmlet46ShareitwithpeoplethatwanttoaddyouonOmlet46 = 2131166648;
            
            public const int Vernacular_P0_Yourchatisnowbroadcastingnearby46 = 2131166641;
            
            public const int Vernacular_P0_Yourcontact1230125joinedOmlet46 = 2131166642;
            
            public const int Vernacular_P0_YourfriendscanaddyoubyOmletIDwithoutemail44phonenumber44orFacebook = 2131166644;
            
            public const int Vernacular_P0_Yourlocationcouldn39tbeidentified = 2131166645;
            
            public const int Vernacular_P0_Yourlocationonmapisshifted46 = 2131166646;
            
            public const int Vernacular_P0_Yourmapserviceproviderisnotavailable = 2131166647;
            
            public const int Vernacular_P0_Yourscore = 2131166649;
            
            public const int Vernacular_P0_Yourscores = 2131166650;
            
            public const int Vernacular_P0_Youstartedbroadcastingthischatnearby46 = 2131166651;
            
            public const int Vernacular_P0_YoustartedbroadcastingthischatnearbywithPIN5860b6212301256047b6246 = 2131166652;
            
            public const int Vernacular_P0_Youwereadded46 = 2131166654;
            
            public const int Vernacular_P0_Youwereunabletobroadcastthischatnearby46 = 2131166655;
            
            public const int Vernacular_P0_Youwereunabletojointhechat4646 = 2131166656;
            
            public const int Vernacular_P0_Zoomin47out = 2131166659;
            
            public const int Vernacular_P0_blockedcontact = 2131165569;
            
            public const int Vernacular_P0_cancel63 = 2131165593;
            
            public const int Vernacular_P0_challengedyouin = 2131165607;
            
            public const int Vernacular_P0_challengedyouvia60b6212301256047b62 = 2131165608;
            
            public const int Vernacular_P0_fb584747page47253629758118610 = 2131165829;
            
            public const int Vernacular_P0_fb584747profile47253629758118610 = 2131165830;
            
            public const int Vernacular_P0_haswon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131165889;
            
            public const int Vernacular_P0_http584747omlet46me47legal47eula45android46html = 2131165902;
            
            public const int Vernacular_P0_http584747omlet46me47legal47privacy45android46html = 2131165903;
            
            public const int Vernacular_P0_http584747www46omlet46me47help46html = 2131165904;
            
            public const int Vernacular_P0_https584747www46facebook46com47omletchat = 2131165905;
            
            public const int Vernacular_P0_justnow = 2131165966;
            
            public const int Vernacular_P0_likethisphoto = 2131165987;
            
            public const int Vernacular_P0_likeyourphoto = 2131165989;
            
            public const int Vernacular_P0_newchallengerequest = 2131166047;
            
            public const int Vernacular_P0_notnow = 2131166084;
            
            public const int Vernacular_P0_re58 = 2131166229;
            
            public const int Vernacular_P0_reportthisuser = 2131166251;
            
            public const int Vernacular_P0_slideuptocancel = 2131166376;
            
            public const int Vernacular_P0_story = 2131166421;
            
            public const int Vernacular_P0_thefuture = 2131166448;
            
            public const int Vernacular_P0_unknowncontact = 2131166512;
            
            public const int Vernacular_P0_vs46 = 2131166552;
            
            public const int Vernacular_P0_waitingfor = 2131166556;
            
            public const int Vernacular_P0_win = 2131166583;
            
            public const int Vernacular_P0_yesterday = 2131166598;
            
            public const int Vernacular_P1_1230125day = 2131165406;
            
            public const int Vernacular_P1_1230125hour = 2131165412;
            
            public const int Vernacular_P1_1230125like = 2131165426;
            
            public const int Vernacular_P1_1230125member = 2131165431;
            
            public const int Vernacular_P1_1230125minute = 2131165434;
            
            public const int Vernacular_P1_1230125newchallengerequest = 2131165436;
            
            public const int Vernacular_P1_1230125win = 2131165462;
            
            public const int Vernacular_P1_Challenge1230125time = 2131165604;
            
            public const int Vernacular_P1_Hiddencontact = 2131165897;
            
            public const int Vernacular_P1_Wefound1230125friendfromyouraddressbookusingOmlet46Invitemoretosharethelove33 = 2131166568;
            
            public const int Vernacular_P1_You39vewon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131166604;
            
            public const int Vernacular_P1_blockedcontact = 2131165570;
            
            public const int Vernacular_P1_haswon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131165890;
            
            public const int Vernacular_P1_newchallengerequest = 2131166048;
            
            public const int Vernacular_P1_win = 2131166584;
            
            public const int Vernacular_P2_1230125day = 2131166665;
            
            public const int Vernacular_P2_1230125hour = 2131166669;
            
            public const int Vernacular_P2_1230125like = 2131166673;
            
            public const int Vernacular_P2_1230125member = 2131166677;
            
            public const int Vernacular_P2_1230125minute = 2131166681;
            
            public const int Vernacular_P2_1230125newchallengerequest = 2131166705;
            
            public const int Vernacular_P2_1230125win = 2131166707;
            
            public const int Vernacular_P2_Challenge1230125time = 2131166709;
            
            public const int Vernacular_P2_Hiddencontact = 2131166693;
            
            public const int Vernacular_P2_Wefound1230125friendfromyouraddressbookusingOmlet46Invitemoretosharethelove33 = 2131166697;
            
            public const int Vernacular_P2_You39vewon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131166701;
            
            public const int Vernacular_P2_blockedcontact = 2131166685;
            
            public const int Vernacular_P2_haswon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131166689;
            
            public const int Vernacular_P2_newchallengerequest = 2131166711;
            
            public const int Vernacular_P2_win = 2131166713;
            
            public const int Vernacular_P3_1230125day = 2131166666;
            
            public const int Vernacular_P3_1230125hour = 2131166670;
            
            public const int Vernacular_P3_1230125like = 2131166674;
            
            public const int Vernacular_P3_1230125member = 2131166678;
            
            public const int Vernacular_P3_1230125minute = 2131166682;
            
            public const int Vernacular_P3_1230125newchallengerequest = 2131166706;
            
            public const int Vernacular_P3_1230125win = 2131166708;
            
            public const int Vernacular_P3_Challenge1230125time = 2131166710;
            
            public const int Vernacular_P3_Hiddencontact = 2131166694;
            
            public const int Vernacular_P3_Wefound1230125friendfromyouraddressbookusingOmlet46Invitemoretosharethelove33 = 2131166698;
            
            public const int Vernacular_P3_You39vewon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131166702;
            
            public const int Vernacular_P3_blockedcontact = 2131166686;
            
            public const int Vernacular_P3_haswon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131166690;
            
            public const int Vernacular_P3_newchallengerequest = 2131166712;
            
            public const int Vernacular_P3_win = 2131166714;
            
            public const int Vernacular_P4_1230125day = 2131166667;
            
            public const int Vernacular_P4_1230125hour = 2131166671;
            
            public const int Vernacular_P4_1230125like = 2131166675;
            
            public const int Vernacular_P4_1230125member = 2131166679;
            
            public const int Vernacular_P4_1230125minute = 2131166683;
            
            public const int Vernacular_P4_Hiddencontact = 2131166695;
            
            public const int Vernacular_P4_Wefound1230125friendfromyouraddressbookusingOmlet46Invitemoretosharethelove33 = 2131166699;
            
            public const int Vernacular_P4_You39vewon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131166703;
            
            public const int Vernacular_P4_blockedcontact = 2131166687;
            
            public const int Vernacular_P4_haswon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131166691;
            
            public const int Vernacular_P5_1230125day = 2131166668;
            
            public const int Vernacular_P5_1230125hour = 2131166672;
            
            public const int Vernacular_P5_1230125like = 2131166676;
            
            public const int Vernacular_P5_1230125member = 2131166680;
            
            public const int Vernacular_P5_1230125minute = 2131166684;
            
            public const int Vernacular_P5_Hiddencontact = 2131166696;
            
            public const int Vernacular_P5_Wefound1230125friendfromyouraddressbookusingOmlet46Invitemoretosharethelove33 = 2131166700;
            
            public const int Vernacular_P5_You39vewon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131166704;
            
            public const int Vernacular_P5_blockedcontact = 2131166688;
            
            public const int Vernacular_P5_haswon60b6260fontcolor613935faa330396212301256047font626047b62challenge33 = 2131166692;
            
            public const int Whatsup = 2131165323;
            
            public const int abc_action_bar_home_description = 2131165219;
            
            public const int abc_action_bar_up_description = 2131165220;
            
            public const int abc_action_menu_overflow_description = 2131165221;
            
            public const int abc_action_mode_done = 2131165218;
            
            public const int abc_activity_chooser_view_see_all = 2131165228;
            
            public const int abc_activitychooserview_choose_application = 2131165227;
            
            public const int abc_searchview_description_clear = 2131165224;
            
            public const int abc_searchview_description_query = 2131165223;
            
            public const int abc_searchview_description_search = 2131165222;
            
            public const int abc_searchview_description_submit = 2131165225;
            
            public const int abc_searchview_description_voice = 2131165226;
            
            public const int abc_shareactionprovider_share_with = 2131165230;
            
            public const int abc_shareactionprovider_share_with_application = 2131165229;
            
            public const int action_reset_gear_service = 2131165244;
            
            public const int action_reset_settings = 2131165245;
            
            public const int action_settings = 2131165246;
            
            public const int @add = 2131165349;
            
            public const int add_friend = 2131165346;
            
            public const int add_message = 2131165368;
            
            public const int added = 2131165350;
            
            public const int addtochat = 2131165339;
            
            public const int app_name = 2131165279;
            
            public const int apps = 2131165289;
            
            public const int auth_google_play_services_client_facebook_display_name = 2131165185;
            
            public const int auth_google_play_services_client_google_display_name = 2131165184;
            
            public const int block = 2131165356;
            
            public const int choose_contact = 2131165360;
            
            public const int choose_group = 2131165361;
            
            public const int com_facebook_choose_friends = 2131165267;
            
            public const int com_facebook_dialogloginactivity_ok_button = 2131165252;
            
            public const int com_facebook_internet_permission_error_message = 2131165271;
            
            public const int com_facebook_internet_permission_error_title = 2131165270;
            
            public const int com_facebook_loading = 2131165269;
            
            public const int com_facebook_loginview_cancel_action = 2131165258;
            
            public const int com_facebook_loginview_log_in_button = 2131165254;
            
            public const int com_facebook_loginview_log_out_action = 2131165257;
            
            public const int com_facebook_loginview_log_out_button = 2131165253;
            
            public const int com_facebook_loginview_logged_in_as = 2131165255;
            
            public const int com_facebook_loginview_logged_in_using_facebook = 2131165256;
            
            public const int com_facebook_logo_content_description = 2131165259;
            
            public const int com_facebook_nearby = 2131165268;
            
            public const int com_facebook_picker_done_button_text = 2131165266;
            
            public const int com_facebook_placepicker_subtitle_catetory_only_format = 2131165264;
            
            public const int com_facebook_placepicker_subtitle_format = 2131165263;
            
            public const int com_facebook_placepicker_subtitle_were_here_only_format = 2131165265;
            
            public const int com_facebook_requesterror_password_changed = 2131165274;
            
            public const int com_facebook_requesterror_permissions = 2131165276;
            
            public const int com_facebook_requesterror_reconnect = 2131165275;
            
            public const int com_facebook_requesterror_relogin = 2131165273;
            
            public const int com_facebook_requesterror_web_login = 2131165272;
            
            public const int com_facebook_tooltip_default = 2131165277;
            
            public const int com_facebook_usersettingsfragment_log_in_button = 2131165260;
            
            public const int com_facebook_usersettingsfragment_logged_in = 2131165261;
            
            public const int com_facebook_usersettingsfragment_not_logged_in = 2131165262;
            
            public const int common_android_wear_notification_needs_update_text = 2131165188;
            
            public const int common_android_wear_update_text = 2131165201;
            
            public const int common_android_wear_update_title = 2131165199;
            
            public const int common_google_play_services_api_unavailable_text = 2131165215;
            
            public const int common_google_play_services_enable_button = 2131165197;
            
            public const int common_google_play_services_enable_text = 2131165196;
            
            public const int common_google_play_services_enable_title = 2131165195;
            
            public const int common_google_play_services_error_notification_requested_by_msg = 2131165190;
            
            public const int common_google_play_services_install_button = 2131165194;
            
            public const int common_google_play_services_install_text_phone = 2131165192;
            
            public const int common_google_play_services_install_text_tablet = 2131165193;
            
            public const int common_google_play_services_install_title = 2131165191;
            
            public const int common_google_play_services_invalid_account_text = 2131165207;
            
            public const int common_google_play_services_invalid_account_title = 2131165206;
            
            public const int common_google_play_services_needs_enabling_title = 2131165189;
            
            public const int common_google_play_services_network_error_text = 2131165205;
            
            public const int common_google_play_services_network_error_title = 2131165204;
            
            public const int common_google_play_services_notification_needs_update_title = 2131165187;
            
            public const int common_google_play_services_notification_ticker = 2131165186;
            
            public const int common_google_play_services_sign_in_failed_text = 2131165217;
            
            public const int common_google_play_services_sign_in_failed_title = 2131165216;
            
            public const int common_google_play_services_unknown_issue = 2131165208;
            
            public const int common_google_play_services_unsupported_text = 2131165210;
            
            public const int common_google_play_services_unsupported_title = 2131165209;
            
            public const int common_google_play_services_update_button = 2131165211;
            
            public const int common_google_play_services_update_text = 2131165200;
            
            public const int common_google_play_services_update_title = 2131165198;
            
            public const int common_google_play_services_updating_text = 2131165203;
            
            public const int common_google_play_services_updating_title = 2131165202;
            
            public const int common_open_on_phone = 2131165214;
            
            public const int common_signin_button_text = 2131165212;
            
            public const int common_signin_button_text_long = 2131165213;
            
            public const int connect = 2131165359;
            
            public const int copy_to_clipboard = 2131165365;
            
            public const int data_service_name = 2131165284;
            
            public const int done = 2131165291;
            
            public const int editor_name = 2131165280;
            
            public const int facebook_id = 2131165307;
            
            public const int favorite = 2131165366;
            
            public const int find_your_friends = 2131165362;
            
            public const int force_build = 2131165251;
            
            public const int hello_world = 2131165247;
            
            public const int hide_in_contacts = 2131165354;
            
            public const int inappbilling = 2131165283;
            
            public const int invite = 2131165351;
            
            public const int invited = 2131165352;
            
            public const int library_name = 2131165250;
            
            public const int loading_please_wait = 2131165372;
            
            public const int make_sticker = 2131165337;
            
            public const int menu_add_contacts = 2131165327;
            
            public const int menu_album_cancel_select = 2131165371;
            
            public const int menu_album_select = 2131165369;
            
            public const int menu_album_select_all = 2131165370;
            
            public const int menu_create = 2131165377;
            
            public const int menu_details = 2131165328;
            
            public const int menu_done = 2131165333;
            
            public const int menu_edit = 2131165378;
            
            public const int menu_favorites = 2131165325;
            
            public const int menu_new_chat = 2131165326;
            
            public const int menu_new_hotspot = 2131165329;
            
            public const int menu_next = 2131165334;
            
            public const int menu_notifications = 2131165286;
            
            public const int menu_save = 2131165331;
            
            public const int menu_share = 2131165332;
            
            public const int menu_show_hotspots_list = 2131165330;
            
            public const int network_service_name = 2131165285;
            
            public const int no_custom_packs = 2131165379;
            
            public const int ok = 2131165348;
            
            public const int oml_allow = 2131165375;
            
            public const int oml_deny = 2131165376;
            
            public const int oml_would_like_to = 2131165374;
            
            public const int open_in_browser = 2131165364;
            
            public const int permdesc_accessData = 2131165343;
            
            public const int permlab_accessData = 2131165342;
            
            public const int picsay = 2131165338;
            
            public const int reinvite = 2131165353;
            
            public const int remove_from_favorites = 2131165367;
            
            public const int report = 2131165358;
            
            public const int report_short = 2131165373;
            
            public const int retrieving_location = 2131165288;
            
            public const int send = 2131165278;
            
            public const int settings = 2131165281;
            
            public const int share_with = 2131165290;
            
            public const int show_in_contacts = 2131165355;
            
            public const int stickers = 2131165282;
            
            public const int submit = 2131165287;
            
            public const int title_activity_android_wear = 2131165248;
            
            public const int unblock = 2131165357;
            
            public const int user_not_found = 2131165347;
            
            public const int wear_hello_message = 2131165249;
        }
    }
}
