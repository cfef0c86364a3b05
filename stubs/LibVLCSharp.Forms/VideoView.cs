// Stand-in for LibVLCSharp.Forms (not served here): the view that holds the MediaPlayer. Its
// renderer would draw the video; the player itself is LibVLCSharp's.
using LibVLCSharp.Shared;
using Xamarin.Forms;

namespace LibVLCSharp.Forms.Shared
{
    public class VideoView : View
    {
        public static readonly BindableProperty MediaPlayerProperty =
            BindableProperty.Create(nameof(MediaPlayer), typeof(MediaPlayer), typeof(VideoView));

        public MediaPlayer MediaPlayer
        {
            get { return (MediaPlayer)GetValue(MediaPlayerProperty); }
            set { SetValue(MediaPlayerProperty, value); }
        }
    }
}
