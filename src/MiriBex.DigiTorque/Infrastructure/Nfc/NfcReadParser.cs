/*
 * Reads a tag's raw memory image into an NfcModel at fixed offsets from NfcMemoryMap.
 * NfcSetDataToModel stores the array and model in fields and sets the plain numeric and date
 * fields first. It then calls one helper per checked field; each helper writes the model and
 * reports success. Multi-byte numbers are read little-endian, and text fields are UTF-8 with
 * trailing NUL padding removed. The result is true only if every helper succeeds, and any
 * exception makes it false.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using System;
using System.Text;

namespace MiriBex.DigiTorque.Infrastructure.Nfc
{
    /// <summary>
    /// Holds the array and model of the current call in fields, so an instance should not run two
    /// parses at once.
    /// </summary>
    public class NfcReadParser
    {
        byte[] _rawDataArray;
        NfcModel _nfcModel;

        /// <summary>
        /// Parse NfcA Data and set data to the corresponding NfcModel
        /// </summary>
        /// <param name="rawDataArray"></param>
        /// <param name="nfcModel"></param>
        /// <returns>
        /// true if all fields could be parsed, otherwise false
        /// </returns>
        public bool NfcSetDataToModel(byte[] rawDataArray, NfcModel nfcModel)
        {
            _rawDataArray = rawDataArray;
            _nfcModel = nfcModel;
            bool result = false;
            try
            {
                // If any read here runs past the end of the array, the catch returns false. Fields
                // assigned before that read keep their new values, and later fields keep their old
                // ones.
                _nfcModel.Seriennummer = BitConverter.EndianBitConverter.LittleEndian.ToUInt32(_rawDataArray, NfcMemoryMap.SerialNumber_index);
                _nfcModel.CalibDate_Day = _rawDataArray[NfcMemoryMap.CalibrationDateDay_index];
                _nfcModel.CalibDate_Month = _rawDataArray[NfcMemoryMap.CalibrationDateMonth_index];
                _nfcModel.CalibDate_Year = BitConverter.EndianBitConverter.LittleEndian.ToUInt16(_rawDataArray, NfcMemoryMap.CalibrationDateYear_index);
                _nfcModel.DataValid = DataValid(NfcMemoryMap.DataValidPattern_index);
                // The byte after SoftwareVersion_index is printed first, each as two digits: bytes
                // {5, 1} give "V01.05".
                _nfcModel.SoftwareVersion = string.Format("V{0:D2}.{1:D2}", _rawDataArray[NfcMemoryMap.SoftwareVersion_index + 1], _rawDataArray[NfcMemoryMap.SoftwareVersion_index]);
                _nfcModel.CalibTorqueLow = BitConverter.EndianBitConverter.LittleEndian.ToUInt32(_rawDataArray, NfcMemoryMap.CalibTorqueLow_index);
                _nfcModel.CalibMeasLow = BitConverter.EndianBitConverter.LittleEndian.ToUInt32(_rawDataArray, NfcMemoryMap.CalibMeasLow_index);
                _nfcModel.CalibTorqueHigh = BitConverter.EndianBitConverter.LittleEndian.ToUInt32(_rawDataArray, NfcMemoryMap.CalibTorqueHigh_index);
                _nfcModel.CalibMeasHigh = BitConverter.EndianBitConverter.LittleEndian.ToUInt32(_rawDataArray, NfcMemoryMap.CalibMeasHigh_index);
                _nfcModel.CorrGain = BitConverter.EndianBitConverter.LittleEndian.ToUInt32(_rawDataArray, NfcMemoryMap.CorrGain_index);
                _nfcModel.CorrOffset = BitConverter.EndianBitConverter.LittleEndian.ToUInt32(_rawDataArray, NfcMemoryMap.CorrOffset_index);

                // Each helper is its own statement, so all ten run even after one fails. The
                // non-short-circuit & below only combines their results.
                bool parseResult1 = ParseFirstname();
                bool parseResult2 = ParseLastname();
                bool parseResult3 = ParseCompany();
                bool parseResult4 = ParseDivision();
                bool parseResult5 = ParseInternalDesc();
                bool parseResult6 = ParseBatLevel();
                bool parseResult7 = ParseTypeMeas();
                bool parseResult8 = ParseMeasUnit();
                bool parseResult9 = ParseHoodCounter();
                bool parseResult10 = ParsePassword();
                _nfcModel.LastSetting = BitConverter.EndianBitConverter.LittleEndian.ToUInt32(_rawDataArray, NfcMemoryMap.LastSetting_index);
                _nfcModel.ValueChanged = (_rawDataArray[NfcMemoryMap.ValueChanged_index] > 0);

                _nfcModel.ReCalibDate_Day = _rawDataArray[NfcMemoryMap.ReCalibrationDateDay_index];
                _nfcModel.ReCalibDate_Month = _rawDataArray[NfcMemoryMap.ReCalibrationDateMonth_index];
                _nfcModel.ReCalibDate_Year = BitConverter.EndianBitConverter.LittleEndian.ToUInt16(_rawDataArray, NfcMemoryMap.ReCalibrationDateYear_index);

                // A bad battery level, type or unit byte makes the whole parse false, but every
                // field is still filled.
                result = parseResult1 & parseResult2 & parseResult3 & parseResult4 & parseResult5 &
                         parseResult6 & parseResult7 & parseResult8 & parseResult9 & parseResult10;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// True only when the byte at index is exactly 0xAA; any other value is read as not valid.
        /// </summary>
        private bool DataValid(int index)
        {
            if (_rawDataArray[index] == 0xAA)
                return true;
            else
                return false;
        }

        private bool ParseFirstname()
        {
            bool result;
            string firstname;
            result = TryParse(NfcMemoryMap.Firstname_index, NfcMemoryMap.Firstname_len, out firstname);
            _nfcModel.Firstname = result ? firstname : string.Empty;

            return result;
        }

        private bool ParseLastname()
        {
            bool result;
            string lastname;
            result = TryParse(NfcMemoryMap.Lastname_index, NfcMemoryMap.Lastname_len, out lastname);
            _nfcModel.Lastname = result ? lastname : string.Empty;

            return result;
        }

        private bool ParseCompany()
        {
            bool result;
            string company;
            result = TryParse(NfcMemoryMap.Company_index, NfcMemoryMap.Company_len, out company);
            _nfcModel.Company = result ? company : string.Empty;

            return result;
        }

        private bool ParseDivision()
        {
            bool result;
            string division;
            result = TryParse(NfcMemoryMap.Division_index, NfcMemoryMap.Division_len, out division);
            _nfcModel.Division = result ? division : string.Empty;

            return result;
        }

        private bool ParseInternalDesc()
        {
            bool result;
            string internalDesc;
            result = TryParse(NfcMemoryMap.InternalDesc_index, NfcMemoryMap.InternalDesc_len, out internalDesc);
            _nfcModel.InternalDescription = result ? internalDesc : string.Empty;

            return result;
        }

        /// <summary>
        /// Accepts raw values 0 to 3. For anything higher, such as 5, BatLevel stays 0 and the
        /// method returns false.
        /// </summary>
        private bool ParseBatLevel()
        {
            bool result = false;
            _nfcModel.BatLevel = 0;
            if (_rawDataArray[NfcMemoryMap.BatLevel_index] < 4)
            {
                _nfcModel.BatLevel = _rawDataArray[NfcMemoryMap.BatLevel_index];
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Same 0 to 3 rule as the battery level: out-of-range values leave TypeMeas at 0 and
        /// return false.
        /// </summary>
        private bool ParseTypeMeas()
        {
            bool result = false;
            _nfcModel.TypeMeas = 0;
            if (_rawDataArray[NfcMemoryMap.Typ_index] < 4)
            {
                _nfcModel.TypeMeas = _rawDataArray[NfcMemoryMap.Typ_index];
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 0 means Metric and 1 means Imperial. Any other byte still sets Metric but returns false,
        /// so the caller can detect it.
        /// </summary>
        private bool ParseMeasUnit()
        {
            bool result = true;
            switch (_rawDataArray[NfcMemoryMap.SI_IMP_index])
            {
                case 0:
                    _nfcModel.MeasUnit = MeasureUnits.Metric;
                    break;
                case 1:
                    _nfcModel.MeasUnit = MeasureUnits.Imperial;
                    break;
                default:
                    result = false;
                    _nfcModel.MeasUnit = MeasureUnits.Metric;
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Copies HoodRemovedCounter_len bytes into a 4-byte buffer and reads it little-endian; if
        /// the length is under 4, the high bytes stay zero. A length over 4 makes Array.Copy throw,
        /// and NfcSetDataToModel then returns false.
        /// </summary>
        private bool ParseHoodCounter()
        {
            byte[] bytes = new byte[4];
            bytes[0] = 0;
            Array.Copy(_rawDataArray, NfcMemoryMap.HoodRemovedCounter_index, bytes, 0, NfcMemoryMap.HoodRemovedCounter_len);
            _nfcModel.HoodRemovedCounter = BitConverter.EndianBitConverter.LittleEndian.ToUInt32(bytes, 0);

            return true;
        }

        private bool ParsePassword()
        {
            bool result;
            string password;
            result = TryParse(NfcMemoryMap.Password_index, NfcMemoryMap.Password_len, out password);
            _nfcModel.Password = result ? password : string.Empty;

            return result;
        }

        /// <summary>
        /// Decodes length bytes from index as UTF-8 and trims trailing NULs, so "Max\0\0\0" becomes
        /// "Max". It returns false with an empty string only if decoding throws, for example when
        /// the range falls outside the array.
        /// </summary>
        private bool TryParse(int index, int length, out string result)
        {
            try
            {
                result = Encoding.UTF8.GetString(_rawDataArray, index, length);
                result = result.TrimEnd('\0');
                return true;
            }
            catch
            {
                result = string.Empty;
                return false;
            }
        }
    }
}
