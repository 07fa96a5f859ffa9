using System;
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace NorviTix
{
    public partial class CalendarPage : ContentPage
    {
         
        /// <summary>
        /// Guards the one-time setup in ClicktoVisible.
        /// </summary>
        int firstcount = 0;

        /// <summary>
        /// 日历控件
        /// </summary>
        private CalendarView _calendar;
       
        public CalendarPage()
        {
            // Built in code, but added to dateLayout only on the first toggle.
            _calendar = new CalendarView
            {
                // this sets the min and max dates the user can select, plus this sets
                // our displayed range
                MinDate = CalendarView.FirstDayOfMonth(DateTime.Now.AddYears(-2)),
                MaxDate = CalendarView.LastDayOfMonth(DateTime.Now.AddMonths(3)),

                HighlightedDateBackgroundColor = Color.FromRgb(227, 227, 227),
                ShouldHighlightDaysOfWeekLabels = false,
                SelectionBackgroundStyle = CalendarView.BackgroundStyle.Fill,
                TodayBackgroundStyle = CalendarView.BackgroundStyle.CircleOutline,

                // highlight specific days of the week in a different color - good to hightlight weekends ;)
                HighlightedDaysOfWeek = new[] { DayOfWeek.Saturday, DayOfWeek.Sunday },

                // show navigation arrows in the title
                ShowNavigationArrows = true,

                // set the month font
                MonthTitleFont = Font.OfSize("Open 24 Display St", NamedSize.Medium),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
           
            InitializeComponent();
        }
        /// <summary>
        /// 日历开关
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClicktoVisible(object sender, EventArgs e)
        {
            if (this.dateLayout.IsVisible == true)
            {
                
                   _calendar.IsVisible = false;
                   this.dateLayout.IsVisible = false;           
                
            }
            else
            {
                this.dateLayout.IsVisible = true;
                _calendar.IsVisible = true;
                
                }


            // The view is attached and the handler subscribed only once; repeating this would add
            // the calendar twice and stack the handlers.
            if (firstcount == 0)
            {
                // Picking a date hides the calendar again.
                _calendar.DateSelected += (calendar, Date) =>
                {
                    _calendar.IsVisible = false;
                    this.dateLayout.IsVisible = false;
                };
                this.dateLayout.Children.Add(_calendar);
                firstcount++;
            }
        }
        /// <summary>
        /// 跳转主页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TaptoBack(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
