// Stand-in for Prism's page dialog service: alerts shown through the current page.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    /// <summary>
    /// Shows alerts on the top page of a NavigationPage main page, else on the main page.
    /// </summary>
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
    }

    public class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return CurrentPage.DisplayAlert(title, message, cancelButton);
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return CurrentPage.DisplayAlert(title, message, acceptButton, cancelButton);
        }

        private static Page CurrentPage
        {
            get
            {
                var mainPage = Application.Current.MainPage;
                return (mainPage as NavigationPage)?.CurrentPage ?? mainPage;
            }
        }
    }
}
