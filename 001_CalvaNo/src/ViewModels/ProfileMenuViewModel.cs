/*
 * Loads the profile menu from the profile repository and lets the page clear or upload the profile
 * image. After either change, the URL returned by the repository replaces ProfileMenu.ProfileURL
 * and a "ProfileURLUpdated" message is sent. InitializeVM must have set ProfileMenu before either
 * image call, since both write to it.
 */
namespace CalvaNo.ViewModels;

using System.Windows.Input;
using Helpers;
using Models;
using Services;
using Services.Interfaces;
using System.Threading.Tasks;
using Xamarin.Forms;

public class ProfileMenuViewModel : BaseViewModel
{
    public ICommand GoToSupportURL { get; set; }

    private ProfileMenu _profileMenu;
    public ProfileMenu ProfileMenu
    {
        get => _profileMenu;
        set
        {
            if (Equals(_profileMenu, value)) return;
            SetProperty(ref _profileMenu, value);
        }
    }

    private IProfileRepository _repo = new RepositoryLocator().GetService<IProfileRepository>();

    public ProfileMenuViewModel()
    {
        // Opens a fixed help-centre address through AppUtilities.
        GoToSupportURL = new Command(async () => 
            await AppUtilities.OpenHyperLink("https://help.lanviza.example/hc/en-us/categories/360001342072-Using-The-App"));
    }

    public async void InitializeVM()
    {
        ProfileMenu = await _repo.GetMenuAsync();
    }

    public async Task ClearImage()
    {
        IsBusy = true;
        ProfileMenu.ProfileURL = await _repo.ClearImgAsync();
        IsBusy = false;
        // Sent after the new URL is stored, so subscribers read the updated value.
        MessagingCenter.Send(this, "ProfileURLUpdated");
    }

    public async Task UploadImage()
    {
        IsBusy = true;
        ProfileMenu.ProfileURL = await _repo.UpdateImgAsync();
        IsBusy = false;
        MessagingCenter.Send(this, "ProfileURLUpdated");
    }
}
