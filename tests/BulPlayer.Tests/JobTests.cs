/*
 * Runs the app's jobs the way a user does, through the text screens of the phone in the Device
 * project. Each fact starts the app with given stored sources and sends commands: tap, tap2, type,
 * row, menu, pan, wait, answer and back. It then checks the screen that comes back, the printed
 * output, and what is left in the store, the preferences or the media player. Touchable entries
 * are numbered in screen order, so "tap 2" touches the [2] entry of the last screen.
 */
using System;
using LibVLCSharp.Forms.Shared;
using LibVLCSharp.Shared;
using PayPal.Forms;
using PayPal.Forms.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static BulPlayer.Tests.TestPhone;

namespace BulPlayer.Tests
{
    /// <summary>
    /// Each job as a user runs it on the stand-in device, through the app's own pages.
    /// </summary>
    public class JobTests
    {
        static string Url(string path) => "http://" + Host + path;

        /// <summary>
        /// The player is read from the page on top, because the screen text shows only its state,
        /// time and volume.
        /// </summary>
        static VideoView Video() => ((NavigationPage)Application.Current.MainPage).CurrentPage.FindByName<VideoView>("videoView");

        [Fact]
        public void StartShowsTheStoredSourcesOrTheEmptyText()
        {
            string screen = Start();
            Assert.Contains("You have no media source.", screen);
            // With no rows, the second target is a tappable TintImage; the other facts tap it to
            // open AddUrlPage.
            Assert.Contains("[2] TintImage: tap", screen);

            screen = Start((Url("/movies/clip.mp4"), "mp4", "clip.mp4"));
            // A row prints its labels joined by " / ": type, title, then url.
            Assert.Contains("row 0: mp4 / clip.mp4 / " + Url("/movies/clip.mp4"), screen);
            Assert.DoesNotContain("You have no media source.", screen);
        }

        [Fact]
        public void AddSourceTypesItFromTheUrlAndReloadsTheList()
        {
            Start();
            Run("tap 2");
            Run("type 1 " + Host + "/movies/clip.mp4");
            string screen = Run("tap 2");
            Assert.StartsWith("== MainPage", screen);
            // The type and the title are taken from the url: clip.mp4 gives mp4, and /live gives
            // stream with the title live.
            Assert.Contains("row 0: mp4 / clip.mp4 / " + Url("/movies/clip.mp4"), screen);

            // With rows on screen, the add image is target 3.
            Run("tap 3");
            Run("type 1 " + Url("/live"));
            Assert.Contains("row 1: stream / live / " + Url("/live"), Run("tap 2"));

            Run("tap 3");
            Run("type 1 " + Url("/slow/list.json"));
            // The slow playlist is still loading when the screen prints, so the spinner runs and
            // the row shows only on a later screen.
            Assert.Contains("Spinner: running", Run("tap 2"));
            Assert.Contains("row 2: json / News / " + Url("/slow/list.json"), WaitFor("row 2:"));
        }

        [Fact]
        public void AddSourceRefusesWhatItCannotAdd()
        {
            Start();
            Run("tap 2");
            Assert.StartsWith("== AddUrlPage", Run("tap 2"));

            // A JSON array and a missing file end in the same alert, and answering it leaves
            // AddUrlPage on top.
            foreach (string path in new[] { "/array.json", "/missing.json" })
            {
                Run("type 1 " + Url(path));
                Run("tap 2");
                Assert.Contains("Can not find playlist. [OK]", WaitFor("Can not find playlist."));
                Assert.StartsWith("== AddUrlPage", Run("answer OK"));
            }

            Run("type 1 http://bad url");
            Assert.Contains("Wrong url! [Ok]", Run("tap 2"));
            Run("answer Ok");
            Assert.Contains("You have no media source.", Run("back"));
        }

        [Fact]
        public void OpenSourceShowsChannelsOrPlays()
        {
            Start((Url("/slow/list.json"), "json", "News"), (Url("/empty.json"), "json", "Empty"), (Url("/movies/clip.wav"), "wav", "clip.wav"));
            // row 2 0 taps row 0 of target 2, the home list; the playlist is still loading, so no
            // channel row shows yet.
            string screen = Run("row 2 0");
            Assert.StartsWith("== ChannelPage", screen);
            Assert.DoesNotContain("row 0", screen);
            Assert.Contains("row 0: One", WaitFor("row 0: One"));

            screen = Run("row 1 0");
            Assert.StartsWith("== VideoPage", screen);
            Assert.Contains("One", screen);
            // Channel One's url is expected as the Mrl of the media being played.
            Assert.Equal(Url("/movies/clip.wav"), Video().MediaPlayer.Media.Mrl);
            Assert.StartsWith("== ChannelPage", Run("back"));
            Run("back");

            screen = Run("row 2 1");
            Assert.StartsWith("== ChannelPage", screen);
            Assert.DoesNotContain("row 0", screen);
            Run("back");

            // A wav source goes straight to VideoPage, with no channel list.
            Assert.StartsWith("== VideoPage", Run("row 2 2"));
            Run("back");
        }

        [Fact]
        public void PlayShowsTheAdAndAnswersGesturesUntilTheSubscriptionInterrupts()
        {
            Start((Url("/movies/clip.wav"), "wav", "clip.wav"));
            string screen = Run("row 2 0");
            Assert.Contains("Interstitial ad shown", Printed());
            Assert.Contains("Spinner: running", screen);
            Assert.Contains("Spinner: stopped", WaitFor("Spinner: stopped"));

            Assert.Contains("clip.wav", Run("tap 1"));
            // After 17 seconds with no touch, the title is hidden, and a single tap brings it
            // back.
            Assert.DoesNotContain("clip.wav", Run("wait 17"));
            Assert.Contains("clip.wav", Run("tap 1"));

            // Each double tap toggles between paused and playing.
            Assert.Contains("Video: Paused", Run("tap2 1"));
            Assert.Contains("Video: Playing", Run("tap2 1"));

            // The pan of 0 by 150 reaches the page in three steps of 50, and it is expected to
            // leave volume 97 and progress 0.97.
            screen = Run("pan 1 0 150");
            Assert.Contains("volume 97", screen);
            Assert.Contains("Progress: 0.97", screen);

            VideoView video = Video();
            Assert.Contains("SUBSCRIPTION", WaitFor("SUBSCRIPTION"));
            // After a while the subscription page covers playback and the player is stopped; back
            // resumes it.
            Assert.Equal(VLCState.Stopped, video.MediaPlayer.State);
            Assert.Contains("Video: Playing", Run("back"));

            MediaPlayer player = video.MediaPlayer;
            Assert.StartsWith("== MainPage", Run("back"));
            // Leaving VideoPage is expected to clear the view's player and free its native handle.
            Assert.Null(video.MediaPlayer);
            Assert.Equal(IntPtr.Zero, player.NativeReference);
        }

        [Fact]
        public void ShareLikeAndDeleteActOnTheirRow()
        {
            Start((Url("/list.json"), "json", "News"), (Url("/list.json"), "json", "News"), (Url("/movies/clip.mp4"), "mp4", "clip.mp4"));
            Run("menu 2 0 Share");
            // The Share action of row 0 prints the row's title and url.
            Assert.Contains("News " + Url("/list.json"), Printed());

            Run("menu 2 2 Like");
            Assert.True(new UrlDbHelper().GetPlaylist(Url("/movies/clip.mp4"), "mp4").IsFavorite);

            Assert.Contains("Do you really remove this playlist? [Yes] [No]", Run("menu 2 0 Delete"));
            // Delete asks first, and No keeps all three rows.
            Assert.Contains("row 2: mp4", Run("answer No"));

            Run("menu 2 0 Delete");
            string screen = Run("answer Yes");
            // One Yes removes both rows of the duplicated url, so only the mp4 row is left.
            Assert.Contains("row 0: mp4", screen);
            Assert.DoesNotContain("row 1", screen);

            Run("menu 2 0 Delete");
            Assert.Contains("You have no media source.", Run("answer Yes"));
        }

        [Fact]
        public void PurchaseFailsWithoutBillingAndLicensesOnSuccess()
        {
            Start((Url("/movies/clip.wav"), "wav", "clip.wav"));
            // Target 1 of the home screen opens the checkout page; the PayPal manager answers
            // Error until SetAnswer changes it.
            Assert.Contains("SUBSCRIPTION", Run("tap 1"));
            Assert.Contains("Purchase Failed\": No billing service", Run("tap 1"));
            Assert.StartsWith("== CheckoutPage", Run("answer OK"));

            CrossPayPalManager.Current.SetAnswer(PayPalStatus.Successful);
            try
            {
                Assert.Contains("Purchase Success", Run("tap 1"));
                Assert.StartsWith("== MainPage", Run("answer OK"));
                // A successful purchase stores expire_time about a month ahead; the range allows
                // 27 to 32 days.
                Assert.InRange(Preferences.Get("expire_time", DateTime.MinValue), DateTime.Now.AddDays(27), DateTime.Now.AddDays(32));

                Printed();
                Run("row 2 0");
                // With the licence in place, opening a source shows no interstitial.
                Assert.DoesNotContain("Interstitial", Printed());
                Run("back");
            }
            finally
            {
                // CrossPayPalManager.Current is shared by every fact, so its answer is put back
                // even when an assertion fails.
                CrossPayPalManager.Current.SetAnswer(PayPalStatus.Error);
            }
        }
    }
}
