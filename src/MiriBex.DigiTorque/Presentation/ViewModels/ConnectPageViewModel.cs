/*
 * Runs a page that waits for an NFC tag tap and then either reads the tag or writes prepared
 * settings to it. OnNavigatedTo picks the mode, enables reading and subscribes to the device's
 * read and read-failure events, and OnNavigatedFrom undoes all three. In read mode, a tag that is
 * read plays a sound, shows ReadDoneOK for 700 ms and navigates to HomePage with the tag as
 * "ReadTag". In write mode, only a tag whose Uid matches the prepared tag is overwritten and
 * written, and a DoneOK result goes back with "SuccesfullWritten". TagState is the bindable
 * status, and short-lived failure states fall back to ConnectingReading after one second.
 */
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using MiriBex.DigiTorque.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;

namespace MiriBex.DigiTorque.Presentation.ViewModels
{
    public class ConnectPageViewModel : BindableBase,
        INavigationAware
    {
        private readonly INfcDevice _nfcDevice;
        private readonly INavigationService _navigationService;
        
        // Write tag mode:
        private DigiTorqueNfcATag _digiTorqueNfcATagToWrite;
        /// <summary>
        /// Set only together with a tag to write in OnNavigatedTo, and passed unchanged to
        /// RequestWriteSettingsToTagAsync.
        /// </summary>
        private NfcWriteMode _nfcWriteMode;
        /// <summary>
        /// Nothing in this class sets this back to false, so once a tag to write has arrived, this
        /// instance keeps handling taps as writes.
        /// </summary>
        private bool _isWritingTagMode;

        private TagState _tagState;
        public TagState TagState
        {
            get { return _tagState; }
            set { SetProperty(ref _tagState, value); }
        }

        public ConnectPageViewModel(INfcDevice nfcDevice, INavigationService navigationService)
        {
            _nfcDevice = nfcDevice ?? throw new ArgumentNullException(nameof(nfcDevice));
            _navigationService = navigationService;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Reading stops first, then the state is reset so the next visit starts from
            // ConnectingReading, and last the handlers are detached so a late event cannot reach
            // this page.
            _nfcDevice.DisableRead();

            TagState = TagState.ConnectingReading;

            _nfcDevice.DigiTorqueTagRead -= HandleDigiTorqueTagRead;
            _nfcDevice.NfcTagReadFailed -= HandleNfcTagReadFailed;
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            TagState = TagState.ConnectingReading;
            // When the key is absent, TryGetValue leaves the variable null and the page stays in
            // read mode.
            parameters.TryGetValue("TagToWrite", out DigiTorqueNfcATag digiTorqueNfcATagToWrite);
            if (digiTorqueNfcATagToWrite != null)
            {
                _digiTorqueNfcATagToWrite = digiTorqueNfcATagToWrite;
                _isWritingTagMode = true;

                // GetValue is read only in write mode, so the caller must send "WriteMode"
                // alongside "TagToWrite".
                _nfcWriteMode = parameters.GetValue<NfcWriteMode>("WriteMode");
            }

            // Subscribing after every visit pairs with the unsubscribe in OnNavigatedFrom, so a
            // handler is never attached twice.
            _nfcDevice.EnableRead();
            _nfcDevice.DigiTorqueTagRead += HandleDigiTorqueTagRead;
            _nfcDevice.NfcTagReadFailed += HandleNfcTagReadFailed;
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        private async void HandleDigiTorqueTagRead(object sender, DigiTorqueTagReadEventArgs e)
        {
            if (_isWritingTagMode)
            {
                // do not write if uids do not match
                if (string.Compare(e.ReadTag.Uid, _digiTorqueNfcATagToWrite.Uid) != 0)
                {
                    _nfcDevice.PlayFailureSound();

                    // The call is not awaited, so the handler returns at once while NotReadTag
                    // stays visible for one second.
                    SetTemporaryTagState(TagState.NotReadTag);
                }
                else
                {
                    // Guards against another read event arriving during the 700 ms pause before
                    // GoBackAsync, which would otherwise write the tag a second time.
                    if (TagState != TagState.WriteDoneOK)
                    {
                        // setup to write
                        e.ReadTag.Firstname = _digiTorqueNfcATagToWrite.Firstname;
                        e.ReadTag.Lastname = _digiTorqueNfcATagToWrite.Lastname;
                        e.ReadTag.Company = _digiTorqueNfcATagToWrite.Company;
                        e.ReadTag.Division = _digiTorqueNfcATagToWrite.Division;
                        e.ReadTag.InternalDescription = _digiTorqueNfcATagToWrite.InternalDescription;
                        e.ReadTag.MeasUnit = _digiTorqueNfcATagToWrite.MeasUnit;
                        e.ReadTag.ValueChanged = _digiTorqueNfcATagToWrite.ValueChanged;
                        e.ReadTag.ReCalibDate_Day = _digiTorqueNfcATagToWrite.ReCalibDate_Day;
                        e.ReadTag.ReCalibDate_Month = _digiTorqueNfcATagToWrite.ReCalibDate_Month;
                        e.ReadTag.ReCalibDate_Year = _digiTorqueNfcATagToWrite.ReCalibDate_Year;
                        e.ReadTag.CalibMeasLow = _digiTorqueNfcATagToWrite.CalibMeasLow;
                        e.ReadTag.CalibTorqueLow = _digiTorqueNfcATagToWrite.CalibTorqueLow;
                        e.ReadTag.CalibMeasHigh = _digiTorqueNfcATagToWrite.CalibMeasHigh;
                        e.ReadTag.CalibTorqueHigh = _digiTorqueNfcATagToWrite.CalibTorqueHigh;
                        e.ReadTag.CorrGain = _digiTorqueNfcATagToWrite.CorrGain;
                        e.ReadTag.CorrOffset = _digiTorqueNfcATagToWrite.CorrOffset;
                        e.ReadTag.Password = _digiTorqueNfcATagToWrite.Password;
                        // Called only after every field has been copied, so it works on the new
                        // values and not on what the tag held before.
                        e.ReadTag.SetupRawData();

                        // Any result other than DoneOK counts as a failure and leaves the page
                        // waiting for another tap.
                        if (await _nfcDevice.RequestWriteSettingsToTagAsync(e.ReadTag, _nfcWriteMode) == NfcResult.DoneOK)
                        {
                            // yay, everything worked out
                            _nfcDevice.PlaySuccessSound();

                            // Set before the pause so that the success state is visible for the
                            // whole 700 ms.
                            TagState = TagState.WriteDoneOK;

                            // let the visual feedback work a bit
                            await Task.Factory.StartNew(() =>
                            {
                                // The 700 ms sleep runs on a pool thread, so the UI thread stays
                                // free while the success state is shown.
                                System.Threading.Thread.Sleep(700);
                            });

                            var param = new NavigationParameters
                            {
                                { "SuccesfullWritten", true }
                            };
                            await _navigationService.GoBackAsync(param);
                        }
                        else
                        {
                            _nfcDevice.PlayFailureSound();

                            SetTemporaryTagState(TagState.Failed);
                        }
                    }
                }
            }
            else
            {
                // Stops a repeated read during the 700 ms delay from playing the sound again and
                // starting a second navigation to HomePage.
                if (TagState != TagState.ReadDoneOK)
                {
                    // Everything went well
                    _nfcDevice.PlaySuccessSound();

                    TagState = TagState.ReadDoneOK;

                    // Wait until we display the visual feedback
                    await Task.Delay(700);

                    var param = new NavigationParameters
                    {
                        { "ReadTag", e.ReadTag }
                    };
                    // HomePageViewModel takes the tag from "ReadTag" in its OnNavigatedTo.
                    await _navigationService.NavigateAsync("HomePage", param);
                }
            }
        }

        private void HandleNfcTagReadFailed(object sender, NfcTagReadFailedEventArgs e)
        {
            // Read failures never change the mode and leave the page ready for the next tap.
            SetTemporaryTagState(TagState.Failed);
        }

        /// <summary>
        /// Fire-and-forget: if it is called again within the second, the earlier call's reset can
        /// bring back ConnectingReading before the newer state's second is over.
        /// </summary>
        private async void SetTemporaryTagState(TagState tagState)
        {
            TagState = tagState;

            // Wait until we display the visual feedback
            await Task.Delay(1000);

            TagState = TagState.ConnectingReading;
        }
    }
}
