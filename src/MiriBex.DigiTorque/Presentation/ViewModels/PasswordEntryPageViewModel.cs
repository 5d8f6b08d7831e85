/*
 * Asks for a tag's password before continuing to a page chosen by the caller. OnNavigatedTo
 * receives the read tag and the target page name, and the OK command must run only after that,
 * since it dereferences the stored tag. A matching entry forwards the same tag to the target page
 * and then clears the popup stack. A wrong entry shows a notice and empties the input, and Cancel
 * returns to the previous page.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System.Windows.Input;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using Prism.Services;
using MiriBex.DigiTorque.Properties;

namespace MiriBex.DigiTorque.Presentation.ViewModels
{
    public class PasswordEntryPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;

        private DigiTorqueNfcATag _digiTorqueNfcATag;
        private string _nextPage;
        private string _password;
        private string _additionalInfo;
        private readonly DelegateCommand _okCommand;
        private readonly DelegateCommand _cancelCommand;

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string AdditionalInfo
        {
            get => _additionalInfo;
            set => SetProperty(ref _additionalInfo, value);
        }

        public ICommand OkCommand => _okCommand;
        public ICommand CancelCommand => _cancelCommand;

        public PasswordEntryPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            _okCommand = new DelegateCommand(ExecuteOkCommand);
            _cancelCommand = new DelegateCommand(ExecuteCancelCommand);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            _digiTorqueNfcATag = parameters.GetValue<DigiTorqueNfcATag>("ReadTag");
            _nextPage = parameters.GetValue<string>("NextPage");
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        private async void ExecuteOkCommand()
        {
            // Plain string equality is ordinal and case-sensitive, and an entry that was never
            // typed stays null, so it does not match an empty tag password.
            if(Password == _digiTorqueNfcATag.Password)
            {
                var parameters = new NavigationParameters();
                parameters.Add("ReadTag", _digiTorqueNfcATag);

                await _navigationService.NavigateAsync(_nextPage, parameters);
                // The popup stack is cleared only after navigation to the target page has been
                // awaited.
                await _navigationService.ClearPopupStackAsync();
            }
            else
            {
                AdditionalInfo = Resources.PasswordEntryPage_WrongPasswordNotification;
                Password = string.Empty;
            }
        }

        private async void ExecuteCancelCommand()
        {
            await _navigationService.GoBackAsync();
        }
    }
}
