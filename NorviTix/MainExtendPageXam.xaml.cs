/*
 * Code-behind for an XLabs extended tabbed page. Besides loading its XAML, it only has a helper
 * that clears Badges and ignores its page argument.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;

namespace NorviTix
{
    public partial class MainExtendPageXam : ExtendedTabbedPage
    {
        public MainExtendPageXam()
        {
            InitializeComponent();
        }

        void ClearBadges(WelcomePage page)
        {
            Badges.Clear();
        }
    }
}
