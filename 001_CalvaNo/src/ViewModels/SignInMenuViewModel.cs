/*
 * Adds nothing beyond what BaseViewModel provides.
 */
namespace CalvaNo.ViewModels;

using Xamarin.Forms;

public class SignInMenuViewModel : BaseViewModel
{
    public SignInMenuViewModel() {
    }
}
