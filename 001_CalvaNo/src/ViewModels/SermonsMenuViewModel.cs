namespace CalvaNo.ViewModels;

using System.Threading.Tasks;
using System.Windows.Input;
using Models;
using Services;
using Services.Interfaces;
using Xamarin.Forms;

public class SermonsMenuViewModel : BaseViewModel
{
    public ICommand DisplayNewSermonsMenu { get; set; }
    public ICommand DisplaySearchSermons { get; set; }

    private SermonsMenu _sermonsMenu;
    public SermonsMenu SermonsMenu
    {
        get => _sermonsMenu;
        set
        {
            if (Equals(_sermonsMenu, value)) return;
            SetProperty(ref _sermonsMenu, value);
        }
    }

    private bool _newSermons;
    public bool NewSermons
    {
        get => _newSermons;
        set
        {
            if (_newSermons == value) return;
            SetProperty(ref _newSermons, value);
        }
    }

    private INotesRepository _notesRepo = new RepositoryLocator().GetService<INotesRepository>();
    private ISermonsRepository _repo = new RepositoryLocator().GetService<ISermonsRepository>();

    public SermonsMenuViewModel(bool newSermons)
    {
        DisplayNewSermonsMenu = new Command(() =>
            MessagingCenter.Send(this, "GoToNewSermonsMenu"));
        DisplaySearchSermons = new Command(() =>
            MessagingCenter.Send(this, "GoToSearchSermons"));

        NewSermons = newSermons;
    }

    public async void InitializeLocalTablesAsync()
    {
        await _repo.InitializeLocalTablesAsync();
    }

    public async void InitializeVM()
    {
        IsBusy = true;
        if (NewSermons)
        {
            // Just get the new sermons
            SermonsMenu = await _repo.GetNewSermonsAsync();
        }
        else
        {
            // Remote notes are pulled only on the first load, while SermonsMenu is still null;
            // later reloads skip it.
            if(SermonsMenu == null) {
                // Sync notes
                await _notesRepo.SyncRemoteSermonNotesDocsAsync();
            }

            // - get list of SermonIDs locally > sermonsToSync
            // - get sermon by sermonID from server
            // - push to server
            // - update sermonsToSync sync to true

            // Go through the Sermons and updated the sync so we have the successfully sync'd sermons recorded
            var sermonsToSync = await _notesRepo.GetUnsyncedLocalSermonIDsAsync();
            var totalSermons = sermonsToSync.Count;
            if (totalSermons > 0)
            {
                // Each sermon is pushed in turn and marked synced with the returned eTag, so a
                // failure part way leaves the rest unsynced for the next load.
                for (var i = 0; i < totalSermons; i++)
                {
                    var sermon = await _notesRepo.GetLocalSermonAsync(sermonsToSync[i].ID);
                    var eTag = await _notesRepo.UpdateRemoteSermonNotesAsync(sermon);
                    // Marking synced only after the remote update succeeds keeps a failed push in
                    // the unsynced list (offline the update sends nothing and returns 0).
                    if (eTag > 0)
                        await _notesRepo.UpdateLocalSermonNotesSyncedAsync(sermon.ID, eTag);
                }
            }

            // Get the Sermons
            SermonsMenu = await _repo.GetSermonsAsync();
        }

        IsBusy = false;
        // "CheckData" is sent after IsBusy is cleared so the page checks the finished menu.
        MessagingCenter.Send(this, "CheckData");
    }

    public async void DeleteSermonNotes(int sermonID)
    {
        var strSermonID = sermonID.ToString();
        // Local and remote deletes run at the same time; neither depends on the other.
        var task1 = _notesRepo.DeleteLocalSermonNotesAsync(strSermonID);
        var task2 = _notesRepo.DeleteRemoteSermonNotesAsync(strSermonID);

        // call the two delete tasks
        await Task.WhenAll(task1, task2);

        // Get the Sermons
        SermonsMenu = await _repo.GetSermonsAsync();
    }
}
