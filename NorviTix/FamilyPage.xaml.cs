/*
 * Edits one family contact on a modal page. The constructor fills the nickname and two mobile
 * fields from a FamilyViewModel. Save checks the numbers and sends an insert or update request,
 * and delete sends a delete request for a record that already exists. Both treat a response body
 * of exactly "1" as success, then send "Reload" so the list view model fetches again, and close
 * the modal. Delete and back run only when the tap lock is acquired, while save disables its
 * button for the length of its run.
 */
using System;
using Xamarin.Forms;
using System.Text.RegularExpressions;
using System.Net.Http;
using ModernHttpClient;

namespace NorviTix
{
    public partial class FamilyPage : ContentPage,ITapLock
    {
        NorviTix.ViewModels.FamilyViewModel family;
        public TapLockVars TapLockVars { get; set; }

        public FamilyPage(NorviTix.ViewModels.FamilyViewModel item)
        {
            InitializeComponent();

            // A record with no kinid is new and has nothing on the server to delete, so the delete
            // label is hidden.
            if (string.IsNullOrEmpty(item.kinid))
            {
                LabelDelete.IsVisible = false;
            }
            family = item;
            nickname.Text = item.nickname;
            mobil1.Text = item.mobil1;
            mobil2.Text = item.mobil2;
        }

        async void ClicktoSave(object sender, EventArgs e)
        {

                btnSave.IsEnabled = false;

                // Accepts exactly eleven digits: "13800000000" passes, while ten digits or a
                // leading "+86" fail. An empty field skips the check, so either number may be left
                // blank.
                string pattern = @"^\d{11}$";
                var reg = new Regex(pattern);

                if (!string.IsNullOrEmpty(mobil1.Text))
                {
                    if (!reg.IsMatch(mobil1.Text))
                    {
                        mobil1.Focus();
                        await DisplayAlert("警告", "第一个手机号码校验失败,请您再重新检查一次!", "OK");
                        // Each early return turns the save button back on, since it was disabled
                        // at the start of the handler.
                        btnSave.IsEnabled = true;
                        return;
                    }
                }
                if (!string.IsNullOrEmpty(mobil2.Text) && !reg.IsMatch(mobil2.Text))
                {
                    mobil2.Focus();
                    await DisplayAlert("警告", "第二个手机号码校验失败,请您再重新检查一次!", "OK");
                    btnSave.IsEnabled = true;
                    return;
                }

                try
                {

                    using var client = new HttpClient(new NativeMessageHandler());
                    client.BaseAddress = new Uri("http://open.service.example/");
                    var method = string.Empty;

                    // An empty kinid selects insert, and any other value selects update for that
                    // kinid. Both requests share the rest of the query string.
                    if (string.IsNullOrEmpty(family.kinid))
                    {
                        method = "&method=pinganfamilyi";
                    }
                    else
                    {
                        method = "&method=pinganfamilyu&kinid=" + family.kinid;
                    }

                    // The nickname is escaped, with null sent as an empty string, and the user id
                    // is read from the application properties under USER_ID.
                    var response = await client.GetAsync("v1.ashx?key=" + CommonClass.openApikey + method + "&userid=" + Application.Current.Properties["USER_ID"] + "&nickname=" + Uri.EscapeDataString(nickname.Text ?? string.Empty)
                        + "&mobil1=" + mobil1.Text + "&mobil2=" + mobil2.Text);
                    string jsonStr = response.Content.ReadAsStringAsync().Result;
                    if (jsonStr == "1")
                    {
                        await DisplayAlert("消息", "保存成功", "OK");
                        // The sender type FamilyPage matches the subscription in
                        // FamilyListViewModel, which then reloads the list.
                        MessagingCenter.Send(this, "Reload");
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        await DisplayAlert("消息", "保存失败", "OK");
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("消息", "保存失败", "OK");
                }
                // Reached after success, failure or an exception. On success the page has already
                // been popped by this point.
                btnSave.IsEnabled = true;


        }

        async void TaptoDelete(object sender, EventArgs e)
        {

            if (this.AcquireTapLock())
            {
                try
                {
                    using var client = new HttpClient(new NativeMessageHandler());
                    client.BaseAddress = new Uri("http://open.service.example/");

                    // With an empty kinid no request is made, and the page stays open with no
                    // message.
                    if (!string.IsNullOrEmpty(family.kinid))
                    {
                        var response = await client.GetAsync("v1.ashx?key=" + CommonClass.openApikey + "&method=pinganfamilyd&kinid=" + family.kinid + "&userid=" + Application.Current.Properties["USER_ID"]);
                        string jsonStr = response.Content.ReadAsStringAsync().Result;

                        if(jsonStr=="1"){

                            await DisplayAlert("消息", "删除成功", "OK");
                            MessagingCenter.Send(this, "Reload");
                            await Navigation.PopModalAsync();
                        }
                        else{

                            await DisplayAlert("消息", "删除失败", "OK");
                        }

                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("消息", "删除失败", "OK");
                }
            }
        }


        async void TaptoBack(object sender, EventArgs e)
        {
            // The modal is popped only when AcquireTapLock returns true.
            if (this.AcquireTapLock())
            {
                await Navigation.PopModalAsync();
            }
        }
    }
}
