/*
 * Reads and writes DigiTorque NFC-A tags through Android reader mode. EnableRead registers this
 * object as the reader callback. Each discovered tag is then connected and checked with a
 * GET_VERSION reply. It is authenticated with a password built from its UID, read in page chunks
 * and parsed, and the outcome is raised as DigiTorqueTagRead or NfcTagReadFailed on the main
 * thread. The last NFC-A tag is kept in a field, still connected, so
 * RequestWriteSettingsToTagAsync can later write pages to it. Initialize must supply the activity
 * before reading is enabled. OnPause and OnResume suspend reader mode and restore it only while
 * reading is requested.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Media;
using Android.Nfc;
using Android.Nfc.Tech;
using Android.OS;
using MiriBex.DigiTorque.Infrastructure.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using MiriBex.DigiTorque.Nfc;
using XForms = Xamarin.Forms;

namespace MiriBex.DigiTorque.Android.Nfc
{
    /// <summary>
    /// Android implementation of NFC device.
    /// </summary>
    internal sealed class NfcDevice : Java.Lang.Object, INfcDevice, NfcAdapter.IReaderCallback
    {
        #region Events

        /// <summary>
        /// Occurs when a DigiTorque tag has been successfully read.
        /// </summary>
        public event EventHandler<DigiTorqueTagReadEventArgs> DigiTorqueTagRead;

        /// <summary>
        /// Occurs when a tag could not be read.
        /// </summary>
        public event EventHandler<NfcTagReadFailedEventArgs> NfcTagReadFailed;

        #endregion

        #region Methods

        /// <summary>
        /// Disables read mode.
        /// </summary>
        public void DisableRead()
        {
            // The flag is cleared first so that a later OnResume does not turn reader mode back
            // on.
            _isReadEnabled = false;

            Disable();
        }

        /// <summary>
        /// Enables read mode.
        /// </summary>
        public void EnableRead()
        {
            // Enable throws when Initialize has not run or the device has no NFC adapter, and then
            // the flag stays false. If Enable returns false because NFC is switched off, the flag
            // is still set, so OnResume tries again.
            Enable();

            _isReadEnabled = true;
        }

        /// <summary>
        /// Each call creates its own MediaPlayer, which releases itself when playback ends. The
        /// sound and vibration accompany every read failure in this class.
        /// </summary>
        public void PlayFailureSound()
        {
            // Trigger vibration.
            Xamarin.Essentials.Vibration.Vibrate();

            // Play audio.
            MediaPlayer mediaPlayer = MediaPlayer.Create(global::Android.App.Application.Context, Resource.Raw.Error);
            mediaPlayer.Completion += (sender, e) => mediaPlayer.Release();
            mediaPlayer.Start();
        }

        /// <summary>
        /// Same as the failure feedback, but with the confirm sound.
        /// </summary>
        public void PlaySuccessSound()
        {
            // Trigger vibration.
            Xamarin.Essentials.Vibration.Vibrate();

            // Play audio.
            MediaPlayer mediaPlayer = MediaPlayer.Create(global::Android.App.Application.Context, Resource.Raw.Confirm);
            mediaPlayer.Completion += (sender, e) => mediaPlayer.Release();
            mediaPlayer.Start();
        }

        /// <summary>
        /// Must run before EnableRead, OpenSettings or an OnResume while reading is requested. The
        /// adapter is null on devices without NFC, which IsNfcSupported reports.
        /// </summary>
        public void Initialize(global::Android.App.Activity activity)
        {
            _activity = activity ?? throw new ArgumentNullException(nameof(activity));

            // Load NFC adapter.
            _nfcAdapter = NfcAdapter.GetDefaultAdapter(_activity);
        }

        /// <summary>
        /// Gets a value indicating whether NFC is enabled.
        /// </summary>
        public bool IsNfcEnabled()
        {
            // False both when the device has no adapter and when NFC is switched off.
            return _nfcAdapter?.IsEnabled ?? false;
        }
        
        /// <summary>
        /// Gets a value indicating whether NFC is supported.
        /// </summary>
        public bool IsNfcSupported()
        {
            return _nfcAdapter != null;
        }
        
        /// <summary>
        /// Android calls this from reader mode off the UI thread, which is why results are raised
        /// through Invoke. A null tag is ignored without any event.
        /// </summary>
        void NfcAdapter.IReaderCallback.OnTagDiscovered(global::Android.Nfc.Tag tag)
        {
            if (tag == null) return;

            // The UID is used both to build the authentication password and to create the
            // DigiTorqueNfcATag.
            byte[] tagId = tag.GetId();

            // Retrieve the NFC A tag. (The only type used at the moment).
            _nfcATag = NfcA.Get(tag);

            // The tag is stored so RequestWriteSettingsToTagAsync can write to the last discovered
            // tag. A non NFC-A tag sets the field to null, so a later write returns NoTagConnected.
            if (_nfcATag != null)
            {
                // Tag discovered, read the tag.
                ReadAndForwardDigiTorqueTag(tagId, _nfcATag);
            }
            else
            {
                // Read failure, tag not supported.
                NfcTagReadFailedEventArgs args = new NfcTagReadFailedEventArgs(NfcResult.InvalidTag);
                Invoke(NfcTagReadFailed, args);
                PlayFailureSound();
            }
        }

        /// <summary>
        /// Opens system settings.
        /// </summary>
        public void OpenSettings()
        {
            var intent = new global::Android.Content.Intent(global::Android.Provider.Settings.ActionNfcSettings);
            // Uses the activity stored by Initialize.
            _activity.StartActivity(intent);
        }

        /// <summary>
        /// Writes, page by page, only the memory regions of the chosen mode to the tag stored by
        /// the last discovery, then writes the ValueChanged page. It relies on the connection that
        /// ReadAndForwardDigiTorqueTag opened. DoneOK means every write transceive finished without
        /// an IOException. Other exceptions, such as a region running past RawData in Array.Copy,
        /// reach the caller.
        /// </summary>
        public async Task<NfcResult> RequestWriteSettingsToTagAsync(DigiTorqueNfcATag tagToWrite, NfcWriteMode nfcWriteMode)
        {
            // This stays NoTagConnected when the tag is gone, not connected, or gives an unexpected
            // GET_VERSION reply.
            NfcResult nfcResult = NfcResult.NoTagConnected;

            try
            {
                // Check that the tag is still in reading range (and activated).
                if (_nfcATag != null && _nfcATag.IsConnected == true)
                {
                    // Check that the tag is detected by checking for reply of GET_VERSION command.
                    byte[] res = _nfcATag.Transceive(new GetVersionCmd().ToCmd());

                    if (GetVersionCmd.IsExpectedTag(res))
                    {
                        // Prepare for writing temporary array.
                        byte[] tmpArray = new byte[tagToWrite.PageLen]; 
                        var writeOneBlockCmd = new WriteOnePageCmd();

                        // Determine the writing mode.
                        switch (nfcWriteMode)
                        {
                            // Write the personalization: owner texts, unit and recalibration date.
                            case NfcWriteMode.Personalization:
                                // Let's do it step by step of PAGE_LEN.
                                for (int i = 0; i < NfcMemoryMap.Firstname_len / tagToWrite.PageLen; ++i)
                                {
                                    // Page number is the region's byte index divided by PageLen,
                                    // plus i. For example, if PageLen were 4 and a region began at
                                    // byte 16 with 8 bytes, the loop would run twice: bytes 16–19
                                    // go to page 4 and bytes 20–23 to page 5. Integer division
                                    // drops any tail shorter than a page.
                                    int pageNr = (NfcMemoryMap.Firstname_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.Firstname_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    // The cast keeps only the low 8 bits of the page number.
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                for (int i = 0; i < NfcMemoryMap.Lastname_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.Lastname_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.Lastname_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                for (int i = 0; i < NfcMemoryMap.Company_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.Company_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.Company_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                for (int i = 0; i < NfcMemoryMap.Division_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.Division_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.Division_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                for (int i = 0; i < NfcMemoryMap.InternalDesc_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.InternalDesc_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.InternalDesc_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                for (int i = 0; i < 1; ++i)
                                {
                                    // A single iteration writes exactly one page at SI_IMP_index,
                                    // whatever the field's length.
                                    int pageNr = (NfcMemoryMap.SI_IMP_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.SI_IMP_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                // Pages are written in this order. An IOException partway through
                                // leaves the earlier pages written and the later ones unchanged,
                                // and the result is ConnectionLost.
                                for (int i = 0; i < NfcMemoryMap.ReCalibrationDate_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.ReCalibrationDate_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.ReCalibrationDate_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }
                                break;

                            // Write only the password.
                            case NfcWriteMode.Password:
                                // Only the password pages are written, followed by the
                                // ValueChanged page below.
                                for (int i = 0; i < NfcMemoryMap.Password_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.Password_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.Password_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }
                                break;

                            // Write the adjustment: calibration points, gain and offset.
                            case NfcWriteMode.Adjustment:
                                // The calibration pages are written in this fixed order, not by
                                // ascending address.
                                for (int i = 0; i < NfcMemoryMap.CalibMeasLow_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.CalibMeasLow_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.CalibMeasLow_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                for (int i = 0; i < NfcMemoryMap.CalibTorqueLow_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.CalibTorqueLow_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.CalibTorqueLow_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                for (int i = 0; i < NfcMemoryMap.CalibMeasHigh_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.CalibMeasHigh_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.CalibMeasHigh_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                for (int i = 0; i < NfcMemoryMap.CalibTorqueHigh_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.CalibTorqueHigh_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.CalibTorqueHigh_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                for (int i = 0; i < NfcMemoryMap.CorrGain_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.CorrGain_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.CorrGain_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }

                                for (int i = 0; i < NfcMemoryMap.CorrOffset_len / tagToWrite.PageLen; ++i)
                                {
                                    int pageNr = (NfcMemoryMap.CorrOffset_index / tagToWrite.PageLen) + i;
                                    Array.Copy(tagToWrite.RawData, NfcMemoryMap.CorrOffset_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                                    writeOneBlockCmd.PageNr = (byte)pageNr;
                                    res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                                }
                                break;
                        }
                        // Always written, whatever the mode.
                        for (int i = 0; i < 1; ++i)
                        {
                            // Written last, after the mode's pages. For a mode the switch does not
                            // handle, this is the only page written.
                            int pageNr = (NfcMemoryMap.ValueChanged_index / tagToWrite.PageLen) + i;
                            Array.Copy(tagToWrite.RawData, NfcMemoryMap.ValueChanged_index + (i * tagToWrite.PageLen), tmpArray, 0, tagToWrite.PageLen);
                            writeOneBlockCmd.PageNr = (byte)pageNr;
                            res = await _nfcATag.TransceiveAsync(writeOneBlockCmd.ToCmd(tmpArray));
                        }

                        nfcResult = NfcResult.DoneOK;
                    }
                }
            }
            catch (Java.IO.IOException)
            {
                // Any page sent before the exception keeps its new content.
                nfcResult = NfcResult.ConnectionLost;
            }

            return nfcResult;
        }

        /// <summary>
        /// Turns reader mode off but keeps _isReadEnabled, so OnResume can restore it.
        /// </summary>
        internal void OnPause()
        {
            Disable();
        }

        internal void OnResume()
        {
            if (_isReadEnabled)
            {
                Enable();
            }
        }

        /// <summary>
        /// Authenticates the tag.
        /// </summary>
        private bool AuthenticateDigiTorqueTag(byte[] uid, NfcA nfcATag)
        {
            // Builds a 4-byte password from UID bytes 1 to 4, each XORed with a fixed constant,
            // and sends it. The tag is accepted only when the 2-byte acknowledgement equals UID
            // bytes 5 and 6. A wrong UID length, a reply GetData rejects or a mismatch returns
            // false without an event. Only an IOException raises AuthenticationFailed here.
            var isAuthenticated = false;

            // A UID of any other length is never authenticated.
            if (uid.Length == DigiTorqueNfcATag.UidLength)
            {
                // Assemble authentication password from UID.
                var pwdBytes = new byte[4];
                var pwdAck = new byte[2];
                pwdBytes[0] = (byte)(uid[1] ^ 0x50);
                pwdBytes[1] = (byte)(uid[2] ^ 0x42);
                pwdBytes[2] = (byte)(uid[3] ^ 0x53);
                pwdBytes[3] = (byte)(uid[4] ^ 0x54);

                try
                {
                    var pwdCmd = new PasswordAuthenticationCmd();
                    var res = nfcATag.Transceive(pwdCmd.ToCmd(pwdBytes));

                    if (pwdCmd.GetData(res, out pwdAck))
                    {
                        if (pwdAck[0] == uid[5] && pwdAck[1] == uid[6])
                        {
                            isAuthenticated = true;
                        }
                    }
                }
                catch (Java.IO.IOException)
                {
                    NfcTagReadFailedEventArgs args = new NfcTagReadFailedEventArgs(NfcResult.AuthenticationFailed);
                    Invoke(NfcTagReadFailed, args);
                    PlayFailureSound();
                }
            }
            return isAuthenticated;
        }

        private void Disable()
        {
            // Does nothing when the device has no adapter.
            _nfcAdapter?.DisableReaderMode(_activity);
        }

        /// <summary>
        /// Throws when Initialize has not supplied the activity or there is no adapter. Returns
        /// false when reader mode cannot start because NFC is switched off.
        /// </summary>
        private bool Enable()
        {
            var isEnabled = false;

            if (_activity == null)
            {
                throw new InvalidOperationException("Activity had not been set.");
            }

            if (_nfcAdapter == null)
            {
                throw new InvalidOperationException("NFC adapter is not available.");
            }

            try
            {
                // Passing this routes discovered tags to OnTagDiscovered. ReaderFlags limits
                // polling to NFC-A and silences the system sound, so only this class's feedback
                // plays.
                _nfcAdapter.EnableReaderMode(_activity, this, ReaderFlags, null);
                isEnabled = true;
            }
            catch (Java.Lang.UnsupportedOperationException)
            {
                // We get this exception when the NFC device is disabled.
            }
            return isEnabled;
        }

        private void Invoke<TEventArgs>(EventHandler<TEventArgs> eventHandler, TEventArgs args)
            where TEventArgs : EventArgs
        {
            // Posts to the main thread so subscribers can touch the UI. The handler list is taken
            // when Invoke is called, and the call does nothing if it has no subscribers.
            XForms.Device.BeginInvokeOnMainThread(() =>
            {
                eventHandler?.Invoke(this, args);
            });
        }

        private void ReadAndForwardDigiTorqueTag(byte[] uid, NfcA nfcATag)
        {
            try
            {
                // Connect to tag.
                nfcATag.Connect();

                // Check that the tag is DigiTorque.
                byte[] res = nfcATag.Transceive(new GetVersionCmd().ToCmd());

                // A wrong GET_VERSION reply or a failed authentication that throws no exception
                // ends the read with no event and no sound.
                if (GetVersionCmd.IsExpectedTag(res) && AuthenticateDigiTorqueTag(uid, nfcATag))
                {
                    var tag = new DigiTorqueNfcATag(uid);
                    // Number of read commands is NbrOfPages / MaxPageCount + 1. For example, 45
                    // pages with a maximum of 16 give 3 reads: pages 0–15, then 16–31, then 32–44.
                    // The end page grows by 16 after the first read and by 45 − 32 = 13 after the
                    // second. With fewer pages than the maximum, a single read covers pages 0 to
                    // NbrOfPages − 1.
                    int nbrRepeats = (DigiTorqueNfcATag.NbrOfPages / ReadMultiplePagesCmd.MaxPageCount) + 1;

                    ReadMultiplePagesCmd cmd = new ReadMultiplePagesCmd
                    {
                        StartPageNr = 0,
                        EndPageNr = nbrRepeats > 1 ? (byte)(ReadMultiplePagesCmd.MaxPageCount - 1) : (byte)(DigiTorqueNfcATag.NbrOfPages - 1)
                    };

                    // Read the tag memory in chunks.
                    foreach (int nbr in Enumerable.Range(0, nbrRepeats))
                    {
                        res = nfcATag.Transceive(cmd.ToCmd());
                        // A chunk whose reply GetData rejects is skipped. RawData then comes up
                        // short, and the length check below reports ReadFailed.
                        if (cmd.GetData(res, out byte[] buffer))
                        {
                            tag.AppendRawData(buffer);
                        }

                        cmd.StartPageNr += ReadMultiplePagesCmd.MaxPageCount;
                        cmd.EndPageNr += (byte)(nbr < nbrRepeats - 2 ? ReadMultiplePagesCmd.MaxPageCount : DigiTorqueNfcATag.NbrOfPages - ((nbr + 1) * ReadMultiplePagesCmd.MaxPageCount));
                    }

                    // Success needs the full raw length and a successful parse. Otherwise a
                    // ReadFailed event and the failure sound follow.
                    if (tag.RawData.Length == DigiTorqueNfcATag.RawDataLength && tag.ParseRawData())
                    {
                        // Success.
                        DigiTorqueTagReadEventArgs args = new DigiTorqueTagReadEventArgs(tag);
                        Invoke(DigiTorqueTagRead, args);
                    }
                    else
                    {
                        // Read failure, data could not be parsed.
                        NfcTagReadFailedEventArgs args = new NfcTagReadFailedEventArgs(NfcResult.ReadFailed);
                        Invoke(NfcTagReadFailed, args);
                        PlayFailureSound();
                    }
                }
            }
            catch (Java.IO.IOException)
            {
                // Covers an IOException from Connect or any read transceive, for example when the
                // tag leaves the field mid-read.
                NfcTagReadFailedEventArgs args = new NfcTagReadFailedEventArgs(NfcResult.ReadFailed);
                Invoke(NfcTagReadFailed, args);
                PlayFailureSound();
            }
        }

        #endregion
        #region Attribute & Properties

        private const NfcReaderFlags ReaderFlags = NfcReaderFlags.NfcA | NfcReaderFlags.NoPlatformSounds;

        private global::Android.App.Activity _activity;
        /// <summary>
        /// Records whether reading was requested, which can differ from whether reader mode is
        /// currently on.
        /// </summary>
        private bool _isReadEnabled;
        private NfcAdapter _nfcAdapter;
        /// <summary>
        /// Replaced on each discovery, and null after a tag that is not NFC-A.
        /// </summary>
        private NfcA _nfcATag;

        #endregion
    }
}
