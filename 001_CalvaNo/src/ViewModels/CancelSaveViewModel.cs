using System.Windows.Input;

namespace CalvaNo.ViewModels
{
    /// <summary>
    /// Base for pages with a Cancel/Save toolbar; Cancel is the inherited BackCommand.
    /// </summary>
    public class CancelSaveViewModel : BaseViewModel
    {
        public ICommand SaveCommand { get; set; }
    }
}
