using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using CalvaNo.Services.Interfaces;
using Xamarin.Essentials;

namespace CalvaNo.Droid.Services
{
    /// <summary>
    /// Profile and announcement pictures: the photo is picked from the phone's gallery and sent
    /// resized, as JPEG.
    /// </summary>
    public class ImageHandler : IImageHandler
    {
        /// <summary>
        /// The picked photo, or null when the user cancels the picker.
        /// </summary>
        public async Task<Stream> GetImageStreamAsync()
        {
            var photo = await MediaPicker.PickPhotoAsync();
            return photo == null ? null : await photo.OpenReadAsync();
        }

        /// <summary>
        /// A width or height not given keeps the picture's own.
        /// </summary>
        public byte[] ResizeImage(byte[] imageData, float? width, float? height)
        {
            using (var original = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length))
            using (var resized = Bitmap.CreateScaledBitmap(original, (int)(width ?? original.Width), (int)(height ?? original.Height), true))
            using (var jpeg = new MemoryStream())
            {
                resized.Compress(Bitmap.CompressFormat.Jpeg, 90, jpeg);
                return jpeg.ToArray();
            }
        }
    }
}
