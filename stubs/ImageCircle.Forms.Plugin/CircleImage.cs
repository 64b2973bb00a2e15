// Stand-in for the Xam.Plugins.Forms.ImageCircle package (not served by any registry): the image
// control the app's XAML names; headless, a plain Image.
namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Xamarin.Forms.Image
    {
    }
}
