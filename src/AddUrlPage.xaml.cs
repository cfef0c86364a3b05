/*
 * Shows a popup where the user types a URL and saves it as a playlist. The URL is normalized and a
 * type and name are taken from its path. The playlist is stored through Global.DbHelper, then the
 * popup closes and Global.Home reloads its list. For JSON URLs the document is fetched off the UI
 * thread, and a non-empty "title" replaces the file name.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace BulPlayer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddUrlPage : PopupPage
    {
        public AddUrlPage()
        {
            InitializeComponent();

            // Puts the caret after any text the entry starts with.
            entryUrl.CursorPosition = entryUrl.Text.Length;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }        

        private async void GetButton_Clicked(object sender, EventArgs e)
        {
            string url = entryUrl.Text.Trim();

            if(string.IsNullOrEmpty(url) || url.EndsWith("://"))
            {
                entryUrl.Focus();
                return;
            }

            if(!url.Contains("://"))
            {
                url = "http://" + url;
            }

            Progress.IsVisible = true;

            if(!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                await DisplayAlert("Error", "Wrong url!", "Ok");
            }
            else
            {
                // Only the path is used, so a query string is ignored: "/list/a.M3U?x=1" gives
                // type ".M3U", which becomes "m3u", and name "a.M3U".
                string type = System.IO.Path.GetExtension(uri.AbsolutePath);
                string name = System.IO.Path.GetFileName(uri.AbsolutePath);


                if (string.IsNullOrEmpty(type))
                {
                    type = "stream";
                }

                type = type.Replace(".", "").ToLower();

                if (type == "json")
                {
                    var response = await Task.Run(() => Global.GetJson(url)) as JObject;

                    // A null result or a non-object JSON value counts as a missing playlist. The
                    // spinner is hidden here because this return skips the final hide.
                    if (response == null)
                    {
                        await DisplayAlert("Error", "Can not find playlist.", "OK");
                        Progress.IsVisible = false;
                        return;
                    }

                    string title = response["title"]?.ToString();

                    if (!string.IsNullOrEmpty(title))
                    {
                        name = title;
                    }
                }

                
                Global.DbHelper.AddPlaylist(url, type, name);
                // The popup closes before the home list is refreshed.
                await Navigation.PopPopupAsync();

                Global.Home.RefreshPlaylist();
            }

            Progress.IsVisible = false;
        } 

    }
}
