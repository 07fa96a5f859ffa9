/*
 * Hosts the shared Xamarin.Forms App in a plain Forms activity. Forms is initialized with this
 * activity before LoadApplication, because the App and its pages need Forms to be set up first.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace NorviTix.Droid
{
    [Activity(Label = "FormsActivity")]
    public class FormsActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }


    }
}
