/*
 * Runs the e-mail steps of signing in. One command asks the repository whether an address is
 * registered and broadcasts the yes or no as an EmailExists message. Another checks e-mail and
 * password and passes them to the inherited sign-in routine, a third hands a Member to the
 * inherited account creation, and two open the fixed terms and privacy pages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CalvaNo.Helpers;
using CalvaNo.Models;
using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    /// <summary>
    /// Backs the e-mail dialog, e-mail sign-in and e-mail account creation pages.
    /// </summary>
    public class EmailLoginViewModel : BaseLoginViewModel
    {
        public ICommand CheckIfEmailExists { get; set; }
        public ICommand SignIn { get; set; }
        public ICommand CreateAccount { get; set; }
        public ICommand GoToTermsAndConditionsURL { get; set; }
        public ICommand GoToPrivacyURL { get; set; }

        public EmailLoginViewModel()
        {
            CheckIfEmailExists = new Command<SignInParams>(async (data) =>
            {
                // NeedReqFlds returning true ends the command early, before IsBusy is set or the
                // repository is called.
                if (NeedReqFlds(new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("Email", data.Email)
                    }))
                    return;

                IsBusy = true;
                try
                {
                    bool exists = await _repo.EmailExists(data.Email);
                    // The dialog opens sign-in when the e-mail is known, account creation when not.
                    MessagingCenter.Send(this, "EmailExists", exists);
                }
                catch (Exception ex)
                {
                    ErrMsg = ex.Message;
                }
                // IsBusy is cleared after the catch, so it falls back on success and on failure;
                // on failure no EmailExists message goes out and only ErrMsg changes.
                IsBusy = false;
            });

            SignIn = new Command<SignInParams>(async (data) =>
            {
                // The method is stamped on the passed-in SignInParams before the field check, so
                // it is set even when the command returns early.
                data.AuthMethod = (int)AuthMethods.Email;
                if (NeedReqFlds(new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("Email", data.Email),
                        new KeyValuePair<string, string>("Password", data.PW)
                    }))
                    return;

                await ProcessSignInDataAsync(data);
            });

            CreateAccount = new Command<Member>(async (data) => await ProcessCreateAccount(data));

            GoToTermsAndConditionsURL = new Command(async () => await AppUtilities.OpenHyperLink("https://calvano.example/terms-and-conditions"));
            GoToPrivacyURL = new Command(async () => await AppUtilities.OpenHyperLink("https://calvano.example/privacy-policy"));
        }
    }
}
