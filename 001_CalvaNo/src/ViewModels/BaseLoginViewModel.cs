using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    /// <summary>
    /// Sign-in and account creation shared by the social and the e-mail logins. Progress is
    /// reported with messages sent as BaseLoginViewModel, which is what the pages subscribe to.
    /// </summary>
    public class BaseLoginViewModel : BaseViewModel
    {
        public SignInParams SignInParams { get; }
        public Member Member { get; }

        protected IMemberRepository _repo = new RepositoryLocator().GetService<IMemberRepository>();

        public BaseLoginViewModel()
        {
            SignInParams = new SignInParams();
            Member = new Member();
        }

        /// <summary>
        /// Signs in, stores the member, then downloads the church and the member's notes. A member
        /// without a church is sent to church selection instead.
        /// </summary>
        protected async Task ProcessSignInDataAsync(SignInParams p)
        {
            IsBusy = true;
            try
            {
                MessagingCenter.Send<BaseLoginViewModel>(this, "GettingAccountData");
                var member = await _repo.SignInAsync(p);
                if (member == null)
                {
                    ErrMsg = "Sign in failed - please check your email and password";
                    return;
                }

                // Adopts MG, CG and the rest of the account data on the device.
                _repo.Update(member);

                if (!string.IsNullOrEmpty(p.ImgUrl))
                    MessagingCenter.Send<BaseLoginViewModel>(this, "UpdatingProfileImg");

                if (string.IsNullOrEmpty(Settings.ActiveCG))
                {
                    MessagingCenter.Send<BaseLoginViewModel>(this, "GoToChurchSelectCriteria");
                    return;
                }

                var locator = new RepositoryLocator();
                MessagingCenter.Send<BaseLoginViewModel>(this, "DownloadingChurchData");
                await locator.GetService<IChurchesRepository>().GetChurchByCGAsync(Settings.ActiveCG);

                MessagingCenter.Send<BaseLoginViewModel>(this, "DownloadingNotes");
                await locator.GetService<INotesRepository>().SyncRemoteSermonNotesDocsAsync();

                MessagingCenter.Send<BaseLoginViewModel>(this, "SyncedWithCloud");
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks the form, stores the new member and sends it to the cloud (which assigns the MG),
        /// then sends the member on to church selection.
        /// </summary>
        protected async Task ProcessCreateAccount(Member m)
        {
            // Only the e-mail form asks for a password and shows the terms check box.
            bool isEmail = m.AuthMethod == (int)AuthMethods.Email;

            var reqFlds = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("First Name", m.FirstName),
                new KeyValuePair<string, string>("Last Name", m.LastName),
                new KeyValuePair<string, string>("Email", m.Email)
            };
            if (isEmail)
            {
                reqFlds.Add(new KeyValuePair<string, string>("Password", m.PW));
                reqFlds.Add(new KeyValuePair<string, string>("Confirm", m.ConfirmPW));
            }
            if (NeedReqFlds(reqFlds))
                return;

            if (isEmail)
            {
                if (m.PW != m.ConfirmPW)
                {
                    ErrMsg = "Password and Confirm do not match";
                    return;
                }
                if (!m.AgreedToTermsAndPrivacy)
                {
                    ErrMsg = "Please agree to the terms and conditions and privacy policy";
                    return;
                }
            }

            IsBusy = true;
            try
            {
                _repo.Update(m);
                await _repo.UpdateCloudAsync(m);
                MessagingCenter.Send<BaseLoginViewModel>(this, "GoToChurchSelectCriteria");
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
