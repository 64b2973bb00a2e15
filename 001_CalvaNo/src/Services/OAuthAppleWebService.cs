/*
 * Signs in with Apple through a server page opened by the Xamarin.Essentials WebAuthenticator, and
 * returns the user fields passed back on the callback. A fresh state and nonce are sent out and
 * compared with the returned values. A mismatch does not stop the login; it only adds text to
 * ErrMsg, so callers must check ErrMsg before using the user.
 */
using System;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;
using CalvaNo.Helpers;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace CalvaNo.Services
{
	public class OAuthAppleWebService : IOAuthApple
	{
		#region constructor
		public OAuthAppleWebService(){}
		#endregion

		public bool HasOAuth()
		{
			return false;
		}
		public async Task<OAuthUser> LoginAsync()
		{

			var state = AppUtilities.GenerateRandom(12);
			var nonce = AppUtilities.GenerateRandom(32);

            var result =  await WebAuthenticator.AuthenticateAsync(
                new Uri(Settings.BaseURL + "/api/Members/AppleSignIn?&state=" + state + "&nonce=" + nonce),
                new Uri(Settings.AppleMobileCallBackURLScheme + "://"));

            var err = "";
            if (state != result.Properties["state"])
                err += "Invalid or non matching state returned";
            if (nonce != result.Properties["nonce"])
                err += "Invalid or non matching nonce returned";

            // userId must be present, because indexing a missing key throws. Email and the names
            // are optional and become null when absent.
            return new OAuthUser
            {
                Id = result.Properties["userId"],
                Email = result.Properties.ContainsKey("email") ? result.Properties["email"] : null,
                FirstName = result.Properties.ContainsKey("firstName") ? result.Properties["firstName"] : null,
                LastName = result.Properties.ContainsKey("lastName") ? result.Properties["lastName"] : null,
                ErrMsg = err
            };
        }
	}
}
