/*
 * Plays one media URL with LibVLC and drives the on-screen overlay from a one-second timer.
 * OnAppearing builds the LibVLC instance, media and player and starts the timer, and
 * OnDisappearing stops and disposes them. Each tick updates the loading indicator and fades the
 * volume and title/time overlays once the tick counter passes its limits. For unlicensed users, a
 * tick also periodically pushes a checkout popup that stops playback while it is shown. Taps and
 * vertical pans reset the tick counter, so the overlays stay visible while the user interacts.
 */
using BulPlayer.Admob;
using LibVLCSharp.Shared;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Timers;

namespace BulPlayer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPage : ContentPage
    {
        private LibVLC _libVLC;
        private Media _media;
        private MediaPlayer _mediaPlayer;
        readonly HashSet<RendererItem> _rendererItems = new HashSet<RendererItem>();
        string MediaUrl;
        Timer timer;
        /// <summary>
        /// Seconds since the last tap or vertical pan, which AutoHide compares against its
        /// thresholds.
        /// </summary>
        int tick;
        /// <summary>
        /// Advances only while unlicensed, because the &amp;&amp; in Timer_Elapsed short-circuits
        /// before the increment when a license is present.
        /// </summary>
        int checkPaymentCount;
        /// <summary>
        /// Volume captured when a pan starts, which later PanUpdated events offset from.
        /// </summary>
        int panStartVolume;

        bool _castActive = false;
        public VideoPage(string mediaUrl, string title = "")
        {
            InitializeComponent();
            MediaUrl = mediaUrl;
            MovieTitle.Text = title;
            // The timer is only created here, and OnAppearing starts it after the player exists.
            timer = new Timer();
            timer.Interval = 1000;
            timer.Elapsed += Timer_Elapsed;
        }

        private void CheckoutPage_Disappearing(object sender, EventArgs e)
        {
            videoView.MediaPlayer.Play();
            timer.Start();
        }

        /// <summary>
        /// Stopping the timer first means no tick fires and no further popup is pushed while the
        /// checkout popup is visible. The Disappearing handler above restarts both.
        /// </summary>
        private void CheckoutPage_Appearing(object sender, EventArgs e)
        {
            timer.Stop();
            videoView.MediaPlayer.Stop();
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so every UI change below is marshalled with
        /// BeginInvokeOnMainThread.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            tick++;

            if(videoView.MediaPlayer.AudioDelay > 0)
            {
                videoView.MediaPlayer.SetAudioDelay(0);
            }

            // Time stays at or below zero until playback reports a position, so the indicator also
            // spins during startup.
            if (videoView.MediaPlayer.State == VLCState.Buffering || videoView.MediaPlayer.Time <= 0)
            {
                Device.BeginInvokeOnMainThread(() => LoadingIndicator.IsRunning = true);
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => LoadingIndicator.IsRunning = false);
            }

            Device.BeginInvokeOnMainThread(AutoHide);

            // Unlicensed users are interrupted by the subscription popup every 60 ticks.
            if (!Global.CheckLicense() && ++checkPaymentCount % 60 == 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckoutPage checkoutPage = new CheckoutPage();
                    checkoutPage.Appearing += CheckoutPage_Appearing;
                    checkoutPage.Disappearing += CheckoutPage_Disappearing;
                    Navigation.PushPopupAsync(checkoutPage);
                });
            }
        }
        private void ShowAds()
        {
            if (!Global.CheckLicense())
            {
                DependencyService.Get<IAdInterstitial>().ShowAd();
            }
        }

        private void AutoHide()
        {
            // With a one-second timer, the volume layer fades on the fourth tick after the last
            // interaction and the title and time layouts on the sixteenth. The fades are repeated
            // on each later tick.
            if (tick > 3)
            {
                ShowVolumnLayer(false);
            }

            if (tick > 15)
            {
                ShowOutline(false);
            }
        }
        private void ShowOutline(bool flag)
        {
            // Showing sets opacity at once, while hiding animates it over 250 ms.
            if (flag)
            {
                TitleLayout.Opacity = 1;
                TimeLayout.Opacity = 1;
            }
            else
            {
                TitleLayout.FadeTo(0, 250);
                TimeLayout.FadeTo(0, 250);
            }
        }

        private void ShowVolumnLayer(bool flag)
        {
            if (flag)
            {
                VolumeLayer.Opacity = 1;
            }
            else
            {
                VolumeLayer.FadeTo(0, 250);
            }

        }
     
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ShowAds();

            _libVLC = new LibVLC();
            _media = new Media(_libVLC, MediaUrl, FromType.FromLocation);

            // Hardware decoding is enabled only on Android.
            if (Device.RuntimePlatform == Device.Android)
            {
                MediaConfiguration config = new MediaConfiguration();
                config.EnableHardwareDecoding = true;
                _media.AddOption(config);
            }

            // The player is bound to the view before Play so the video renders into it.
            _mediaPlayer = new MediaPlayer(_media);
            videoView.MediaPlayer = _mediaPlayer;

            videoView.MediaPlayer.Play();
            timer.Start();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            timer.Stop();
            videoView.MediaPlayer.Stop();
            // OnAppearing creates a new LibVLC, Media and MediaPlayer each time, so these are
            // released here.
            videoView.MediaPlayer = null;
            // These are disposed in reverse order of creation, since the player uses the media and
            // both use the LibVLC instance.
            _mediaPlayer.Dispose();
            _media.Dispose();
            _libVLC.Dispose();
        }
        private void ActionSignal(object sender, EventArgs e)
        {
            tick = 0;
            ShowOutline(true);
        }
        private void PlayAndPause(object sender, EventArgs e)
        {
            // MediaPlayer resolves to the view's current player, which OnAppearing sets.
            if (MediaPlayer.IsPlaying)
            {
                MediaPlayer.Pause();
            }
            else
            {
                MediaPlayer.Play();
            }
        }

        private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            var x = e.TotalX;
            var y = e.TotalY;

            if (e.StatusType == GestureStatus.Started)
            {
                panStartVolume = videoView.MediaPlayer.Volume;
            }

            // Pans that move more horizontally than vertically are ignored, so only mostly
            // vertical drags change the volume.
            if (Math.Abs(y) > Math.Abs(x))
            {
                tick = 0;
                ShowVolumnLayer(true);
                // TotalY is measured from where the pan began, so it is added to the volume the pan
                // began with, and each 50 units of drag moves the volume by 1. Dragging up gives a
                // negative y, so 150 units up turns a volume of 40 into 43. The int cast truncates,
                // so drags shorter than 50 units change nothing.
                var vol = (int)(-y / 50) + panStartVolume;
                // The volume is clamped to 0 to 100. A drag of 300 units up from 90 gives 96,
                // while from 98 it gives 100 rather than 104.
                vol = vol >= 100 ? 100 : vol;
                vol = vol <= 0 ? 0 : vol;

                videoView.MediaPlayer.Volume = vol;

                // The progress bar takes values from 0 to 1, so a volume of 43 shows as 0.43.
                VolumnProgress.Progress = vol / (double)100;
            }
        }

        MediaPlayer MediaPlayer => videoView.MediaPlayer;

        private void CastButton_Tapped(object sender, EventArgs e)
        {
            // The tint is chosen from the state before the toggle below, so the first tap applies
            // the first color and marks casting active.
            if(!_castActive)
            {
                castButton.TintColor = Color.FromHex("#CCD00083");
            }
            else
            {
                castButton.TintColor = Color.FromHex("#D1FFFFFF");
            }
            _castActive = !_castActive;
        }

        void DiscoverChromecasts()
        {

        }

        void StartCasting()
        {

        }
    }
}
