/*
 * Navigates to a view model type, with an optional parameter, and goes back. Targets must derive
 * from BaseViewModel.
 */
using ValviRel.Mobile.ViewModels.Base;
using System.Threading.Tasks;

namespace ValviRel.Mobile.Services.Navigation
{
    public interface INavigationService
    {
        Task NavigateToAsync<TViewModel>() where TViewModel : BaseViewModel;
        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : BaseViewModel;
        Task GoBackAsync();
    }
}
