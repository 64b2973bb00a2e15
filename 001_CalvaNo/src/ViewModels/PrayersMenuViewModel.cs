/*
 * Loads the prayers menu from the prayers repository for the page and offers a command that
 * messages the page about a prayer request.
 */
namespace CalvaNo.ViewModels;

using System.Windows.Input;
using Xamarin.Forms;
using Helpers;
using Models;
using Services;
using Services.Interfaces;

public class PrayersMenuViewModel : BaseAddViewModel
{
    public ICommand GoToPrayerRequest { get; set; }

    private ObservableRangeCollection<PrayersMenuItem> _prayersMenu;
    public ObservableRangeCollection<PrayersMenuItem> PrayersMenu
    {
        get => _prayersMenu;
        set
        {
            if (Equals(_prayersMenu, value)) return;
            SetProperty(ref _prayersMenu, value);
        }
    }

    private IPrayersRepository _repo = new RepositoryLocator().GetService<IPrayersRepository>();

    public PrayersMenuViewModel()
    {
        // When Settings.IsMuted is set, the command sends "MutedMsg" instead of
        // "GoToPrayerRequest".
        GoToPrayerRequest = new Command(() => 
            MessagingCenter.Send(this, Settings.IsMuted ? "MutedMsg" : "GoToPrayerRequest"));
    }

    public async void InitializeVM()
    {
        IsBusy = true;
        PrayersMenu = await _repo.GetMenuAsync();
        HasData = PrayersMenu.Count > 0;
        // This is derived after HasData, so an empty menu while offline gives HasData false but
        // HasDataOrOffline true.
        HasDataOrOffline = HasData || IsOffline;
        IsBusy = false;
    }
}
