// Stand-in for XLabs.Forms.Controls: CalendarView (DateSelected) and ExtendedTabbedPage (Badges).
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class CalendarView : View
    {
        public enum BackgroundStyle { Fill, CircleOutline }

        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(
            nameof(SelectedDate), typeof(DateTime?), typeof(CalendarView), null,
            propertyChanged: (b, o, n) => { if (n != null) ((CalendarView)b).DateSelected?.Invoke(b, (DateTime)n); });

        public event EventHandler<DateTime> DateSelected;

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// These are plain properties in this stub, so they cannot be bound; XLabs declares them as
        /// bindable properties.
        /// </summary>
        public DateTime MinDate { get; set; } = FirstDayOfMonth(DateTime.Today);
        public DateTime MaxDate { get; set; } = LastDayOfMonth(DateTime.Today);
        public Color HighlightedDateBackgroundColor { get; set; }
        public bool ShouldHighlightDaysOfWeekLabels { get; set; }
        public BackgroundStyle SelectionBackgroundStyle { get; set; }
        public BackgroundStyle TodayBackgroundStyle { get; set; }
        public DayOfWeek[] HighlightedDaysOfWeek { get; set; }
        public bool ShowNavigationArrows { get; set; }
        public Font MonthTitleFont { get; set; }

        public static DateTime FirstDayOfMonth(DateTime date) => new DateTime(date.Year, date.Month, 1);

        public static DateTime LastDayOfMonth(DateTime date) => FirstDayOfMonth(date).AddMonths(1).AddDays(-1);
    }

    public class ExtendedTabbedPage : TabbedPage
    {
        public static readonly BindableProperty BadgesProperty = BindableProperty.Create(
            nameof(Badges), typeof(List<string>), typeof(ExtendedTabbedPage), null);

        public ExtendedTabbedPage()
        {
            Badges = new List<string>();
        }

        public List<string> Badges
        {
            get { return (List<string>)GetValue(BadgesProperty); }
            set { SetValue(BadgesProperty, value); }
        }
    }
}
