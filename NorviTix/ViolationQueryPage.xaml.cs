/*
 * Code-behind of the violation query form. It shows alerts from its bound view model, and on
 * "Violations" from that same view model it shows a result page bound to it. The tap handlers open
 * the city and vehicle-type pickers as modals. The back tap broadcasts "TaptoBack" from a new
 * SubscribeClass sender.
 */
using System;
using NorviTix.ViewModels;
using Xamarin.Forms;

namespace NorviTix
{
    public partial class ViolationQueryPage : ContentPage
    {
        SelectCarnotype carnotypePage;

        public ViolationQueryPage()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<ViolationQueryViewModel, string>(this, "Alert", (sender, arg) =>
            {
                if (sender == BindingContext)
                    DisplayAlert("消息", arg, "OK");
            });
            //查询结果：违章列表页替换主页的Detail
            MessagingCenter.Subscribe<ViolationQueryViewModel>(this, "Violations", async (sender) =>
            {
                if (sender != BindingContext)
                    return;
                var page = new ViolationPage() { BindingContext = sender };
                // When this page is not the Detail of a master-detail page, Parent is not a
                // MasterDetailPage and the result is pushed as a modal instead.
                var master = Parent as MasterDetailPage;
                if (master != null)
                    master.Detail = page;
                else
                    await Navigation.PushModalAsync(page);
            });
        }

        async void TaptoCity(object sender, EventArgs e)
        {
            // A new picker and province view model are created on each tap.
            await Navigation.PushModalAsync(new SelectCities() { BindingContext = new SelectProvinceViewModel() });
        }

        async void TaptoCarnotype(object sender, EventArgs e)
        {
            //SelectCarnotype 不会取消订阅 Dismiss，只建一个
            if (carnotypePage == null)
                carnotypePage = new SelectCarnotype() { BindingContext = new SelectCarnotypeViewModel() };
            await Navigation.PushModalAsync(carnotypePage);
        }

        void TaptoBack(object sender, EventArgs e)
        {
            MessagingCenter.Send(new SubscribeClass(), "TaptoBack");
        }
    }
}
