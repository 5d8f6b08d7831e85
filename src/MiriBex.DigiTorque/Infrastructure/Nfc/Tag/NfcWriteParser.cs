/*
 * Serializes the writable fields of an NfcModel into the tag's byte image at the offsets in
 * NfcMemoryMap. These are the measure unit, recalibration date, calibration and correction values,
 * user text fields, the changed flag and the password. The model and the caller's array sit in
 * fields during one NfcGetDataToWrite call, and the private helpers write through them, so one
 * instance cannot serve two calls at once. Bytes outside these fields keep what the caller's array
 * already held.
 */
using System;
using System.Text;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;

namespace MiriBex.DigiTorque.Infrastructure.Nfc.Tag
{
    public class NfcWriteParser
    {
        private NfcModel _nfcModel;
        private byte[] _rawDataToWriteArray;

        /// <summary>
        /// Returns false instead of throwing when any step fails, such as a null string field or an
        /// array shorter than 188 bytes. The array is changed in place, so steps done before a
        /// failure stay written.
        /// </summary>
        public bool NfcGetDataToWrite(NfcModel nfcModel, byte[] rawDataToWrite)
        {
            // Store the NFC Data model & get data from NFC tag (raw data format)
            _nfcModel = nfcModel;

            _rawDataToWriteArray = rawDataToWrite;

            try
            {
                // MeasuermentUnit
                CopyMeasUnitToRawData();

                // Write new rcalibration date into NFC Tag raw data
                _rawDataToWriteArray[NfcMemoryMap.ReCalibrationDateDay_index] = _nfcModel.ReCalibDate_Day;
                _rawDataToWriteArray[NfcMemoryMap.ReCalibrationDateMonth_index] = _nfcModel.ReCalibDate_Month;
                // The year takes offsets 58 and 59, ending just before Firstname at offset 60.
                CopyYearToRawData(_nfcModel.ReCalibDate_Year, NfcMemoryMap.ReCalibrationDateYear_index);

                // New calibration values from pressent NFC content
                CopyUintToRawData(_nfcModel.CalibTorqueLow, NfcMemoryMap.CalibTorqueLow_index, NfcMemoryMap.CalibTorqueLow_len);
                CopyUintToRawData(_nfcModel.CalibMeasLow, NfcMemoryMap.CalibMeasLow_index, NfcMemoryMap.CalibMeasLow_len);
                CopyUintToRawData(_nfcModel.CalibTorqueHigh, NfcMemoryMap.CalibTorqueHigh_index, NfcMemoryMap.CalibTorqueHigh_len);
                CopyUintToRawData(_nfcModel.CalibMeasHigh, NfcMemoryMap.CalibMeasHigh_index, NfcMemoryMap.CalibMeasHigh_len);
                CopyUintToRawData(_nfcModel.CorrGain, NfcMemoryMap.CorrGain_index, NfcMemoryMap.CorrGain_len);
                CopyUintToRawData(_nfcModel.CorrOffset, NfcMemoryMap.CorrOffset_index, NfcMemoryMap.CorrOffset_len);

                CopyStringToRawData(_nfcModel.Firstname, NfcMemoryMap.Firstname_index, NfcMemoryMap.Firstname_len);
                CopyStringToRawData(_nfcModel.Lastname, NfcMemoryMap.Lastname_index, NfcMemoryMap.Lastname_len);
                CopyStringToRawData(_nfcModel.Company, NfcMemoryMap.Company_index, NfcMemoryMap.Company_len);
                CopyStringToRawData(_nfcModel.Division, NfcMemoryMap.Division_index, NfcMemoryMap.Division_len);
                CopyStringToRawData(_nfcModel.InternalDescription, NfcMemoryMap.InternalDesc_index, NfcMemoryMap.InternalDesc_len);

                CopyBoolToRawData(_nfcModel.ValueChanged, NfcMemoryMap.ValueChanged_index);
                CopyStringToRawData(_nfcModel.Password, NfcMemoryMap.Password_index, NfcMemoryMap.Password_len);

                return true;
            }

            catch (Exception)
            {
                return false;
            }
        }
        private void CopyBoolToRawData(bool value, int index)
        {
            _rawDataToWriteArray[index] = value == true ? (byte)1 : (byte)0;
        }
        private void CopyMeasUnitToRawData()
        {
            // Any unit other than Metric is written as 1.
            _rawDataToWriteArray[NfcMemoryMap.SI_IMP_index] = (_nfcModel.MeasUnit == MeasureUnits.Metric ? (byte)0 : (byte)1);
        }

        private void CopyUintToRawData(uint value, int index, int length)
        {
            // The bytes come least significant first; length picks how many are copied, which is
            // all four for each calibration field.
            byte[] byteBuffer = BitConverter.EndianBitConverter.LittleEndian.GetBytes(value);
            Array.Copy(byteBuffer, 0, _rawDataToWriteArray, index, length);
        }
        private void CopyYearToRawData(uint value, int index)
        {
            // Only the first two, low-order bytes are kept, so years up to 65535 survive.
            byte[] byteBuffer = BitConverter.EndianBitConverter.LittleEndian.GetBytes(value);
            Array.Copy(byteBuffer, 0, _rawDataToWriteArray, index, 2);
        }

        private void CopyUshortToRawData(ushort value, int index, int length)
        {
            byte[] byteBuffer = BitConverter.EndianBitConverter.LittleEndian.GetBytes(value);
            Array.Copy(byteBuffer, 0, _rawDataToWriteArray, index, length);
        }

        private void CopyFloatToRawData(float value, int index)
        {
            byte[] byteBuffer = BitConverter.EndianBitConverter.LittleEndian.GetBytes(value);
            Array.Copy(byteBuffer, 0, _rawDataToWriteArray, index, 4);
        }

        private void CopyStringToRawData(string value, int index, int length)
        {
            // A fresh buffer of the full field length, so any part the text does not fill is
            // written as zeros.
            byte[] byteBuffer = new byte[length];
            // A null value throws here, and NfcGetDataToWrite turns that into false.
            int byteCount = Encoding.UTF8.GetByteCount(value);
            // Drops one character at a time from the end, however many bytes each takes.
            while (byteCount > length)
            {
                value = value.Substring(0, value.Length - 1);
                byteCount = Encoding.UTF8.GetByteCount(value);
            }

            // After the loop, the UTF-8 byte count is at least the character count and at most
            // length, so this always takes the whole remaining string. Example: 19 ASCII letters
            // plus 'ü' are 21 bytes for a 20-byte field, so 'ü' is dropped and the field ends in
            // one zero.
            int valueLength = value.Length >= length ? length : value.Length;
            Encoding.UTF8.GetBytes(value, 0, valueLength, byteBuffer, 0);

            // The whole field length is copied, so an older, longer value in the array is fully
            // overwritten.
            Array.Copy(byteBuffer, 0, _rawDataToWriteArray, index, byteBuffer.Length);
        }
    }
}
