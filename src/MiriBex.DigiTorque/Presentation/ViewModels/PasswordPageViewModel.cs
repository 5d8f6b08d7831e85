/*
 * Lets the user set or clear the password of a read tag by handing an edited copy to the connect
 * page for writing. OnNavigatingTo first receives the tag and keeps it alongside a separate copy
 * that Save edits. The connect page later returns with a success flag, and the copy then becomes
 * the new current tag. OnNavigatedFrom always passes the current tag back, so the previous page
 * sees the written state.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using MiriBex.DigiTorque.Properties;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Windows.Input;

namespace MiriBex.DigiTorque.Presentation.ViewModels
{
    public class PasswordPageViewModel : BindableBase, INavigationAware
    {
        #region Private fields

        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _dialogService;
        private DigiTorqueNfcATag _currentTag;
        private DigiTorqueNfcATag _tagToWrite;
        private string _password;

        private readonly DelegateCommand _saveCommand;

        #endregion

        #region Public properties

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public ICommand SaveCommand => _saveCommand;

        #endregion

        #region Constructor

        public PasswordPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;

            _saveCommand = new DelegateCommand(ExecuteSaveCommand);
        }

        #endregion

        #region Public methods

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Before a confirmed write this is still the tag as originally read, so backing out
            // without saving returns it unchanged.
            parameters.Add("ReadTag", _currentTag);
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }

        public async void OnNavigatingTo(INavigationParameters parameters)
        {
            // ReadTag is tested first, so a return that carries both parameters is treated as a
            // fresh load.
            if (parameters.TryGetValue("ReadTag", out DigiTorqueNfcATag tag))
            {
                _currentTag = tag;
                _tagToWrite = new DigiTorqueNfcATag(tag);
            }

            else if (parameters.TryGetValue("SuccesfullWritten", out bool succesfullWriting) && succesfullWriting)
            {
                // This branch needs a prior load, because _tagToWrite is only created in the
                // branch above.
                _tagToWrite.SetupRawData();
                _currentTag = new DigiTorqueNfcATag(_tagToWrite);
                await _dialogService.DisplayAlertAsync(Resources.Dialog_AlertTitle, Resources.PasswordPage_PasswordChangedNotification, Resources.Button_Ok);
                await _navigationService.GoBackAsync();
            }
        }

        #endregion

        #region Execute Commands

        private async void ExecuteSaveCommand()
        {
            // A blank entry is normalized to an empty string, so clearing the field writes an
            // empty password rather than null.
            _tagToWrite.Password = string.IsNullOrEmpty(Password) ? string.Empty : Password;

            var parameters = new NavigationParameters();
            parameters.Add("TagToWrite", _tagToWrite);
            parameters.Add("WriteMode", NfcWriteMode.Password);
            await _navigationService.NavigateAsync("ConnectPage", parameters);
        }

        #endregion
    }
}
