/*
 * Base for view models whose pages offer an add action. The constructor sets AddCommand to send a
 * NavigateAdd message through MessagingCenter, leaving navigation to whichever view subscribes.
 */
using System.Windows.Input;

using CalvaNo.Models;

using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    public class BaseAddViewModel : BaseViewModel
    {
        #region Fields, Properties and Constructor
        //****************** Commands and Methods*************************************
        ICommand addCommand;
        public ICommand AddCommand
        {
            get { return addCommand; }
            set
            {
                if (Equals(addCommand, value))
                    return;

                addCommand = value;
                OnPropertyChanged("AddCommand");
            }
        }

        public BaseAddViewModel()
        {
            #region Sets Commands
            // The sender is this instance, so subscribers can filter by view model type.
            AddCommand = new Command(() => MessagingCenter.Send(this, "NavigateAdd")); 
            #endregion
        }
        #endregion
    }
}
