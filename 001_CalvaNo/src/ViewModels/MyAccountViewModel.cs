/*
 * Loads the member from the member repository and, when Settings.IsMemberModified is set, pushes
 * it to the cloud during construction. SaveCommand stores the edited member locally, starts the
 * cloud update without awaiting it, then navigates back through BackCommand.
 */
using Xamarin.Forms;
using CalvaNo.Services;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.ViewModels
{
	public class MyAccountViewModel : CancelSaveViewModel
    {
        public MyAccountViewModel()
        {
            Member = _repo.Get();
            // The cloud call is not awaited, so construction continues while it runs.
            if (Helpers.Settings.IsMemberModified)
                _repo.UpdateCloudAsync(Member);

            // define Save method
            SaveCommand = new Command<Member>((Member data) =>
            {
                // The local update comes first, so the stored record reflects the edit while the
                // cloud call is still in flight.
                _repo.Update(data);
                _repo.UpdateCloudAsync(data);
                BackCommand.Execute(this);
            });
        }

        /// <summary>
        /// gets or sets the member being edited
        /// </summary>
        public Member Member
        {
            get { return _member; }
            set
            {
                if (Equals(_member, value))
                {
                    return;
                }
                _member = value;
                OnPropertyChanged();
            }
        }
        private Member _member;
        private IMemberRepository _repo = new RepositoryLocator().GetService<IMemberRepository>();
    }
}
