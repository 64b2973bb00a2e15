/*
 * Backs the about page with one bindable command that opens a fixed support web address through
 * AppUtilities.OpenHyperLink. The command is created once, in the constructor.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;

using CalvaNo.Helpers;

namespace CalvaNo.ViewModels
{
	public class AboutViewModel : BaseViewModel
    {
		#region UI-Bound Commands       
        ICommand goToSupportURLCommand;
        public ICommand GoToSupportURL
        {
            get { return goToSupportURLCommand; }
            set
            {
                // Assigning the same command again returns early, so the view gets no change
                // notice for it.
                if (Equals(goToSupportURLCommand, value))
                    return;

                goToSupportURLCommand = value;
                OnPropertyChanged("GoToSupportURL");
            }
        }
        #endregion
        public AboutViewModel()
        { 
            #region Set commands
            GoToSupportURL = new Command(async () => await AppUtilities.OpenHyperLink("https://help.support.example"));
            #endregion
        }
    }
}
