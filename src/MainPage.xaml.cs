/*
 * Main list page that shows the stored playlists from Global.DbHelper and routes taps to channel
 * or video pages. RefreshPlaylist rebuilds the list from GetAllPlaylist. It runs once after
 * construction and again after each delete. Context-menu items share, favorite or delete the
 * Playlist bound to the tapped menu item. Popups for adding a URL and checking out are opened with
 * the Rg.Plugins.Popup navigation extensions.
 */
using BulPlayer.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BulPlayer
{
    [DesignTimeVisible(true)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Replaced with a new collection on each refresh and rebound to the list, not edited in
        /// place.
        /// </summary>
        ObservableCollection<Playlist> Playlists = new ObservableCollection<Playlist>();

        public MainPage()
        {
            InitializeComponent();
            // Publishes this page instance through Global.Home.
            Global.Home = this;
            // The first load is handed from a Task.Factory task to the main thread, which owns the
            // controls, so it runs after the constructor rather than in it.
            Task.Factory.StartNew(() =>
            {
                Device.BeginInvokeOnMainThread(RefreshPlaylist);
            });
        }

        private void PlusButton_Clicked(object sender, EventArgs e)
        {
            AddUrlPage popupPage = new AddUrlPage();
            Navigation.PushPopupAsync(popupPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Shows only the progress indicator while loading. Afterwards it shows the empty-state
        /// view when no playlists came back, and the list otherwise. This work runs synchronously
        /// on the calling thread.
        /// </summary>
        public void RefreshPlaylist()
        {
            NoPlaylist.IsVisible = false;
            lvPlaylist.IsVisible = false;
            Progressing.IsVisible = true;

            List<Playlist> plst = Global.DbHelper.GetAllPlaylist();
            Playlists = new ObservableCollection<Playlist>(plst);
            lvPlaylist.ItemsSource = Playlists;
            if (Playlists.Count == 0)
            {
                NoPlaylist.IsVisible = true;
            }
            else
            {
                lvPlaylist.IsVisible = true;
            }
            Progressing.IsVisible = false;
        }

        private void LvPlaylist_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Playlist item = e.Item as Playlist;
            // Only a non-playable "json" playlist opens the channel browser. Every other item is
            // handed to the video page by its BaseUrl.
            if (!item.CanPlay && item.Type == "json")
            {
                Navigation.PushAsync(new ChannelPage(item.BaseUrl, item.Title));
            }
            else
            {
                Navigation.PushAsync(new VideoPage(item.BaseUrl, item.Title));
            }
        }

        private async void ShareMenuItem_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            var viewmodel = (Playlist)mi.BindingContext;
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = viewmodel.BaseUrl,
                Title = viewmodel.Title
            });
        }

        private void LikeMenuItem_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            var viewmodel = (Playlist)mi.BindingContext;
            // The list is not refreshed and the returned success flag is ignored. The favorite
            // state is only changed in storage.
            Global.DbHelper.UpdateFavoritePlaylist(viewmodel.BaseUrl, true);
        }

        private async void DeleteMenuItem_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            var viewmodel = (Playlist)mi.BindingContext;

            bool answer = await DisplayAlert("Delete", "Do you really remove this playlist?", "Yes", "No");
            if (answer)
            {
                // Deletion uses both BaseUrl and Type. The list is then reloaded from storage, so
                // removed rows disappear from view.
                Global.DbHelper.RemovePlaylist(viewmodel.BaseUrl, viewmodel.Type);
                RefreshPlaylist();
            }
        }

        private void PurchaseBtn_Clicked(object sender, EventArgs e)
        {
            Navigation.PushPopupAsync(new CheckoutPage());
        }
    }
}
