namespace CalvaNo.ViewModels;

using System;
using System.Windows.Input;
using Helpers;
using Models;
using Services.Interfaces;
using Xamarin.Forms;

/// <summary>
/// Signs in with Apple, Facebook or Google and sends users who have no account to account creation.
/// </summary>
public class SetupViewModel : BaseLoginViewModel
{
    public ICommand DisplayEmailLogin { get; set; }

    private bool _isLoggedIn;
    public bool IsLoggedIn
    {
        get => _isLoggedIn;
        set
        {
            if (_isLoggedIn == value) return;
            SetProperty(ref _isLoggedIn, value);
        }
    }

    public ICommand EmailLogin { get; set; }
    public ICommand AppleLogin { get; set; }
    public ICommand FaceBookLogin { get; set; }
    public ICommand FaceBookLogout { get; set; }
    public ICommand GoogleLogin { get; set; }
    public ICommand GoogleLogout { get; set; }
    public ICommand CreateAccountWithApple { get; set; }

    private OAuthUser _oAuthUser;
    public OAuthUser OAuthUser
    {
        get => _oAuthUser;
        set
        {
            if (Equals(_oAuthUser, value)) return;
            SetProperty(ref _oAuthUser, value);
        }
    }

    protected IOAuthApple _oAuthApple = DependencyService.Get<IOAuthApple>();
    protected IOAuthFaceBook _oAuthFaceBook = DependencyService.Get<IOAuthFaceBook>();
    protected IOAuthGoogle _oAuthGoogle = DependencyService.Get<IOAuthGoogle>();

    public SetupViewModel()
    {
        DisplayEmailLogin = new Command(() =>
            MessagingCenter.Send(this, "GoToEmailLogin"));

        AppleLogin = new Xamarin.Forms.Command(() =>
        {
            // Runs on the main thread because it sets bound properties and sends messages the
            // pages act on.
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = true;
                // The auth method is set before login so sign-in and account creation both record
                // how the user came in.
                SignInParams.AuthMethod = (int)AuthMethods.Apple;
                try
                {
                    var user = await _oAuthApple.LoginAsync();
                    if (user.ErrMsg != null && user.ErrMsg.Length > 0)
                    {
                        ErrMsg = user.ErrMsg;
                        IsBusy = false;
                        return;
                    }

                    // we are loged in, so we use the unique identifer for their id with OneSignal
                    SignInParams.AppleUserID = user.Id;
                    // Did we get the users email? If not, we need to confirm they are an existing customer that used their apple id.
                    // If we get their email, we want to confirm they are an exisiting customer by checking for that email address in our DB
                    if (user.Email == null)
                    {
                        // We did not get the users email, so will confim that this id is associated with an email.
                        SignInParams.Email = await _repo.GetAppleEmail(user.Id);
                        // Apple may send the e-mail only once, so a missing stored e-mail for this
                        // Apple id stops sign-in here.
                        if (SignInParams.Email == null || SignInParams.Email.Length == 0)
                        {
                            ErrMsg = "There was an issue signing in - Please try another option or contact support@lanviza.example";
                            IsBusy = false;
                            return;
                        }

                        // We have their email, so move them through the process
                        await ProcessSignInDataAsync(SignInParams);
                    }
                    else
                    {
                        // We got their email, confirm they are an existing customer
                        if (await _repo.EmailExists(user.Email))
                        {
                            // process the sign-in
                            SignInParams.Email = user.Email;
                            await ProcessSignInDataAsync(SignInParams);
                        }
                        else
                        {
                            // Create a new account with data we have
                            Member.FirstName = user.FirstName;
                            Member.LastName = user.LastName;
                            Member.Email = user.Email;
                            Member.AuthMethod = SignInParams.AuthMethod;
                            Member.AppleUserID = user.Id;
                            // The new account is not made here; the phone dialog gathers more data
                            // and then calls CreateAccountWithApple.
                            MessagingCenter.Send(this, "GoToPhoneDlg");
                        }
                    }
                } catch (Exception ex) {
                    // make sure its user exceptions
                    if (ex.Message.IndexOf("error 1001") == -1) {
                        ErrMsg = ex.Message;
                    }
                }
                // Reached after the catch too, so a failed login still clears IsBusy.
                IsBusy = false;
            });
        });

        FaceBookLogin = new Command(() =>
        {
            SignInParams.AuthMethod = (int)AuthMethods.Facebook;
            // Completion is reported through OnLoginComplete, not awaited here.
            _oAuthFaceBook.Login(OnLoginComplete);
        });

        FaceBookLogout = new Command(() =>
        {
            _oAuthFaceBook.Logout();
            IsLoggedIn = false;
        });

        GoogleLogin = new Command(() =>
        {
            SignInParams.AuthMethod = (int)AuthMethods.Google;
            _oAuthGoogle.Login(OnLoginComplete);
        });

        GoogleLogout = new Command(() =>
        {
            _oAuthGoogle.Logout();
            IsLoggedIn = false;
        });

        CreateAccountWithApple = new Command<Member>(async (data) =>
        {
            await ProcessCreateAccount(data);
        });
    }

    /// <summary>
    /// Shared completion for Facebook and Google: known e-mails sign in, unknown ones get an
    /// account made straight away with the names given.
    /// </summary>
    private void OnLoginComplete(OAuthUser user, string errMsg)
    {
        // The provider may call back off the main thread, so bound properties are set through the
        // main thread.
        Device.BeginInvokeOnMainThread(async () =>
        {
            IsBusy = true;

            if (user != null)
            {
                SignInParams.ImgUrl = user.ImgUrl;
                // Set before the e-mail check, so IsLoggedIn is true even if sign-in or account
                // creation later fails.
                IsLoggedIn = true;

                // We need to check first if we have this email in our database.
                // If we do, simply to go the sign-in and let them ss other data gets zsync'd
                // If we do not, we need to move to the create-account process

                if (await _repo.EmailExists(user.Email))
                {
                    // process the sign-in
                    SignInParams.Email = user.Email;
                    await ProcessSignInDataAsync(SignInParams);
                }
                else
                {
                    // Create a new account with data we have
                    Member.FirstName = user.FirstName;
                    Member.LastName = user.LastName;
                    Member.Email = user.Email;
                    Member.AuthMethod = SignInParams.AuthMethod;
                    await ProcessCreateAccount(Member);
                }
            }
            else
            {
                // The error is sent with an empty message name, so only subscribers to that empty
                // name receive it.
                MessagingCenter.Send(this, "", errMsg);
            }

            IsBusy = false;
        });
    }
}
