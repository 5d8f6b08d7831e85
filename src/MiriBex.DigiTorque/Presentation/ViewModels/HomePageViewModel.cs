/*
 * Acts as the hub page after a tag has been read: it holds the tag passed in as "ReadTag", shows
 * its owner's name and offers five navigation commands. Information navigates straight away with
 * the tag, Documentation navigates without it, and Password and Adjustment first ask for
 * confirmation through alert dialogs. Settings, Password and Adjustment all go through
 * NavigateUsingPasswordAsync, which sends the user to PasswordEntryPage first when the tag has a
 * password. Every command except Documentation does nothing until a tag has arrived.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MiriBex.DigiTorque.Properties;

namespace MiriBex.DigiTorque.Presentation.ViewModels
{
    public class HomePageViewModel : BindableBase,
        INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _dialogService;

        /// <summary>
        /// Null until a navigation brings "ReadTag". A later navigation without that key keeps the
        /// earlier tag.
        /// </summary>
        private DigiTorqueNfcATag _digiTorqueNfcATag;

        private readonly DelegateCommand _informationCommand;
        private readonly DelegateCommand _settingsCommand;
        private readonly DelegateCommand _documentationCommand;
        private readonly DelegateCommand _passwordCommand;
        private readonly DelegateCommand _adjustmentCommand;

        public ICommand InformationCommand
        {
            get
            {
                return _informationCommand;
            }
        }

        public ICommand SettingsCommand
        {
            get
            {
                return _settingsCommand;
            }
        }

        public ICommand DocumentationCommand
        {
            get
            {
                return _documentationCommand;
            }
        }

        public ICommand PasswordCommand
        {
            get
            {
                return _passwordCommand;
            }
        }

        public ICommand AdjustmentCommand
        {
            get
            {
                return _adjustmentCommand;
            }
        }

        private string _name;
        /// <summary>
        /// Built as first name, a space, last name. The setter is protected, so only navigation
        /// updates it.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            protected set
            {
                SetProperty(ref _name, value);
            }
        }

        public HomePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;

            // All commands are async void handlers without a can-execute check, so a quick double
            // tap can start two navigations.
            _informationCommand = new DelegateCommand(ExecuteInformationCommand);
            _settingsCommand = new DelegateCommand(ExecuteSettingsCommand);
            _documentationCommand = new DelegateCommand(ExecuteDocumentationCommand);
            _passwordCommand = new DelegateCommand(ExecutePasswordCommand);
            _adjustmentCommand = new DelegateCommand(ExecuteAdjustmentCommand);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Read in OnNavigatedTo, which also runs when ConnectPage navigates here after a
            // successful read.
            parameters.TryGetValue("ReadTag", out DigiTorqueNfcATag digiTorqueNfcATag);
            if (digiTorqueNfcATag != null)
            {
                _digiTorqueNfcATag = digiTorqueNfcATag;

                // A null first or last name concatenates as empty text, leaving only the space.
                Name = _digiTorqueNfcATag.Firstname + " " + _digiTorqueNfcATag.Lastname;
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        private async void ExecuteInformationCommand()
        {
            // The tag is forwarded under the same "ReadTag" key that InformationPageViewModel
            // reads in OnNavigatingTo.
            if (_digiTorqueNfcATag != null)
            {
                var param = new NavigationParameters
                {
                    { "ReadTag", _digiTorqueNfcATag }
                };
                await _navigationService.NavigateAsync("InformationPage", param);
            }
        }

        private async void ExecuteSettingsCommand()
        {
            await NavigateUsingPasswordAsync("SettingsPage");
        }

        private async void ExecuteDocumentationCommand()
        {
            await _navigationService.NavigateAsync("DocumentationPage");
        }

        private async void ExecutePasswordCommand()
        {
            // DisplayAlertAsync returns true only for the accept button (Modify) and false for
            // Cancel.
            bool answer = await _dialogService.DisplayAlertAsync(Resources.Dialog_AlertTitle, Resources.HomePage_ModifyPasswordQuestion, Resources.Button_Modify, Resources.Button_Cancel);
            if (answer == true)
            {
                await NavigateUsingPasswordAsync("PasswordPage");
            }
        }

        private async void ExecuteAdjustmentCommand()
        {
            // Adjustment needs two confirmations in a row: Yes, then Justify. Cancelling either
            // one stops before any navigation.
            string question = Resources.HomePage_ActivateAdjustmentQuestion1;
            bool answer = await _dialogService.DisplayAlertAsync(Resources.Dialog_AlertTitle, question, Resources.Button_Yes, Resources.Button_Cancel);
            if (answer == true)
            {
                question = Resources.HomePage_ActivateAdjustmentQuestion2;
                answer = await _dialogService.DisplayAlertAsync(Resources.Dialog_AlertTitle, question, Resources.Button_Justify, Resources.Button_Cancel);
                if (answer == true)
                {
                    await NavigateUsingPasswordAsync("AdjustmentPage");
                }
            }
        }

        /// <summary>
        /// The tag's HasPassword decides the route; without a tag, as for Information, nothing
        /// happens.
        /// </summary>
        private Task<INavigationResult> NavigateUsingPasswordAsync(string targetPage)
        {
            // A completed Task holding null lets callers await the result without a navigation
            // taking place.
            if (_digiTorqueNfcATag == null)
            {
                return Task.FromResult<INavigationResult>(null);
            }

            string goPage = null;
            var param = new NavigationParameters
            {
                { "ReadTag", _digiTorqueNfcATag }
            };

            // With a password, the target page name is passed as "NextPage" together with the tag,
            // and PasswordEntryPage is expected to continue to it.
            if (_digiTorqueNfcATag.HasPassword)
            {
                goPage = "PasswordEntryPage";
                param.Add("NextPage", targetPage);
            }
            else
            {
                goPage = targetPage;
            }

            // Returns the navigation task so that callers can await it.
            return _navigationService.NavigateAsync(goPage, param);
        }
    }
}
