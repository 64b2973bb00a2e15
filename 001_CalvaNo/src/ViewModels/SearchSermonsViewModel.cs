/*
 * Holds the sermons menu shown during search. It starts from the repository's initial search
 * state, and each non-empty search replaces it with a new menu of matching items.
 */
namespace CalvaNo.ViewModels;

using Models;
using Services;
using Services.Interfaces;

public class SearchSermonsViewModel : BaseViewModel
{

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

    private ISermonsRepository _repo = new RepositoryLocator().GetService<ISermonsRepository>();

    public SearchSermonsViewModel() {
        SermonsMenu = _repo.InitSearch();
    }
    public void SearchAsync(string searchValue) {
        // An empty search keeps the previous results rather than clearing them.
        if (searchValue.Length > 0) {
            var sm = new SermonsMenu();
            sm.MenuItems = _repo.Search(searchValue);
            SermonsMenu = sm;
        }
    }
}
