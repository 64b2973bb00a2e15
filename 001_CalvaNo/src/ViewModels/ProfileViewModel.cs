/*
 * Edits the Connect data from the base class. GetQuestions loads it from the profile repository,
 * and SaveCommand sends it back. The child commands change Connect.Children through the
 * repository, then send "RefreshChildren" so the page redraws the list. GetQuestions must run
 * before the child commands, which read Connect.
 */
namespace CalvaNo.ViewModels;

using Helpers;
using Models;
using Services;
using Services.Interfaces;
using System.Threading.Tasks;
using Xamarin.Forms;

public class ProfileViewModel : ConnectViewModel
{
    private IProfileRepository _repo = new RepositoryLocator().GetService<IProfileRepository>();

    public ProfileViewModel()
    {
        SaveCommand = new Command<Connect>(async (data) =>
        {
            // The page goes back only once the update is sent; a failed update keeps it open.
            try
            {
                await _repo.UpdateAsync(data);
            }
            catch (System.Exception e)
            {
                // Shown to the user through ErrMsg.
                ErrMsg = e.Message;
                return;
            }
            BackCommand.Execute(this);
        });

        AddChild = new Command(() =>
        {
            _repo.AddChild(Connect.Children);
            MessagingCenter.Send(this, "RefreshChildren");
        });

        DeleteChild = new Command<int>((idx) => {
            // idx is the list position passed straight to the repository.
            _repo.DeleteChild(Connect.Children, idx);
            MessagingCenter.Send(this, "RefreshChildren");
        });
    }

    public async Task GetQuestions()
    {
        Connect = await _repo.GetAsync();
    }
}
