/*
 * Handles the forgot-password form. Submit receives the bound Member and stops early when
 * NeedReqFlds reports the Email field as missing; otherwise it calls ForgotPW with that address.
 * Success is announced with the "EmailSent" message, and any exception's message goes into ErrMsg
 * for the view instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.ViewModels
{
    class ForgotPasswordViewModel : BaseViewModel
    {
        public ForgotPasswordViewModel()
        {
            // Starts with an empty Member so the form has an object to bind Email to and to pass
            // back as the command parameter.
            Member = new Member();

            Submit = new Command<Member>(async (Member data) =>
            {
                // NeedReqFlds takes field name and value pairs; a true result ends the command
                // without calling the repository.
                if (NeedReqFlds(new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("Email", data.Email)
                    }))
                    return;

                try
                {
                    await _repo.ForgotPW(data.Email);
                    MessagingCenter.Send(this, "EmailSent");
                }
                catch(Exception e)
                {
                    ErrMsg = e.Message;
                }
            });
        }

        public Member Member
        {
            get { return _member; }
            set
            {
                if (Equals(_member, value))
                {
                    return;
                }
                _member = value;
                OnPropertyChanged();
            }
        }

        public ICommand Submit
        {
            get { return _submit; }
            set
            {
                if (Equals(_submit, value))
                {
                    return;
                }
                _submit = value;
                OnPropertyChanged();
            }
        }

        private Member _member;

        private ICommand _submit;
        private IMemberRepository _repo = new RepositoryLocator().GetService<IMemberRepository>();
    }
}
