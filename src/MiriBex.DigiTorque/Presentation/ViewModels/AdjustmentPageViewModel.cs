/*
 * Drives a two-step torque adjustment of an NFC tag. The page receives a read tag under "ReadTag",
 * shows the lower adjustment target first and the upper target after Continue. Save turns the
 * entered calibration values into raw values on a second tag instance, then opens ConnectPage to
 * write it. When navigation comes back with "SuccesfullWritten" true, that instance becomes the
 * current tag, a confirmation is shown and the page goes back, passing the current tag onward as
 * "ReadTag".
 */
using System.Windows.Input;

using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;

using MiriBex.DigiTorque.Properties;
using MiriBex.DigiTorque.Domain;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using MiriBex.DigiTorque.Infrastructure.Nfc;

namespace MiriBex.DigiTorque.Presentation.ViewModels
{
    public class AdjustmentPageViewModel : BindableBase, INavigationAware
    {
        // State constants
        private const string _part1State = "Part1";
        private const string _part2State = "Part2";

        // Injected objects
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _dialogService;
        private readonly IMeasureTypeProvider _measureTypeProvider;
        private readonly IAdjustmentTorqueProvider _adjustmentTorqueProvider;
        private readonly IAdjustmentTorqueRawValueCalculator _adjustmentTorqueRawValueCalculator;

        // Class variables
        private DigiTorqueNfcATag _currentTag;
        /// <summary>
        /// A separate instance built from the read tag, so calibration edits stay off _currentTag
        /// until the write succeeds.
        /// </summary>
        private DigiTorqueNfcATag _tagToWrite;

        private string _title;
        public string Title
        {
            get => _title;
            private set => SetProperty(ref _title, value);
        }

        private string _state;
        public string State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        private bool _isValid;
        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        private string _infoAdjustmentValue;
        public string InfoAdjustmentValue
        {
            get => _infoAdjustmentValue;
            set => SetProperty(ref _infoAdjustmentValue, value);
        }

        private string _infoMeasuredValue;
        public string InfoMeasuredValue
        {
            get => _infoMeasuredValue;
            set => SetProperty(ref _infoMeasuredValue, value);
        }

        private double _lowerCalibrationValue;
        public double LowerCalibrationValue
        {
            get => _lowerCalibrationValue;
            set => SetProperty(ref _lowerCalibrationValue, value);
        }

        private double _upperCalibrationValue;
        public double UpperCalibrationValue
        {
            get => _upperCalibrationValue;
            set => SetProperty(ref _upperCalibrationValue, value);
        }

        private readonly DelegateCommand _continueCommand;
        public ICommand ContinueCommand => _continueCommand;

        private readonly DelegateCommand _saveCommand;
        public ICommand SaveCommand => _saveCommand;

        public AdjustmentPageViewModel(INavigationService navigationService, IPageDialogService dialogService, 
            IMeasureTypeProvider measureTypeProvider, IAdjustmentTorqueProvider adjustmentTorqueProvider,
            IAdjustmentTorqueRawValueCalculator adjustmentTorqueRawValueCalculator)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _measureTypeProvider = measureTypeProvider;
            _adjustmentTorqueProvider = adjustmentTorqueProvider;
            _adjustmentTorqueRawValueCalculator = adjustmentTorqueRawValueCalculator;

            Title = Resources.AdjustmentPage_TitlePart1;
            State = _part1State;

            // ObservesProperty re-evaluates CanExecute whenever IsValid changes, so both commands
            // enable and disable together.
            _continueCommand = new DelegateCommand(ExecuteContinueCommand, CanExecuteContinueCommand).ObservesProperty(() => IsValid);
            _saveCommand = new DelegateCommand(ExecuteSaveCommand, CanExecuteSaveCommand).ObservesProperty(() => IsValid);
        }

        #region Implementation of INavigationAware

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Hands the current tag to the previous page under the same key it arrived with; after
            // a successful write this is the updated tag.
            parameters.Add("ReadTag", _currentTag);
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public async void OnNavigatingTo(INavigationParameters parameters)
        {
            // The first arrival carries the tag read by the previous page; a return from
            // ConnectPage carries the write result instead.
            if(parameters.TryGetValue("ReadTag", out DigiTorqueNfcATag parameterTag))
            {
                _currentTag = parameterTag;
                _tagToWrite = new DigiTorqueNfcATag(parameterTag);

                try
                {
                    var lowerValue = _adjustmentTorqueProvider.GetLower(_currentTag);
                    var measureTypeName = _measureTypeProvider.GetDisplayName(_currentTag);

                    // The "0.###" format keeps at most three decimals, so 12.5 shows as "12.5" and
                    // 3.14159 as "3.142".
                    InfoAdjustmentValue = string.Format(Resources.AdjustmentPage_InfoAdjustmentValueM1, $"{lowerValue:0.###} {measureTypeName}");
                    InfoMeasuredValue = string.Format(Resources.AdjustmentPage_InfoMeasuredValue, measureTypeName);

                    IsValid = true;
                }
                catch (InvalidConfigurationException)
                {
                    // Bad tag configuration leaves IsValid false, which disables both Continue and
                    // Save.
                    IsValid = false;
                }
            }
            else if(parameters.TryGetValue("SuccesfullWritten", out bool success) && success)
            {
                // Raw data is set up before building _currentTag from _tagToWrite, so the new
                // current tag carries the written values.
                _tagToWrite.SetupRawData();
                _currentTag = new DigiTorqueNfcATag(_tagToWrite);

                await _dialogService.DisplayAlertAsync(Resources.Dialog_AlertTitle, Resources.AdjustmentPage_AdjustmentChangedNotification, Resources.Button_Ok);
                // Going back runs OnNavigatedFrom, which passes the refreshed _currentTag to the
                // previous page.
                await _navigationService.GoBackAsync();
            }
        }

        #endregion

        private void ExecuteContinueCommand()
        {
            Title = Resources.AdjustmentPage_TitlePart2;

            // The second step shows the upper target; switching State to "Part2" lets the view
            // show the upper calibration input.
            var upperValue = _adjustmentTorqueProvider.GetUpper(_currentTag);
            var measureTypeName = _measureTypeProvider.GetDisplayName(_currentTag);
            
            InfoAdjustmentValue = string.Format(Resources.AdjustmentPage_InfoAdjustmentValueM2, $"{upperValue:0.###} {measureTypeName}");
            State = _part2State;
        }

        private bool CanExecuteContinueCommand()
        {
            return IsValid;
        }

        private async void ExecuteSaveCommand()
        {
            // Both raw values are computed into _tagToWrite only, leaving _currentTag unchanged
            // until the write is confirmed.
            _adjustmentTorqueRawValueCalculator.CalculateLower(LowerCalibrationValue, _tagToWrite);
            _adjustmentTorqueRawValueCalculator.CalculateUpper(UpperCalibrationValue, _tagToWrite);

            // Marks the tag as modified before it is handed to ConnectPage.
            _tagToWrite.ValueChanged = true;

            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("TagToWrite", _tagToWrite);
            // Adjustment mode tells ConnectPage what kind of write to perform; success is reported
            // back through "SuccesfullWritten".
            navigationParameters.Add("WriteMode", NfcWriteMode.Adjustment);

            await _navigationService.NavigateAsync("ConnectPage", navigationParameters);
        }

        private bool CanExecuteSaveCommand()
        {
            return IsValid;
        }
    }
}
