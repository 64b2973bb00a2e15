using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalvaNo.Helpers
{
    public static class AppUtilities
    {
        public static async Task OpenHyperLink(string url)
        {
            await Browser.OpenAsync(url);
        }

        public static async Task OpenEmailApp(string[] recipients)
        {
            await Email.ComposeAsync(new EmailMessage { To = new List<string>(recipients) });
        }

        /// <summary>
        /// Returns "" when the dialer opened, otherwise the error message.
        /// </summary>
        public static string OpenPhoneDialer(string number)
        {
            try
            {
                PhoneDialer.Open(number);
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// A random string of the given length, drawn from the 64 URL-safe characters.
        /// </summary>
        public static string GenerateRandom(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            var sb = new StringBuilder(length);
            foreach (var b in bytes)
                sb.Append(chars[b % chars.Length]);
            return sb.ToString();
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC, now.
        /// </summary>
        public static long GetTodaysUnixTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Adds the view to the layout, centred on it at the view's requested size.
        /// </summary>
        public static void CenterViewInRelativeLayout(RelativeLayout layout, View view)
        {
            layout.Children.Add(view,
                Constraint.RelativeToParent(parent => (parent.Width - view.Measure(parent.Width, parent.Height).Request.Width) / 2),
                Constraint.RelativeToParent(parent => (parent.Height - view.Measure(parent.Width, parent.Height).Request.Height) / 2));
        }
    }
}
