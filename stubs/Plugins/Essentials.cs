// Stand-in for Xamarin.Essentials (its netstandard build throws for every device call): the file
// system is the phone's data folder, the share sheet, browser, e-mail composer and dialer record
// and print what they are given, the location is the one a test or driver set, and secure storage
// (the phone's keystore) is a file of its own in the data folder, apart from the app's preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CalvaNo.Stubs;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown, Denied, Granted }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => StandIn.DataFolder;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(StandIn.DataFolder, "cache")).FullName;
    }

    public class ShareFile
    {
        public ShareFile(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }
        public string ContentType { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key) =>
            Task.FromResult(Plugin.Settings.CrossSettings.Open("keystore.json").GetValueOrDefault(key, (string)null));

        public static Task SetAsync(string key, string value)
        {
            Plugin.Settings.CrossSettings.Open("keystore.json").AddOrUpdateValue(key, value);
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            StandIn.Record("share: " + request.Title + " " + request.File.FullPath + " (" + request.File.ContentType + ")");
            return Task.CompletedTask;
        }
    }

    public enum GeolocationAccuracy { Medium }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) { }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public static class Geolocation
    {
        /// <summary>Where the phone is; null when it cannot tell.</summary>
        public static Location Current { get; set; }

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Current);
    }

    public class WebAuthenticatorResult
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    /// <summary>Sign-in through a web page is not available on this phone: it answers as a cancelled sign-in.</summary>
    public static class WebAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl) =>
            Task.FromException<WebAuthenticatorResult>(new TaskCanceledException("web sign-in is not available"));
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            StandIn.Record("browser: " + uri);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            StandIn.Record("email: " + string.Join(",", message.To));
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            StandIn.Record("dial: " + number);
        }
    }
}
