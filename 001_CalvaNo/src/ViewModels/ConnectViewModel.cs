using System.Windows.Input;
using CalvaNo.Models;
using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    /// <summary>
    /// Base for the pages built from connect questions (connection card and profile).
    /// </summary>
    public class ConnectViewModel : BaseViewModel
    {
        Connect connect;
        public Connect Connect
        {
            get { return connect; }
            set { SetProperty(ref connect, value); }
        }

        public ICommand SaveCommand { get; set; }
        public ICommand AddChild { get; set; }
        /// <summary>
        /// Takes the index of the child row to delete.
        /// </summary>
        public ICommand DeleteChild { get; set; }

        /// <summary>
        /// Holds the children rows; one instance for the view model's lifetime, refilled by
        /// ConnectCtrls.RefreshChildren.
        /// </summary>
        public StackLayout SlChild { get; }

        public ConnectViewModel()
        {
            SlChild = new StackLayout();
        }
    }
}
