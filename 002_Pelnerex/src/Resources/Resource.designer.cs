// Resource ids of the app (Xamarin.Android Resource.designer.cs conventions).

namespace Pelnerex
{
	public partial class Resource
	{
		public partial class Layout
		{
			public const int activity_main = 0x7f040001;
			public const int activity_map = 0x7f040002;
			public const int activity_my_card = 0x7f040003;
			public const int balance_list_item = 0x7f040004;
			public const int benefit = 0x7f040005;
			public const int dashboard_item = 0x7f040006;
			public const int drawer_list_item = 0x7f040007;
			public const int filter_list_item = 0x7f040008;
			public const int FilterActivity = 0x7f040009;
			public const int filteradapter = 0x7f04000a;
			public const int fragment_data = 0x7f04000b;
			public const int fragment_offers = 0x7f04000c;
			public const int fragment_recycle_refresh = 0x7f04000d;
			public const int fragment_recycler = 0x7f04000e;
			public const int fragment_slide = 0x7f04000f;
			public const int FragmentListOffer = 0x7f040010;
			public const int image_slide_item = 0x7f040011;
			public const int InformationsLayout = 0x7f040012;
			public const int itemlist_item = 0x7f040013;
			public const int LoginPage = 0x7f040014;
			public const int MyId = 0x7f040015;
			public const int MyNews = 0x7f040016;
			public const int news_list_item = 0x7f040017;
			public const int NewsLayout = 0x7f040018;
			public const int offer_list_item = 0x7f040019;
			public const int OfferLayout = 0x7f04001a;
			public const int OfferOfStoreLayout = 0x7f04001b;
			public const int RefreshLayout = 0x7f04001c;
			public const int Slideshow = 0x7f04001d;
			public const int Splash = 0x7f04001e;
			public const int store_list_item = 0x7f04001f;
			public const int StoreDetail = 0x7f040020;
		}

		public partial class Id
		{
			public const int action_filter = 0x7f0a0001;
			public const int action_filters = 0x7f0a0002;
			public const int action_localisation = 0x7f0a0003;
			public const int action_localization = 0x7f0a0004;
			public const int action_map = 0x7f0a0005;
			public const int action_maps = 0x7f0a0006;
			public const int action_meetings = 0x7f0a0007;
			public const int action_search = 0x7f0a0008;
			public const int action_store = 0x7f0a0009;
			public const int AdapterFilter = 0x7f0a000a;
			public const int address1 = 0x7f0a000b;
			public const int address2 = 0x7f0a000c;
			public const int balance = 0x7f0a000d;
			public const int barcodeView = 0x7f0a000e;
			public const int box_description = 0x7f0a000f;
			public const int box_title_news_validity = 0x7f0a0010;
			public const int box_validity_separator = 0x7f0a0011;
			public const int btnLogin = 0x7f0a0012;
			public const int btnLostPassword = 0x7f0a0013;
			public const int btnMadam = 0x7f0a0014;
			public const int btnMister = 0x7f0a0015;
			public const int btnRegistration = 0x7f0a0016;
			public const int btnUpdate = 0x7f0a0017;
			public const int button = 0x7f0a0018;
			public const int buttonMap = 0x7f0a0019;
			public const int CBRemember = 0x7f0a001a;
			public const int Check = 0x7f0a001b;
			public const int circleimage = 0x7f0a001c;
			public const int city = 0x7f0a001d;
			public const int color_header_profile = 0x7f0a001e;
			public const int content_frame = 0x7f0a001f;
			public const int contents = 0x7f0a0020;
			public const int count = 0x7f0a0021;
			public const int counter = 0x7f0a0022;
			public const int country = 0x7f0a0023;
			public const int description = 0x7f0a0024;
			public const int description_title = 0x7f0a0025;
			public const int drawer_layout = 0x7f0a0026;
			public const int fab = 0x7f0a0027;
			public const int fieldLogin = 0x7f0a0028;
			public const int fieldLogin_edittext = 0x7f0a0029;
			public const int fieldPassword = 0x7f0a002a;
			public const int fieldPassword_edittext = 0x7f0a002b;
			public const int filter_check = 0x7f0a002c;
			public const int filter_name = 0x7f0a002d;
			public const int hide = 0x7f0a002e;
			public const int icon = 0x7f0a002f;
			public const int iconLogo = 0x7f0a0030;
			public const int iconNotification = 0x7f0a0031;
			public const int image_slide_item_image = 0x7f0a0032;
			public const int ImageLocation = 0x7f0a0033;
			public const int informationsLayout = 0x7f0a0034;
			public const int inputAddress1 = 0x7f0a0035;
			public const int inputAddress2 = 0x7f0a0036;
			public const int inputAddress3 = 0x7f0a0037;
			public const int inputBirthday = 0x7f0a0038;
			public const int inputCity = 0x7f0a0039;
			public const int inputConfPassword = 0x7f0a003a;
			public const int inputFirstName = 0x7f0a003b;
			public const int inputLastName = 0x7f0a003c;
			public const int inputLayoutAddress1 = 0x7f0a003d;
			public const int inputLayoutAddress2 = 0x7f0a003e;
			public const int inputLayoutAddress3 = 0x7f0a003f;
			public const int inputLayoutBirthday = 0x7f0a0040;
			public const int inputLayoutCity = 0x7f0a0041;
			public const int inputLayoutConfPassword = 0x7f0a0042;
			public const int inputLayoutFirstName = 0x7f0a0043;
			public const int inputLayoutLastName = 0x7f0a0044;
			public const int inputLayoutMail = 0x7f0a0045;
			public const int inputLayoutMobile = 0x7f0a0046;
			public const int inputLayoutNewPassword = 0x7f0a0047;
			public const int inputLayoutPhone = 0x7f0a0048;
			public const int inputLayoutZip = 0x7f0a0049;
			public const int inputMail = 0x7f0a004a;
			public const int inputMobile = 0x7f0a004b;
			public const int inputNewPassword = 0x7f0a004c;
			public const int inputPhone = 0x7f0a004d;
			public const int inputZip = 0x7f0a004e;
			public const int itemComponentCbxFilters = 0x7f0a004f;
			public const int itemComponentSwitchFilters = 0x7f0a0050;
			public const int itemSearch = 0x7f0a0051;
			public const int layoutStoreScrollView = 0x7f0a0052;
			public const int left_drawer = 0x7f0a0053;
			public const int LoginPage_LinearLayout = 0x7f0a0054;
			public const int loginTitle = 0x7f0a0055;
			public const int logo = 0x7f0a0056;
			public const int logoClient = 0x7f0a0057;
			public const int map = 0x7f0a0058;
			public const int media = 0x7f0a0059;
			public const int media_summary = 0x7f0a005a;
			public const int name = 0x7f0a005b;
			public const int NewsFragment_SwipeRefreshLayout = 0x7f0a005c;
			public const int pager = 0x7f0a005d;
			public const int personalInfoTitle = 0x7f0a005e;
			public const int picto = 0x7f0a005f;
			public const int postalcode = 0x7f0a0060;
			public const int progress_bar = 0x7f0a0061;
			public const int progressBar = 0x7f0a0062;
			public const int ProgressBarBenefitYourCards = 0x7f0a0063;
			public const int progressBarSpinner = 0x7f0a0064;
			public const int progressOfferListBar = 0x7f0a0065;
			public const int progresssBar = 0x7f0a0066;
			public const int recyclerList = 0x7f0a0067;
			public const int recyclerOfferView = 0x7f0a0068;
			public const int recyclerView = 0x7f0a0069;
			public const int RecyclerViewBenefitYourCards = 0x7f0a006a;
			public const int refresh = 0x7f0a006b;
			public const int scrollView = 0x7f0a006c;
			public const int searchData = 0x7f0a006d;
			public const int selectItems = 0x7f0a006e;
			public const int slide_image = 0x7f0a006f;
			public const int square = 0x7f0a0070;
			public const int store = 0x7f0a0071;
			public const int storeDetailMenu_Call1 = 0x7f0a0072;
			public const int storeDetailMenu_Call2 = 0x7f0a0073;
			public const int storeDetailMenu_Mail = 0x7f0a0074;
			public const int storeDetailMenu_Map = 0x7f0a0075;
			public const int storeDetailMenu_Offers = 0x7f0a0076;
			public const int summary = 0x7f0a0077;
			public const int SwipeRefreshLayout = 0x7f0a0078;
			public const int swipeRefreshLayout = 0x7f0a0079;
			public const int swipeRefreshLayoutOffer = 0x7f0a007a;
			public const int tabs = 0x7f0a007b;
			public const int tabsIndicator = 0x7f0a007c;
			public const int text = 0x7f0a007d;
			public const int title = 0x7f0a007e;
			public const int toolbar = 0x7f0a007f;
			public const int toolbar_progress_bar = 0x7f0a0080;
			public const int TVAutre = 0x7f0a0081;
			public const int txtNumCard = 0x7f0a0082;
			public const int updatingData = 0x7f0a0083;
			public const int validity_title = 0x7f0a0084;
			public const int viewPager = 0x7f0a0085;
			public const int viewpagerImages = 0x7f0a0086;
			public const int vRecyclerView = 0x7f0a0087;
			public const int webview_news_description = 0x7f0a0088;
			public const int webviewStoreDescription = 0x7f0a0089;
			public const int widget_add_street = 0x7f0a008a;
			public const int widget_city = 0x7f0a008b;
			public const int widget_complement_street = 0x7f0a008c;
			public const int widget_expire = 0x7f0a008d;
			public const int widget_images_header_top = 0x7f0a008e;
			public const int widget_name_store = 0x7f0a008f;
			public const int widget_slideshow = 0x7f0a0090;
			public const int widget_street = 0x7f0a0091;
			public const int widget_title = 0x7f0a0092;
			public const int widget_validity = 0x7f0a0093;
			public const int widget_zip_code = 0x7f0a0094;
		}

		public partial class String
		{
			public const int app_name = 0x7f060001;
			public const int black = 0x7f060002;
			public const int color_main_title = 0x7f060003;
			public const int drawer_close = 0x7f060004;
			public const int drawer_open = 0x7f060005;
			public const int offer_detail_description_color = 0x7f060006;
			public const int offer_detail_header_indicator_fill_color = 0x7f060007;
			public const int offer_detail_header_indicator_paging_color = 0x7f060008;
			public const int offer_detail_header_indicator_stroke_color = 0x7f060009;
			public const int slideshow_paging_indicator_color_border = 0x7f06000a;
			public const int slideshow_paging_indicator_color_fill = 0x7f06000b;
			public const int slideshow_paging_indicator_color_page = 0x7f06000c;
		}

		public partial class Color
		{
			public const int black = 0x7f090001;
			public const int indicator_fill = 0x7f090002;
			public const int rich_carmine = 0x7f090003;
			public const int white = 0x7f090004;
		}

		public partial class Dimension
		{
			public const int nav_drawer_item_height = 0x7f070001;
		}

		public partial class Drawable
		{
			public const int campsite_offer = 0x7f020001;
			public const int carte_58 = 0x7f020002;
			public const int corporateologoactivity = 0x7f020003;
			public const int defaultDrawable = 0x7f020004;
			public const int defaultThumbnail = 0x7f020005;
			public const int ic2_pet_annonce = 0x7f020006;
			public const int ic_dialog_alert = 0x7f020007;
			public const int icoloc = 0x7f020008;
			public const int icon_allin = 0x7f020009;
			public const int iconDefault = 0x7f02000a;
			public const int logo_58 = 0x7f02000b;
			public const int logoThumbnail = 0x7f02000c;
			public const int main_logo_35dp = 0x7f02000d;
			public const int meuble_offer = 0x7f02000e;
			public const int ModalPicto = 0x7f02000f;
			public const int picto_dispo_events = 0x7f020010;
			public const int picto_dispo_offers = 0x7f020011;
			public const int PictoNewsUnread = 0x7f020012;
			public const int placeholder_loading = 0x7f020013;
			public const int slide1 = 0x7f020014;
			public const int slide2 = 0x7f020015;
			public const int slide3 = 0x7f020016;
			public const int slide4 = 0x7f020017;
		}

		public partial class Mipmap
		{
			public const int Icon_Home = 0x7f030001;
		}

		public partial class Raw
		{
			public const int icomoon_account = 0x7f050001;
			public const int icomoon_benefit = 0x7f050002;
			public const int icomoon_fidelity = 0x7f050003;
			public const int icomoon_home = 0x7f050004;
			public const int icomoon_identite = 0x7f050005;
			public const int icomoon_jeux = 0x7f050006;
			public const int icomoon_news = 0x7f050007;
			public const int icomoon_offers = 0x7f050008;
			public const int icomoon_orders = 0x7f050009;
			public const int icomoon_stores = 0x7f05000a;
			public const int icomoon_trade = 0x7f05000b;
			public const int left_arrow = 0x7f05000c;
		}

		public partial class Menu
		{
			public const int filter_search_position = 0x7f0b0001;
			public const int menu_filter_map_search = 0x7f0b0002;
			public const int Menu_News = 0x7f0b0003;
			public const int menu_searchview = 0x7f0b0004;
			public const int nav_offer_or_store = 0x7f0b0005;
			public const int search_menu = 0x7f0b0006;
			public const int store_detail_menu = 0x7f0b0007;
		}

		public partial class Style
		{
			public const int AlertDialogStyleConnexion = 0x7f080001;
			public const int AlertDialogTheme = 0x7f080002;
			public const int AppCompatAlertDialogStyle = 0x7f080003;
			public const int AppsAIS = 0x7f080004;
			public const int AppTheme_Dialog_Alert = 0x7f080005;
			public const int CustomAlertDialog = 0x7f080006;
			public const int DialogTheme = 0x7f080007;
			public const int MyAlertDialogStyle = 0x7f080008;
			public const int MyAlertDialogTheme = 0x7f080009;
			public const int MyTheme_Base = 0x7f08000a;
			public const int Theme_Splash = 0x7f08000b;
		}
	}
}
