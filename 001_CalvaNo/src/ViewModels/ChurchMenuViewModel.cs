/*
 * Fetches the church for the menu through GetChurchByMGAsync and then asks the member repository
 * for member stats. IsBusy is raised on the main thread before both calls and cleared after them.
 * InitializeVM is async void, so callers cannot await it or catch its errors.
 */
using CalvaNo.Models;
using System;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    public class ChurchMenuViewModel : BaseViewModel
    {
        // MainPage's tab indexes (Messages is the Notes tab).
        public enum TabIdxEnum
        {
            Church = 0,
            Messages = 1,
            Profile = 2,
            Website = 0     // there is no Website tab, so it shows the Church tab
        }

        Church _church;
        public Church Church 
        { 
            get { return _church;  }
            set
            {
                if (Equals(_church, value))
                    return;
                SetProperty(ref _church, value);
            }
        }


        IChurchesRepository _repo = new RepositoryLocator().GetService<IChurchesRepository>();
        public ChurchMenuViewModel()
        {
   
        }
 
        public async void InitializeVM()
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                IsBusy = true;
            });

            // This placeholder, with IsSubscriptionExpired false, gives bindings a non-null Church
            // until the fetched one replaces it.
            Church = new Church() { IsSubscriptionExpired = false };
            Church = await _repo.GetChurchByMGAsync();

            // Get member stats
            IMemberRepository repo = new RepositoryLocator().GetService<IMemberRepository>();
            await repo.GetMemberStatsAsync();

            Device.BeginInvokeOnMainThread(() =>
            {
                IsBusy = false;
            });
        }

    }
}
