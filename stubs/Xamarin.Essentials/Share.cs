// Stand-in for Xamarin.Essentials' Share, whose served netstandard build throws off Android and
// iOS: the device's share sheet prints what is shared.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine("Share sheet: " + request.Title + " " + request.Uri);
            return Task.CompletedTask;
        }
    }
}
