/*
 * Starts the app with MainPage inside a NavigationPage so that other pages can be pushed onto it.
 * The start, sleep and resume hooks do nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BulPlayer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage( new MainPage());
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
