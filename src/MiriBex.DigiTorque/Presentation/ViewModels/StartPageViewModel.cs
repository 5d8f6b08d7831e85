/*
 * Start screen commands: one opens the documentation page, and the other opens the connect page
 * only after checking the device's NFC state. Support is checked before enablement, and each
 * failing check ends the command without navigating.
 */
using MiriBex.DigiTorque.Nfc;
using MiriBex.DigiTorque.Properties;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Windows.Input;

namespace MiriBex.DigiTorque.Presentation.ViewModels
{
    public class StartPageViewModel : BindableBase, INavigationAware
    {
        #region Private fields

        private readonly INavigationService _navigationService;
        private readonly INfcDevice _nfcDevice;
        private readonly IPageDialogService _dialogService;

        private readonly DelegateCommand _connectCommand;
        private readonly DelegateCommand _documentationCommand;

        #endregion

        #region Public properties

        public ICommand ConnectCommand => _connectCommand;
        public ICommand DocumentationCommand => _documentationCommand;

        #endregion

        #region Constructor

        public StartPageViewModel(INavigationService navigationService, INfcDevice nfcDevice, IPageDialogService dialogService)
        {
            _navigationService = navigationService;
            _nfcDevice = nfcDevice;
            _dialogService = dialogService;
            _connectCommand = new DelegateCommand(ExecuteConnectCommand);
            _documentationCommand = new DelegateCommand(ExecuteDocumentationCommand);
        }

        #endregion

        #region Execute Commands

        private async void ExecuteDocumentationCommand()
        {
            await _navigationService.NavigateAsync("DocumentationPage");
        }

        private async void ExecuteConnectCommand()
        {
            // When NFC is unsupported, the command only shows an information alert and goes no
            // further.
            if (!_nfcDevice.IsNfcSupported())
            {
                await _dialogService.DisplayAlertAsync(Resources.Dialog_AlertTitle, Resources.StartPage_NfcNotSupportedAlert, Resources.Button_Cancel);
            }
            else if (!_nfcDevice.IsNfcEnabled())
            {
                // The prompt returns true for the enable button. Opening the settings does not
                // navigate, so the user must run Connect again once NFC is on.
                bool shouldActivateNow = await _dialogService.DisplayAlertAsync(Resources.Dialog_AlertTitle, Resources.StartPage_NfcEnabledQuestion, Resources.StartPage_NfcEnableButton, Resources.Button_Cancel);

                if (shouldActivateNow)
                {
                    _nfcDevice.OpenSettings();
                }
            }
            else
            {
                // The connect page is opened with no parameters, unlike the write flows that pass
                // TagToWrite and WriteMode.
                await _navigationService.NavigateAsync("ConnectPage");
            }
        }

        #endregion

        #region Public methods
        
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        #endregion
    }
}
