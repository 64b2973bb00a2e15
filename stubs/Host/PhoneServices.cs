// Stand-ins for the phone's own services that the app takes from DependencyService: the database
// file, Facebook and Google sign-in, and the photo picker. What they answer is set in PhoneSettings.
using System;
using System.IO;
using System.Threading.Tasks;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;
using CalvaNo.Stubs;
using SkiaSharp;

namespace CalvaNo.Host
{
    /// <summary>What the phone's user does in the dialogs the app opens.</summary>
    public static class PhoneSettings
    {
        /// <summary>The account the Facebook and Google sign-in pages sign in as; null = the user cancels.</summary>
        public static OAuthUser SignInAs { get; set; }

        /// <summary>The picture file the photo picker returns; null = the user cancels.</summary>
        public static string PickImagePath { get; set; }
    }

    class LocalDBHelper : ILocalDBHelper
    {
        public string GetLocalPath(string databaseName) => Path.Combine(StandIn.DataFolder, databaseName);
    }

    class FaceBookSignIn : IOAuthFaceBook
    {
        public void Login(Action<OAuthUser, string> onLoginComplete) => SocialSignIn.Login("Facebook", onLoginComplete);
        public void Logout() { }
    }

    class GoogleSignIn : IOAuthGoogle
    {
        public void Login(Action<OAuthUser, string> onLoginComplete) => SocialSignIn.Login("Google", onLoginComplete);
        public void Logout() { }
    }

    static class SocialSignIn
    {
        public static void Login(string provider, Action<OAuthUser, string> onLoginComplete)
        {
            var user = PhoneSettings.SignInAs;
            Console.WriteLine($"[device] {provider} sign-in: {user?.Email ?? "cancelled"}");
            if (user == null)
                onLoginComplete(null, provider + " sign-in was cancelled");
            else
                onLoginComplete(user, "");
        }
    }

    class ImageHandler : IImageHandler
    {
        public Task<Stream> GetImageStreamAsync()
        {
            var path = PhoneSettings.PickImagePath;
            Console.WriteLine("[device] photo picker: " + (path ?? "cancelled"));
            return Task.FromResult<Stream>(path == null ? null : File.OpenRead(path));
        }

        public byte[] ResizeImage(byte[] imageData, float? width, float? height)
        {
            using var original = SKBitmap.Decode(imageData);
            int w = (int)(width ?? original.Width), h = (int)(height ?? original.Height);
            using var resized = original.Resize(new SKImageInfo(w, h), new SKSamplingOptions(SKFilterMode.Linear));
            using var image = SKImage.FromBitmap(resized);
            return image.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
        }
    }
}
