using BulPlayer.Models;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BulPlayer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChannelPage : ContentPage
    {
        /// <summary>
        /// Lists the channels of the JSON playlist at url once they are fetched off the main thread;
        /// an unreadable playlist lists none.
        /// </summary>
        public ChannelPage(string url, string title)
        {
            InitializeComponent();
            PlaylistTitle.Text = title;
            LoadChannels(url);
        }

        private async void LoadChannels(string url)
        {
            lvChannel.ItemsSource = await Task.Run(() => Global.GetChannelsFromUrl(url));
        }

        private void LvChannel_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Channel channel = e.Item as Channel;
            Navigation.PushAsync(new VideoPage(channel.Uri, channel.Title));
        }
    }
}
