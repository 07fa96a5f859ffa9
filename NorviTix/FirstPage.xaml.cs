/*
 * Code-behind for a page whose calendar handler opens a CalendarPage on the navigation stack.
 */
using System;
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace NorviTix
{
    /// <summary>
    /// 今日
    /// </summary>
    public partial class FirstPage : ContentPage
    {
        public FirstPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 日历
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClicktoCalendar(object sender, EventArgs e)
        {
            // A new page is created on every tap, and the push is not awaited.
            Navigation.PushAsync(new CalendarPage());
        }
    }
}
