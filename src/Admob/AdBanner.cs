using Xamarin.Forms;

namespace BulPlayer.Admob
{
    /// <summary>
    /// The place of a banner ad; the platform's renderer fills it.
    /// </summary>
    public class AdBanner : View
    {
        public enum Sizes { Standardbanner }

        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(Sizes), typeof(AdBanner), Sizes.Standardbanner);

        public Sizes Size
        {
            get { return (Sizes)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
    }
}
