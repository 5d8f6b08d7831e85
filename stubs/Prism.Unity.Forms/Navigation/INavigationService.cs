// Stand-in for Prism's INavigationService: navigation by page name, with parameters.
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }
        System.Exception Exception { get; }
    }

    /// <summary>
    /// Called on a page and on its view model; the same parameters go to every call of one navigation.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
        void OnNavigatedFrom(INavigationParameters parameters);
    }
}
