using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    /// <summary>
    /// Shows the churches found by a search and links the chosen one to the member.
    /// </summary>
    public class ChurchSelectMenuViewModel : BaseViewModel
    {
        IChurchesRepository _repo = new RepositoryLocator().GetService<IChurchesRepository>();

        string _caller;
        public string Caller
        {
            get => _caller;
            set
            {
                if (string.Equals(_caller, value, StringComparison.Ordinal))
                    return;
                _caller = value;
                OnPropertyChanged(nameof(Caller));
            }
        }

        List<ChurchListItem> _churches;
        public List<ChurchListItem> Churches
        {
            get => _churches;
            set
            {
                if (Equals(_churches, value))
                    return;
                _churches = value;
                OnPropertyChanged(nameof(Churches));
            }
        }
        
        public ChurchSelectMenuViewModel(string caller, List<ChurchListItem> churches)
        {
            Caller = caller;
            Churches = churches;
        }


        /// <summary>
        /// The church is fetched first, so its CG can be written onto the member record before the
        /// cloud update.
        /// </summary>
        public async Task SelectChurch(ChurchListItem li)
        {
            // 1. Update the church record to ours
            await _repo.GetChurchByCGAsync(li.CG);

            // 2. Update the member record to cloud and our own data base.
            // Sad to have to do it here becasue we have already set a MG
            // but we want to add the new CG to the member record.

            // Update or set member record.
            // 1. Set cloud if member is not in our data base
            // 2. Update the member record to our data base
            // 3. Update the email list in the case the member has fill in the entire account record
            // 4. Return to what ever page was the caller
            //----------------------------------------
            IMemberRepository memberRepo = new RepositoryLocator().GetService<IMemberRepository>();

            // A failed cloud update propagates to the caller, and no message is sent.
            await memberRepo.UpdateCloudAsync(memberRepo.Get());

            //Attempt to Update the email list 
            if (Caller == "AccountSetup")
            {
                // Failure to join the email list never blocks the member update that succeeded.
                try
                {
                    await memberRepo.AddToEmailListAsync();
                }
                catch (Exception)
                {
                    // In the rare case it did not save.
                }
            }
            // Reached only when the cloud update completed without throwing.
            MessagingCenter.Send<ChurchSelectMenuViewModel>(this, "MemberUpdatedInCloud");
        }
    }
}
