/*
 * Page with no logic of its own. The caller sets xingchengid after construction, so it is still
 * null inside the constructor.
 */
using Xamarin.Forms;

namespace NorviTix.Views
{
    //行程轨迹，由 Android 的 TraceActivity 渲染
    public partial class NativeTrace : ContentPage
    {
        public NativeTrace()
        {
            InitializeComponent();
        }

        public string xingchengid { get; set; }
    }
}
