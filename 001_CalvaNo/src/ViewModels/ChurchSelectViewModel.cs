/*
 * Holds no state or commands beyond what BaseViewModel provides.
 */
namespace CalvaNo.ViewModels
{
    public class ChurchSelectViewModel : BaseViewModel
    {
        public ChurchSelectViewModel()
        {
        }

    }
}
