using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Input;
using CalvaNo.Helpers;
using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    /// <summary>
    /// Base of every view model: change notification, busy and error state, the values the page
    /// headers bind to, and the default back navigation.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public BaseViewModel()
        {
            // Written here so the message is sent as <BaseViewModel>, which is what the pages
            // subscribe to.
            BackCommand = new Command(() => MessagingCenter.Send(this, "NavigateBack"));
        }

        ICommand backCommand;
        public ICommand BackCommand
        {
            get { return backCommand; }
            set { SetProperty(ref backCommand, value); }
        }

        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        // True until the first load, so the list pages do not show their "no data" message while
        // loading.
        bool hasData = true;
        public bool HasData
        {
            get { return hasData; }
            set { SetProperty(ref hasData, value); }
        }

        bool hasDataOrOffline = true;
        public bool HasDataOrOffline
        {
            get { return hasDataOrOffline; }
            set { SetProperty(ref hasDataOrOffline, value); }
        }

        public bool IsOnline => SermonNotesAPI.IsOnline();

        public bool IsOffline => !IsOnline;

        string errMsg = "";
        public string ErrMsg
        {
            get { return errMsg; }
            set { SetProperty(ref errMsg, value, onChanged: () => OnPropertyChanged(nameof(HasError))); }
        }

        public bool HasError => !string.IsNullOrEmpty(ErrMsg);

        public Color BusyColor => Color.Orange;

        public string StatusBarImgName => "statusbar_logo.png";

        // The menu lists sit in Auto grid rows, so they need a height of their own.
        public double MenuListViewHeight => Device.Idiom == TargetIdiom.Phone ? 600 : 1000;

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each pair is (field label, value). Returns true when a value is missing; ErrMsg then
        /// names the missing fields.
        /// </summary>
        protected bool NeedReqFlds(List<KeyValuePair<string, string>> reqFlds)
        {
            var missing = reqFlds.Where(x => string.IsNullOrWhiteSpace(x.Value))
                                 .Select(x => x.Key + " is required");
            ErrMsg = string.Join("\n", missing);
            return HasError;
        }

        /// <summary>
        /// Returns "" when the e-mail is valid or empty, otherwise the error text.
        /// </summary>
        protected string IsValidEmail2(string email)
        {
            if (string.IsNullOrEmpty(email) || Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                return "";

            return "Email is not valid";
        }

        /// <summary>
        /// Checks the required fields, then runs the field validations; the errors go to ErrMsg.
        /// </summary>
        protected bool IsDataValid(ValidationParams vp)
        {
            if (NeedReqFlds(vp.ReqFlds.ToList()))
                return false;

            var errors = vp.FldValidations.Select(x => x()).Where(x => x.Length > 0);
            ErrMsg = string.Join("\n", errors);
            return !HasError;
        }
    }
}
