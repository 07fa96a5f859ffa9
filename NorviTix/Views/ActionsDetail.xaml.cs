/*
 * Trip detail page bound to one XingChengViewModel: the back tap closes this modal, and the map
 * tap opens a NativeTrace modal that carries the trip's id.
 */
using System;
using NorviTix.ViewModels;
using Xamarin.Forms;

namespace NorviTix.Views
{
    public partial class ActionsDetail : ContentPage
    {
        /// <summary>
        /// Kept so the trip id can be read when the map is tapped.
        /// </summary>
        XingChengViewModel item;

        public ActionsDetail(XingChengViewModel item)
        {
            InitializeComponent();
            this.item = item;
            BindingContext = item;
        }

        async void TaptoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        //原生百度地图画行程轨迹（Android: TraceActivity）
        async void TaptoMap(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NativeTrace() { xingchengid = item.xingchengid });
        }
    }
}
