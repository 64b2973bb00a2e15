/*
 * Binds the card screen to a Connect record from the card repository. GetQuestions loads the
 * record into Connect, and the save command writes the bound record back and then navigates back.
 */
using System;
using System.Threading.Tasks;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    public class CCardViewModel : ConnectViewModel
    {
        ICCardRepository _repo = new RepositoryLocator().GetService<ICCardRepository>();


        public CCardViewModel()
        {
            //*******************************
            // SAVE/SEND Button Command
            //*******************************
            SaveCommand = new Command<Connect>(async (Connect data) =>
            {
                IsBusy = true;
                await _repo.UpdateAsync(data);
                IsBusy = false;
                // Back navigation runs only after UpdateAsync has finished.
                BackCommand.Execute(this);
            });
        }
        public async Task GetQuestions()
        {
            Connect = await _repo.GetAsync();
        }
    }
}
