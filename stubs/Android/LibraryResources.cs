// Stand-in for the Resource classes of the Android libraries (Toasts, SQLite.Net, ZXing.Mobile, Acr.BarCodes,
// ModernHttpClient, XLabs, Xamarin.Forms.Platform): settable ids that the app's Resource.UpdateIdValues assigns.

namespace Toasts.Forms.Plugin.Droid
{
    /// <summary>
    /// The ids in these classes start at zero and only take values when the app's
    /// Resource.UpdateIdValues assigns them, unlike a generated Xamarin.Android library Resource
    /// class, which gives each field its aapt value.
    /// </summary>
    public class Resource
    {
        public class Drawable { public static int error, info, success, warning; }
        public class Id { public static int desc, image, title; }
        public class Layout { public static int crouton; }
        public class String { public static int ApplicationName, Hello; }
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class Resource
    {
        public class String { public static int ApplicationName, Hello; }
    }
}

namespace ZXing.Mobile
{
    public class Resource
    {
        public class Id { public static int contentFrame; }
        public class Layout { public static int zxingscanneractivitylayout, zxingscannerfragmentlayout; }
    }
}

namespace Acr.BarCodes
{
    public class Resource
    {
        public class Id { public static int contentFrame; }
        public class Layout { public static int zxingscanneractivitylayout, zxingscannerfragmentlayout; }
        public class String { public static int ApplicationName, Hello; }
    }
}

namespace ModernHttpClient
{
    public class Resource
    {
        public class String { public static int library_name; }
    }
}

namespace XLabs.Platform
{
    public class Resource
    {
        public class String { public static int ApplicationName, Hello; }
    }
}

namespace XLabs.Forms
{
    public class Resource
    {
        public class Color { public static int calendar_active_month_bg, calendar_bg, calendar_divider, calendar_highlighted_day_bg, calendar_inactive_month_bg, calendar_selected_day_bg, calendar_selected_range_bg, calendar_text_active, calendar_text_inactive, calendar_text_selected, calendar_text_selector, calendar_text_unselectable; }
        public class Dimension { public static int calendar_day_headers_paddingbottom, calendar_month_title_bottommargin, calendar_month_topmargin, calendar_text_medium, calendar_text_small; }
        public class Drawable { public static int ad16, calendar_bg_selector; }
        public class Id { public static int calendar_grid, calendar_view, left_arrow, right_arrow, title; }
        public class Layout { public static int calendar_pager_layout, calendar_picker, dialog, month, week; }
        public class String { public static int ApplicationName, Hello, day_name_format, full_date_format, invalid_date, library_name, month_name_format; }
        public class Style { public static int CalendarCell, CalendarCell_CalendarDate, CalendarCell_DayHeader, CalendarTitle; }
    }
}

namespace Xamarin.Forms.Platform
{
    public class Resource
    {
        public class String { public static int ApplicationName, Hello; }
    }
}
