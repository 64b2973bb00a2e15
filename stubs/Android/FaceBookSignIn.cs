// Stand-in for Facebook sign-in on Android (the Facebook SDK sign-in is not rebuilt): it answers
// as a cancelled sign-in does, with no user and a message, so Setup stays as it was.
using System;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.Droid.Stubs
{
    public class FaceBookSignIn : IOAuthFaceBook
    {
        public void Login(Action<OAuthUser, string> onLoginComplete) =>
            onLoginComplete(null, "Facebook sign-in is not available in this build");

        public void Logout() { }
    }
}
