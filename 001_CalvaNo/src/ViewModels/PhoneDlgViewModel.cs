/*
 * Collects a phone number in a dialog and hands it back to the page as the PhoneNumber message
 * when Continue runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    public class PhoneDlgViewModel : BaseViewModel
    {

        #region Attributes, Properties, & Commands

        public ICommand Continue { get { return _continue; } set { SetProperty<ICommand>(ref _continue, value); } } ICommand _continue;



        public string Phone
        {
            get { return _phone; }
            set
            {
                if (string.Equals(_phone, value, StringComparison.Ordinal)) { return; }
                _phone = value;
                OnPropertyChanged(nameof(Phone));
            }
        }

        string _phone;

        #endregion

        #region Constructors

        public PhoneDlgViewModel()
        {
            // The number is the command parameter, not the Phone property. On Android, nothing is
            // sent when NeedReqFlds reports the "Phone" pair missing. On other platforms the value
            // is sent unchecked, even when empty.
            Continue = new Command<string>((data) =>
            {
                //Check If required fields are empty
                if (Device.RuntimePlatform == Device.Android)
                {
                    var reqFlds = new List<KeyValuePair<string, string>>();
                    reqFlds.Add(new KeyValuePair<string, string>("Phone", data));
                    if (NeedReqFlds(reqFlds)) { return; }
                }
                MessagingCenter.Send(this, "PhoneNumber", data);
            });
        }

        #endregion
    }
}
