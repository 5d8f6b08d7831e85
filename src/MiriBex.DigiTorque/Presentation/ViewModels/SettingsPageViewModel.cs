/*
 * Edits the personalization text, measurement unit and recalibration date of a read tag and sends
 * them to the connect page for writing. A received tag is kept as the current tag and copied into
 * _tagToWrite, whose values fill the bound properties. Save copies the properties back into that
 * copy and navigates away. A success flag on return promotes the copy to the current tag. Modified
 * compares the properties against the copy plus a sync flag, so it stays true from Save until a
 * write is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

using MiriBex.DigiTorque.Properties;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using System.Threading.Tasks;
using Prism.Services;
using MiriBex.DigiTorque.Infrastructure.Nfc;

namespace MiriBex.DigiTorque.Presentation.ViewModels
{
    public class SettingsPageViewModel : BindableBase, INavigationAware
    {
        #region Private fields

        private readonly IPageDialogService _dialogService;
        private readonly INavigationService _navigationService;

        private readonly DelegateCommand _saveCommand;

        /// <summary>
        /// This flag is true only after loading from a tag or after a confirmed write. Save clears
        /// it when edits were pending, which keeps Modified true while the write is unconfirmed.
        /// </summary>
        private bool _arePropertiesSynchWithTagRawData;

        private string _company;

        private DigiTorqueNfcATag _currentTag;

        private string _division;

        private string _firstname;

        private string _internalDescription;

        private string _lastname;

        private string _measUnit;

        private DateTime _recalibrationDate;

        private DigiTorqueNfcATag _tagToWrite;

        #endregion

        #region Public properties

        public string Company
        {
            get => _company;
            set
            {
                // Input longer than the tag field is rejected, counted in UTF-8 bytes rather than
                // characters: "Müller" is six characters but seven bytes, since ü takes two.
                // Raising PropertyChanged without storing makes the bound control reread the old
                // value and drop the typed text. GetByteCount throws on null, so the value must
                // not be null.
                if (Encoding.UTF8.GetByteCount(value) > NfcMemoryMap.Company_len)
                {
                    RaisePropertyChanged(nameof(Company));
                    return;
                }

                if (SetProperty(ref _company, value))
                {
                    // Every accepted change announces Modified again, because Modified is computed
                    // rather than stored.
                    RaisePropertyChanged(nameof(Modified));
                }
            }
        }

        public string Division
        {
            get => _division;
            set
            {
                // Same UTF-8 byte limit as Company, checked against the Division field size.
                if (Encoding.UTF8.GetByteCount(value) > NfcMemoryMap.Division_len)
                {
                    RaisePropertyChanged(nameof(Division));
                    return;
                }

                if (SetProperty(ref _division, value))
                {
                    RaisePropertyChanged(nameof(Modified));
                }
            }
        }

        public string Firstname
        {
            get => _firstname;
            set
            {
                // Same UTF-8 byte limit as Company, checked against the Firstname field size.
                if (Encoding.UTF8.GetByteCount(value) > NfcMemoryMap.Firstname_len)
                {
                    RaisePropertyChanged(nameof(Firstname));
                    return;
                }

                if (SetProperty(ref _firstname, value))
                {
                    RaisePropertyChanged(nameof(Modified));
                }
            }
        }

        public string InternalDescription
        {
            get => _internalDescription;
            set
            {
                // Same UTF-8 byte limit as Company, checked against the InternalDescription field
                // size.
                if (Encoding.UTF8.GetByteCount(value) > NfcMemoryMap.InternalDesc_len)
                {
                    RaisePropertyChanged(nameof(InternalDescription));
                    return;
                }

                if (SetProperty(ref _internalDescription, value))
                {
                    RaisePropertyChanged(nameof(Modified));
                }
            }
        }

        public string Lastname
        {
            get => _lastname;
            set
            {
                // Same UTF-8 byte limit as Company, checked against the Lastname field size.
                if (Encoding.UTF8.GetByteCount(value) > NfcMemoryMap.Lastname_len)
                {
                    RaisePropertyChanged(nameof(Lastname));
                    return;
                }

                if (SetProperty(ref _lastname, value))
                {
                    RaisePropertyChanged(nameof(Modified));
                }
            }
        }

        public string MeasUnit
        {
            get => _measUnit;
            set
            {
                if (SetProperty(ref _measUnit, value))
                {
                    RaisePropertyChanged(nameof(Modified));
                }
            }
        }

        /// <summary>
        /// Display strings offered for MeasUnit, metric first; Modified and Save treat any other
        /// string as imperial.
        /// </summary>
        public IEnumerable<string> MeasureUnits { get; }

        public bool Modified
        {
            get
            {
                // Without a loaded tag nothing can differ, so Modified is false.
                if (_tagToWrite != null)
                {
                    // Only the exact metric resource string maps to Metric; every other value,
                    // including null, counts as Imperial.
                    MeasureUnits measUnit = MeasUnit == Resources.MeasUnit_Metric ? Infrastructure.Nfc.Tag.MeasureUnits.Metric : Infrastructure.Nfc.Tag.MeasureUnits.Imperial;

                    // For example, editing Firstname makes the first comparison fail, so Modified
                    // is true. After Save the fields match _tagToWrite again, but the sync flag is
                    // false, so Modified stays true until the write succeeds. These Equals calls
                    // need non-null strings on _tagToWrite.
                    return !(_tagToWrite.Firstname.Equals(Firstname) &&
                             _tagToWrite.Lastname.Equals(Lastname) &&
                             _tagToWrite.Company.Equals(Company) &&
                             _tagToWrite.Division.Equals(Division) &&
                             _tagToWrite.InternalDescription.Equals(InternalDescription) &&
                             _tagToWrite.MeasUnit == measUnit &&
                             _tagToWrite.ReCalibDate_Day == RecalibrationDate.Day &&
                             _tagToWrite.ReCalibDate_Month == RecalibrationDate.Month &&
                             _tagToWrite.ReCalibDate_Year == RecalibrationDate.Year &&
                             _arePropertiesSynchWithTagRawData);
                }

                return false;
            }
        }

        public DateTime RecalibrationDate
        {
            get => _recalibrationDate;
            set
            {
                if (SetProperty(ref _recalibrationDate, value))
                {
                    RaisePropertyChanged(nameof(Modified));
                }
            }
        }

        public ICommand SaveCommand => _saveCommand;

        #endregion

        #region Contructor

        public SettingsPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        {
            _saveCommand = new DelegateCommand(ExecuteSaveCommand);
            _navigationService = navigationService;

            MeasureUnits = new List<string>
            {
                Resources.MeasUnit_Metric,
                Resources.MeasUnit_Imperial
            };

            _dialogService = dialogService;
        }

        #endregion

        #region Public methods

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // This always hands back _currentTag, which changes only on a new load or a confirmed
            // write, so leaving after an unwritten edit returns the last read or written tag.
            parameters.Add("ReadTag", _currentTag);
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public async void OnNavigatingTo(INavigationParameters parameters)
        {
            // TryGetValue leaves tag null when the key is absent, which moves control on to the
            // success check.
            parameters.TryGetValue("ReadTag", out DigiTorqueNfcATag tag);
            if (tag != null)
            {
                _currentTag = tag;
                _tagToWrite = new DigiTorqueNfcATag(tag);
                SetPropertiesFromTag();
            }

            else if (parameters.TryGetValue("SuccesfullWritten", out bool succesfullWriting) && succesfullWriting)
            {
                // The flag is set before the Modified notification, so the refreshed value reads
                // false when the fields match the written copy.
                _arePropertiesSynchWithTagRawData = true;
                _tagToWrite.SetupRawData();
                _currentTag = new DigiTorqueNfcATag(_tagToWrite);
                RaisePropertyChanged(nameof(Modified));

                await _navigationService.GoBackAsync();
            }
        }

        public Task<bool> ShouldEditRecalibrationDate()
        {
            // The task resolves to true when the modify button is pressed and false on cancel;
            // this method only asks and changes no state.
            return _dialogService.DisplayAlertAsync(Resources.Dialog_AlertTitle, Resources.SettingsPage_ModifyRecalibrationDateQuestion, Resources.Button_Modify, Resources.Button_Cancel);
        }

        #endregion

        #region Execute Commands

        private async void ExecuteSaveCommand()
        {
            // The check runs before the fields are copied, because copying makes them equal to
            // _tagToWrite and would hide the pending edits. When nothing changed, the flag keeps
            // its value and the write still proceeds.
            if (Modified)
            {
                _arePropertiesSynchWithTagRawData = false;
            }

            _tagToWrite.Firstname = Firstname;
            _tagToWrite.Lastname = Lastname;
            _tagToWrite.Company = Company;
            _tagToWrite.Division = Division;
            _tagToWrite.InternalDescription = InternalDescription;
            // The DateTime parts always fit: day and month are at most 31 and 12, and years up to
            // 9999 fit a ushort.
            _tagToWrite.ReCalibDate_Day = (byte)RecalibrationDate.Day;
            _tagToWrite.ReCalibDate_Month = (byte)RecalibrationDate.Month;
            _tagToWrite.ReCalibDate_Year = (ushort)RecalibrationDate.Year;
            MeasureUnits measurementUnit = MeasUnit == Resources.MeasUnit_Metric ? Infrastructure.Nfc.Tag.MeasureUnits.Metric : Infrastructure.Nfc.Tag.MeasureUnits.Imperial;

            _tagToWrite.MeasUnit = measurementUnit;
            _tagToWrite.ValueChanged = true;

            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("TagToWrite", _tagToWrite);
            parameters.Add("WriteMode", NfcWriteMode.Personalization);
            await _navigationService.NavigateAsync("ConnectPage", parameters);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Fills the bound properties through their setters, so text over a field's byte limit is
        /// not loaded and that property keeps its prior value.
        /// </summary>
        private void SetPropertiesFromTag()
        {
            Firstname = _tagToWrite.Firstname;
            Lastname = _tagToWrite.Lastname;
            Company = _tagToWrite.Company;
            Division = _tagToWrite.Division;
            InternalDescription = _tagToWrite.InternalDescription;
            MeasUnit = _tagToWrite.MeasUnit == Infrastructure.Nfc.Tag.MeasureUnits.Metric ? Resources.MeasUnit_Metric : Resources.MeasUnit_Imperial;
            try
            {
                RecalibrationDate = new DateTime(_tagToWrite.ReCalibDate_Year, _tagToWrite.ReCalibDate_Month,
                                                 _tagToWrite.ReCalibDate_Day);
            }
            catch (ArgumentOutOfRangeException)
            {
                // An impossible date, such as on a tool that was never recalibrated, leaves the
                // date unset until one is chosen.
            }
            // Each setter above raised Modified while the flag could still be false. Setting the
            // flag and raising Modified once more gives the view the final value, normally false
            // for a freshly loaded tag.
            _arePropertiesSynchWithTagRawData = true;
            RaisePropertyChanged(nameof(Modified));
        }

        #endregion
    }
}
