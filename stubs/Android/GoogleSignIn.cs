// Stand-in for Google sign-in on Android (the Google Sign-In library is not rebuilt): it answers
// as a cancelled sign-in does, with no user and a message, so Setup stays as it was.
using System;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.Droid.Stubs
{
    public class GoogleSignIn : IOAuthGoogle
    {
        public void Login(Action<OAuthUser, string> onLoginComplete) =>
            onLoginComplete(null, "Google sign-in is not available in this build");

        public void Logout() { }
    }
}
