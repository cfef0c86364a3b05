// Stand-in for a phone's Xamarin.Forms platform: its main thread, timers, ticker and resources.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BulPlayer.Admob;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInDevice
{
    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.OnMainThread;

        public string RuntimePlatform => Xamarin.Forms.Device.GTK;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }
        }

        /// <summary>
        /// Every named font size is 14 here, whereas a real platform returns a different size for
        /// each NamedSize.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the stand-in device");

        public void OpenUriAction(Uri uri) => Console.WriteLine("Open: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.Post(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every view measures 0 by 0 here, where a real renderer measures its content.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>
    /// A text screen shows no frames between two, so animations are off and end at once.
    /// </summary>
    class PhoneTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer() { }

        protected override void DisableTimer() { }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Stand-in for the ad network's interstitial.
    /// </summary>
    class Interstitial : IAdInterstitial
    {
        public void ShowAd() => Console.WriteLine("Interstitial ad shown");
    }
}
