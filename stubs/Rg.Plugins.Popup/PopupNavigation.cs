// Stand-in for Rg.Plugins.Popup (not served here): the one popup stack, which the platform shows
// above the navigation stack; Pushed and Popped tell the platform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public event Action<PopupPage> Pushed;
        public event Action<PopupPage> Popped;

        public Task PushAsync(PopupPage page)
        {
            page.Parent = Application.Current;
            _stack.Add(page);
            Pushed?.Invoke(page);
            return Task.CompletedTask;
        }

        public Task PopAsync()
        {
            // An empty stack pops nothing here; the real library throws instead.
            PopupPage page = _stack.LastOrDefault();
            if (page != null)
            {
                _stack.Remove(page);
                Popped?.Invoke(page);
            }
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page)
        {
            return Services.PopupNavigation.Instance.PushAsync(page);
        }

        public static Task PopPopupAsync(this INavigation navigation)
        {
            return Services.PopupNavigation.Instance.PopAsync();
        }
    }
}
