#pragma warning disable 1591

namespace NorviTix.Droid {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			global::Toasts.Forms.Plugin.Droid.Resource.Drawable.error = global::NorviTix.Droid.Resource.Drawable.error;
			global::Toasts.Forms.Plugin.Droid.Resource.Drawable.info = global::NorviTix.Droid.Resource.Drawable.info;
			global::Toasts.Forms.Plugin.Droid.Resource.Drawable.success = global::NorviTix.Droid.Resource.Drawable.success;
			global::Toasts.Forms.Plugin.Droid.Resource.Drawable.warning = global::NorviTix.Droid.Resource.Drawable.warning;
			global::Toasts.Forms.Plugin.Droid.Resource.Id.desc = global::NorviTix.Droid.Resource.Id.desc;
			global::Toasts.Forms.Plugin.Droid.Resource.Id.image = global::NorviTix.Droid.Resource.Id.image;
			global::Toasts.Forms.Plugin.Droid.Resource.Id.title = global::NorviTix.Droid.Resource.Id.title;
			global::Toasts.Forms.Plugin.Droid.Resource.Layout.crouton = global::NorviTix.Droid.Resource.Layout.crouton;
			global::Toasts.Forms.Plugin.Droid.Resource.String.ApplicationName = global::NorviTix.Droid.Resource.String.ApplicationName;
			global::Toasts.Forms.Plugin.Droid.Resource.String.Hello = global::NorviTix.Droid.Resource.String.Hello;
			global::SQLite.Net.Platform.XamarinAndroid.Resource.String.ApplicationName = global::NorviTix.Droid.Resource.String.ApplicationName;
			global::SQLite.Net.Platform.XamarinAndroid.Resource.String.Hello = global::NorviTix.Droid.Resource.String.Hello;
			global::ZXing.Mobile.Resource.Id.contentFrame = global::NorviTix.Droid.Resource.Id.contentFrame;
			global::ZXing.Mobile.Resource.Layout.zxingscanneractivitylayout = global::NorviTix.Droid.Resource.Layout.zxingscanneractivitylayout;
			global::ZXing.Mobile.Resource.Layout.zxingscannerfragmentlayout = global::NorviTix.Droid.Resource.Layout.zxingscannerfragmentlayout;
			global::Acr.BarCodes.Resource.Id.contentFrame = global::NorviTix.Droid.Resource.Id.contentFrame;
			global::Acr.BarCodes.Resource.Layout.zxingscanneractivitylayout = global::NorviTix.Droid.Resource.Layout.zxingscanneractivitylayout;
			global::Acr.BarCodes.Resource.Layout.zxingscannerfragmentlayout = global::NorviTix.Droid.Resource.Layout.zxingscannerfragmentlayout;
			global::Acr.BarCodes.Resource.String.ApplicationName = global::NorviTix.Droid.Resource.String.ApplicationName;
			global::Acr.BarCodes.Resource.String.Hello = global::NorviTix.Droid.Resource.String.Hello;
			global::ModernHttpClient.Resource.String.library_name = global::NorviTix.Droid.Resource.String.library_name;
			global::XLabs.Platform.Resource.String.ApplicationName = global::NorviTix.Droid.Resource.String.ApplicationName;
			global::XLabs.Platform.Resource.String.Hello = global::NorviTix.Droid.Resource.String.Hello;
			global::XLabs.Forms.Resource.Color.calendar_active_month_bg = global::NorviTix.Droid.Resource.Color.calendar_active_month_bg;
			global::XLabs.Forms.Resource.Color.calendar_bg = global::NorviTix.Droid.Resource.Color.calendar_bg;
			global::XLabs.Forms.Resource.Color.calendar_divider = global::NorviTix.Droid.Resource.Color.calendar_divider;
			global::XLabs.Forms.Resource.Color.calendar_highlighted_day_bg = global::NorviTix.Droid.Resource.Color.calendar_highlighted_day_bg;
			global::XLabs.Forms.Resource.Color.calendar_inactive_month_bg = global::NorviTix.Droid.Resource.Color.calendar_inactive_month_bg;
			global::XLabs.Forms.Resource.Color.calendar_selected_day_bg = global::NorviTix.Droid.Resource.Color.calendar_selected_day_bg;
			global::XLabs.Forms.Resource.Color.calendar_selected_range_bg = global::NorviTix.Droid.Resource.Color.calendar_selected_range_bg;
			global::XLabs.Forms.Resource.Color.calendar_text_active = global::NorviTix.Droid.Resource.Color.calendar_text_active;
			global::XLabs.Forms.Resource.Color.calendar_text_inactive = global::NorviTix.Droid.Resource.Color.calendar_text_inactive;
			global::XLabs.Forms.Resource.Color.calendar_text_selected = global::NorviTix.Droid.Resource.Color.calendar_text_selected;
			global::XLabs.Forms.Resource.Color.calendar_text_selector = global::NorviTix.Droid.Resource.Color.calendar_text_selector;
			global::XLabs.Forms.Resource.Color.calendar_text_unselectable = global::NorviTix.Droid.Resource.Color.calendar_text_unselectable;
			global::XLabs.Forms.Resource.Dimension.calendar_day_headers_paddingbottom = global::NorviTix.Droid.Resource.Dimension.calendar_day_headers_paddingbottom;
			global::XLabs.Forms.Resource.Dimension.calendar_month_title_bottommargin = global::NorviTix.Droid.Resource.Dimension.calendar_month_title_bottommargin;
			global::XLabs.Forms.Resource.Dimension.calendar_month_topmargin = global::NorviTix.Droid.Resource.Dimension.calendar_month_topmargin;
			global::XLabs.Forms.Resource.Dimension.calendar_text_medium = global::NorviTix.Droid.Resource.Dimension.calendar_text_medium;
			global::XLabs.Forms.Resource.Dimension.calendar_text_small = global::NorviTix.Droid.Resource.Dimension.calendar_text_small;
			global::XLabs.Forms.Resource.Drawable.ad16 = global::NorviTix.Droid.Resource.Drawable.ad16;
			global::XLabs.Forms.Resource.Drawable.calendar_bg_selector = global::NorviTix.Droid.Resource.Drawable.calendar_bg_selector;
			global::XLabs.Forms.Resource.Id.calendar_grid = global::NorviTix.Droid.Resource.Id.calendar_grid;
			global::XLabs.Forms.Resource.Id.calendar_view = global::NorviTix.Droid.Resource.Id.calendar_view;
			global::XLabs.Forms.Resource.Id.left_arrow = global::NorviTix.Droid.Resource.Id.left_arrow;
			global::XLabs.Forms.Resource.Id.right_arrow = global::NorviTix.Droid.Resource.Id.right_arrow;
			global::XLabs.Forms.Resource.Id.title = global::NorviTix.Droid.Resource.Id.title;
			global::XLabs.Forms.Resource.Layout.calendar_pager_layout = global::NorviTix.Droid.Resource.Layout.calendar_pager_layout;
			global::XLabs.Forms.Resource.Layout.calendar_picker = global::NorviTix.Droid.Resource.Layout.calendar_picker;
			global::XLabs.Forms.Resource.Layout.dialog = global::NorviTix.Droid.Resource.Layout.dialog;
			global::XLabs.Forms.Resource.Layout.month = global::NorviTix.Droid.Resource.Layout.month;
			global::XLabs.Forms.Resource.Layout.week = global::NorviTix.Droid.Resource.Layout.week;
			global::XLabs.Forms.Resource.String.ApplicationName = global::NorviTix.Droid.Resource.String.ApplicationName;
			global::XLabs.Forms.Resource.String.Hello = global::NorviTix.Droid.Resource.String.Hello;
			global::XLabs.Forms.Resource.String.day_name_format = global::NorviTix.Droid.Resource.String.day_name_format;
			global::XLabs.Forms.Resource.String.full_date_format = global::NorviTix.Droid.Resource.String.full_date_format;
			global::XLabs.Forms.Resource.String.invalid_date = global::NorviTix.Droid.Resource.String.invalid_date;
			global::XLabs.Forms.Resource.String.library_name = global::NorviTix.Droid.Resource.String.library_name;
			global::XLabs.Forms.Resource.String.month_name_format = global::NorviTix.Droid.Resource.String.month_name_format;
			global::XLabs.Forms.Resource.Style.CalendarCell = global::NorviTix.Droid.Resource.Style.CalendarCell;
			global::XLabs.Forms.Resource.Style.CalendarCell_CalendarDate = global::NorviTix.Droid.Resource.Style.CalendarCell_CalendarDate;
			global::XLabs.Forms.Resource.Style.CalendarCell_DayHeader = global::NorviTix.Droid.Resource.Style.CalendarCell_DayHeader;
			global::XLabs.Forms.Resource.Style.CalendarTitle = global::NorviTix.Droid.Resource.Style.CalendarTitle;
			global::Xamarin.Forms.Platform.Resource.String.ApplicationName = global::NorviTix.Droid.Resource.String.ApplicationName;
			global::Xamarin.Forms.Platform.Resource.String.Hello = global::NorviTix.Droid.Resource.String.Hello;
		}
		
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Color {
			
			// aapt resource value: 0x7f040000
			public const int calendar_active_month_bg = 2131034112;
			
			// aapt resource value: 0x7f040001
			public const int calendar_bg = 2131034113;
			
			// aapt resource value: 0x7f040002
			public const int calendar_divider = 2131034114;
			
			// aapt resource value: 0x7f040005
			public const int calendar_highlighted_day_bg = 2131034117;
			
			// aapt resource value: 0x7f040003
			public const int calendar_inactive_month_bg = 2131034115;
			
			// aapt resource value: 0x7f040004
			public const int calendar_selected_day_bg = 2131034116;
			
			// aapt resource value: 0x7f040006
			public const int calendar_selected_range_bg = 2131034118;
			
			// aapt resource value: 0x7f040008
			public const int calendar_text_active = 2131034120;
			
			// aapt resource value: 0x7f040007
			public const int calendar_text_inactive = 2131034119;
			
			// aapt resource value: 0x7f040009
			public const int calendar_text_selected = 2131034121;
			
			// aapt resource value: 0x7f04000b
			public const int calendar_text_selector = 2131034123;
			
			// aapt resource value: 0x7f04000a
			public const int calendar_text_unselectable = 2131034122;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Dimension {
			
			// aapt resource value: 0x7f050000
			public const int calendar_day_headers_paddingbottom = 2131099648;
			
			// aapt resource value: 0x7f050002
			public const int calendar_month_title_bottommargin = 2131099650;
			
			// aapt resource value: 0x7f050001
			public const int calendar_month_topmargin = 2131099649;
			
			// aapt resource value: 0x7f050003
			public const int calendar_text_medium = 2131099651;
			
			// aapt resource value: 0x7f050004
			public const int calendar_text_small = 2131099652;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int actionbar_back_black = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int ad16 = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int appicon = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int attention = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int attention2 = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int average = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int bc_40X40 = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int bg = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int calendar_bg_selector = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int cs = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int destination = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int dousan_fen = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int dousan_len = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int error = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int evevnyu = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int green_car = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int home_car = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int home_coloco = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int home_downbalck37 = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int home_downbalck87 = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int home_gree26x26 = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int home_mycark = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int home_mycarkgray = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int home_mycarklen = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int home_mycarkwhite = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int home_mycarkwhitetap = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int home_suomao = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int home_suomao26x26 = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int home_zaboci = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int home_zageji = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int home_zalija = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int home_zasezi = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int icon = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int icon24x24 = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int icon40x40 = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int icon_120x120 = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int icon_facebook = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int icon_google = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int icon_microsoft = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int icon_twitter = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int iconyun = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int imgNotAvailable = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int info = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int invalid = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int jjs = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int jsc = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int jzw = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int km = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int lcar = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int left = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int left_white = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int light = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int loading480 = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int loading750x1334 = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int @lock = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int nocar = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int normalCal = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int nouser = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int ok = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int qd = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int senxu = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int star_gray = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int star_light = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int start = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int staticimage = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int success = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int suosi_fen = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int suosi_len = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int suza_bc = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int suza_obc = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int time = 2130837574;
			
			// aapt resource value: 0x7f020047
			public const int tobefinish = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int total = 2130837576;
			
			// aapt resource value: 0x7f020049
			public const int unlock = 2130837577;
			
			// aapt resource value: 0x7f02004a
			public const int valid = 2130837578;
			
			// aapt resource value: 0x7f02004b
			public const int warning = 2130837579;
			
			// aapt resource value: 0x7f02004c
			public const int zd = 2130837580;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f080000
			public const int bmapView = 2131230720;
			
			// aapt resource value: 0x7f08000c
			public const int calendar_grid = 2131230732;
			
			// aapt resource value: 0x7f080002
			public const int calendar_view = 2131230722;
			
			// aapt resource value: 0x7f08000d
			public const int contentFrame = 2131230733;
			
			// aapt resource value: 0x7f080007
			public const int desc = 2131230727;
			
			// aapt resource value: 0x7f080009
			public const int eightsegment = 2131230729;
			
			// aapt resource value: 0x7f08000a
			public const int fourteensegment = 2131230730;
			
			// aapt resource value: 0x7f080006
			public const int image = 2131230726;
			
			// aapt resource value: 0x7f080004
			public const int left_arrow = 2131230724;
			
			// aapt resource value: 0x7f080003
			public const int right_arrow = 2131230723;
			
			// aapt resource value: 0x7f080005
			public const int rootLayout = 2131230725;
			
			// aapt resource value: 0x7f080008
			public const int sevensegment = 2131230728;
			
			// aapt resource value: 0x7f08000b
			public const int sixteensegment = 2131230731;
			
			// aapt resource value: 0x7f080001
			public const int title = 2131230721;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f030000
			public const int BaiduTrace = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int calendar_pager_layout = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int calendar_picker = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int circulargauge_layout = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int crouton = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int dialog = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int digitalgauge_layout = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int month = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int week = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int zxingscanneractivitylayout = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int zxingscannerfragmentlayout = 2130903050;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f060001
			public const int ApplicationName = 2130968577;
			
			// aapt resource value: 0x7f060000
			public const int Hello = 2130968576;
			
			// aapt resource value: 0x7f060003
			public const int day_name_format = 2130968579;
			
			// aapt resource value: 0x7f060006
			public const int full_date_format = 2130968582;
			
			// aapt resource value: 0x7f060004
			public const int invalid_date = 2130968580;
			
			// aapt resource value: 0x7f060002
			public const int library_name = 2130968578;
			
			// aapt resource value: 0x7f060005
			public const int month_name_format = 2130968581;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f070001
			public const int CalendarCell = 2131165185;
			
			// aapt resource value: 0x7f070003
			public const int CalendarCell_CalendarDate = 2131165187;
			
			// aapt resource value: 0x7f070002
			public const int CalendarCell_DayHeader = 2131165186;
			
			// aapt resource value: 0x7f070000
			public const int CalendarTitle = 2131165184;
			
			// aapt resource value: 0x7f070005
			public const int NoTitle = 2131165189;
			
			// aapt resource value: 0x7f070004
			public const int Theme_Loading = 2131165188;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
