// The stand-in phone: gives Xamarin.Forms a main thread, starts the app, sends each page that comes
// on screen IsPlatformEnabled and Appearing/Disappearing, prints the page on top as text and takes
// typed touches. Popups are overlays: the page under one gets no Appearing/Disappearing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BulPlayer;
using BulPlayer.Admob;
using LibVLCSharp.Forms.Shared;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInDevice
{
    public static class Phone
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static Thread _main;
        static NavigationPage _navigation;
        static Page _shown;
        static volatile AlertArguments _alert;
        static readonly List<Element> Targets = new List<Element>();

        public static bool OnMainThread => Thread.CurrentThread == _main;

        public static void Post(Action action) => Queue.Add(action);

        /// <summary>
        /// Starts the app anew and returns its first screen.
        /// </summary>
        public static string Start()
        {
            if (_main == null)
            {
                _main = new Thread(Loop) { IsBackground = true };
                _main.Start();
                Invoke(() =>
                {
                    Xamarin.Forms.Device.PlatformServices = new PlatformServices();
                    DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                    DependencyService.Register<IAdInterstitial, Interstitial>();
                    MessagingCenter.Subscribe<Page, AlertArguments>(Queue, Page.AlertSignalName, (page, alert) => _alert = alert);
                    PopupNavigation.Instance.Pushed += Show;
                    PopupNavigation.Instance.Popped += page => page.SendDisappearing();
                    return 0;
                });
            }
            Invoke(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    PopupNavigation.Instance.PopAsync();
                }
                _alert = null;
                _navigation = (NavigationPage)new App().MainPage;
                _navigation.Pushed += (sender, e) => { _shown.SendDisappearing(); Show(e.Page); };
                _navigation.Popped += (sender, e) => { e.Page.SendDisappearing(); Show(_navigation.CurrentPage); };
                _navigation.IsPlatformEnabled = true;
                Show(_navigation.CurrentPage);
                return 0;
            });
            return Settle();
        }

        /// <summary>
        /// Runs one command and returns the screen after it.
        /// </summary>
        public static string Run(string command)
        {
            string[] words = command.Trim().Split(' ');
            string rest(int from) => string.Join(" ", words.Skip(from));
            try
            {
                switch (words[0])
                {
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                        break;
                    case "answer":
                        AlertArguments alert = _alert;
                        _alert = null;
                        alert.SetResult(rest(1) == alert.Accept);
                        break;
                    default:
                        Invoke(() => { Touch(words, rest(words[0] == "menu" ? 3 : 2)); return 0; });
                        break;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Can't do \"" + command + "\": " + e.Message);
            }
            return Settle();
        }

        static void Touch(string[] words, string text)
        {
            Element target = words.Length > 1 && words[0] != "back" ? Targets[int.Parse(words[1]) - 1] : null;
            switch (words[0])
            {
                case "tap":
                case "tap2":
                    if (target is Button button)
                    {
                        button.SendClicked();
                        break;
                    }
                    int taps = words[0] == "tap" ? 1 : 2;
                    ((View)target).GestureRecognizers.OfType<TapGestureRecognizer>()
                        .First(g => g.NumberOfTapsRequired == taps).SendTapped((View)target);
                    break;
                case "type":
                    ((Entry)target).Text = text;
                    break;
                case "pan":
                    IPanGestureController pan = ((View)target).GestureRecognizers.OfType<PanGestureRecognizer>().First();
                    double x = double.Parse(words[2], CultureInfo.InvariantCulture), y = double.Parse(words[3], CultureInfo.InvariantCulture);
                    pan.SendPanStarted(target, 1);
                    // As a moving finger does, the pan reports its total so far three times.
                    for (int step = 1; step <= 3; step++)
                    {
                        pan.SendPan(target, x * step / 3, y * step / 3, 1);
                    }
                    pan.SendPanCompleted(target, 1);
                    break;
                case "row":
                    var list = (ListView)target;
                    list.NotifyRowTapped(int.Parse(words[2]), list.TemplatedItems[int.Parse(words[2])]);
                    break;
                case "menu":
                    Cell cell = ((ListView)target).TemplatedItems[int.Parse(words[2])];
                    ((IMenuItemController)cell.ContextActions.First(m => m.Text == text)).Activate();
                    break;
                case "back":
                    Page popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                    if (popup != null)
                    {
                        if (!popup.SendBackButtonPressed())
                        {
                            PopupNavigation.Instance.PopAsync();
                        }
                    }
                    else
                    {
                        _navigation.SendBackButtonPressed();
                    }
                    break;
                default:
                    throw new ArgumentException("unknown command");
            }
        }

        static void Show(Page page)
        {
            // No renderer runs here, so views are marked as rendered by hand, where a phone's
            // platform sets IsPlatformEnabled when it creates a renderer.
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            if (page.Parent == _navigation)
            {
                _shown = page;
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (Action action in Queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An exception from the app's main-thread work is only printed here and the
                    // loop goes on, whereas on a phone an unhandled exception there ends the app.
                    Console.Error.WriteLine("The app threw: " + e);
                }
            }
        }

        static T Invoke<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Lets the app's background work and the main thread's queue run, then prints the screen.
        /// </summary>
        static string Settle()
        {
            // A fixed half-second pause stands in for a phone's continuous drawing, so work that
            // finishes later shows only on a later screen.
            Thread.Sleep(500);
            return Invoke(Screen);
        }

        static string Screen()
        {
            Targets.Clear();
            Page top = PopupNavigation.Instance.PopupStack.LastOrDefault() ?? _navigation.CurrentPage;
            var screen = new StringBuilder("== " + top.GetType().Name + Environment.NewLine);
            Print(top, screen);
            AlertArguments alert = _alert;
            if (alert != null)
            {
                screen.AppendLine("Alert \"" + alert.Title + "\": " + alert.Message + " [" + string.Join("] [", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)) + "]");
            }
            return screen.ToString();
        }

        static void Print(Element element, StringBuilder screen)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0))
            {
                return;
            }
            void Line(string text, bool touchable = false)
            {
                if (touchable)
                {
                    Targets.Add(element);
                }
                screen.AppendLine((touchable ? "[" + Targets.Count + "] " : "    ") + text);
            }
            switch (element)
            {
                case Label label:
                    string text = label.FormattedText == null ? label.Text : string.Join(" ", label.FormattedText.Spans.Select(s => s.Text));
                    if (!string.IsNullOrEmpty(text))
                    {
                        Line(text);
                    }
                    break;
                case Entry entry:
                    Line("Entry: " + entry.Text, true);
                    break;
                case Button button:
                    Line("Button: " + button.Text, true);
                    break;
                case ActivityIndicator indicator:
                    Line("Spinner: " + (indicator.IsRunning ? "running" : "stopped"));
                    break;
                case ProgressBar progress:
                    Line("Progress: " + progress.Progress.ToString("0.##", CultureInfo.InvariantCulture));
                    break;
                case VideoView video:
                    LibVLCSharp.Shared.MediaPlayer player = video.MediaPlayer;
                    Line(player == null ? "Video: no player" : "Video: " + player.State + ", " + player.Time + " ms, volume " + player.Volume);
                    break;
                case ListView list:
                    Line("List:", true);
                    for (int i = 0; i < list.TemplatedItems.Count; i++)
                    {
                        screen.AppendLine("      row " + i + ": " + string.Join(" / ", Labels(((ViewCell)list.TemplatedItems[i]).View)));
                    }
                    return;
            }
            if (element is View view && view.GestureRecognizers.Count > 0)
            {
                Line(view.GetType().Name + ": " + string.Join(", ", view.GestureRecognizers.Select(g =>
                    g is TapGestureRecognizer tap ? (tap.NumberOfTapsRequired == 1 ? "tap" : "tap2") : "pan")), view.IsEnabled);
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                Print(child, screen);
            }
        }

        static IEnumerable<string> Labels(Element element)
        {
            return element is Label label ? new[] { label.Text } : ((IElementController)element).LogicalChildren.SelectMany(Labels);
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
        }
    }
}
