using Xamarin.Forms;

namespace BulPlayer.Extensions
{
    /// <summary>
    /// An Image whose renderer paints it in TintColor.
    /// </summary>
    public class TintImage : Image
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(TintImage), Color.Default);

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }
    }
}
