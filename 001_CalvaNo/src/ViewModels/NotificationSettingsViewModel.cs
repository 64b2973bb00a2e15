/*
 * Loads the notification settings from its repository when constructed. SaveCommand saves the
 * edited copy it is given and then runs the inherited BackCommand.
 */
using Xamarin.Forms;
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.ViewModels
{
    public class NotificationSettingsViewModel : CancelSaveViewModel
    {
        #region Attributes, Properties, & Commands

        private INotificationSettingsRepository _repo = new RepositoryLocator().GetService<INotificationSettingsRepository>();



        public NotificationSettings NotificationSettings { get { return _notificationSettings; } set { SetProperty<NotificationSettings>(ref _notificationSettings, value); } } NotificationSettings _notificationSettings;
        #endregion

        #region Constructors
        public NotificationSettingsViewModel()
        {
            NotificationSettings = _repo.Get();

            // The saved object is the command parameter, not the NotificationSettings property;
            // BackCommand runs only after Update returns.
            SaveCommand = new Command<NotificationSettings>((data) => { _repo.Update(data); BackCommand.Execute(this); });
        }
        #endregion
    }
}
