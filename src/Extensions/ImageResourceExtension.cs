/*
 * Loads an image from a resource embedded in this assembly. The resource name is
 * BulPlayer.Images., then Source, then .png, so Source must be the bare file name with no folder
 * and no extension.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BulPlayer.Extensions
{
    /// <summary>
    /// {ext:ImageResource plus} gives the PNG embedded as Images/plus.png.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension<ImageSource>
    {
        public string Source { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            return ImageSource.FromResource("BulPlayer.Images." + Source + ".png", typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            // XAML may call the non-generic interface, so this forwards to the typed method and
            // both give the same image.
            return ProvideValue(serviceProvider);
        }
    }
}
