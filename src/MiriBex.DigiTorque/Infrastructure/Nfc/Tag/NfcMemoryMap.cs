namespace MiriBex.DigiTorque.Infrastructure.Nfc.Tag

{
    /// <summary>
    /// Byte offsets and lengths into the raw tag image; each index plus its length equals the next
    /// index, so resizing a field shifts every later one.
    /// </summary>
    public static class NfcMemoryMap
    {
        // *******************************************************
        // Ntag I2C 1k memory mapping addresses
        // *******************************************************

        public const int HeaderIndex = 0; // 	System
        public const int HeaderLen = 16;

        public const int SerialNumber_index = 16; // 	System
        public const int SerialNumber_len = 4;

        /// <summary>
        /// Day, month and year share this 4-byte block; the year takes bytes 22 and 23.
        /// </summary>
        public const int CalibrationDate_index = 20; // 	Production process
        public const int CalibrationDate_len = 4;
        public const int CalibrationDateDay_index = 20;
        public const int CalibrationDateMonth_index = 21;
        public const int CalibrationDateYear_index = 22;
        public const int Typ_index = 24; // 	Name like on type plate
        public const int Typ_len = 1;
        public const int DataValidPattern_index = 25; // 	Flag for valid calibration layout
        public const int DataValidPattern_len = 1;
        public const int SoftwareVersion_index = 26; // 	Version of calibration and user memory layout
        public const int SoftwareVersion_len = 2;
        public const int SI_IMP_index = 28; // 	Measure unit for tool operation
        public const int SI_IMP_len = 1;
        public const int Reserve1_index = 29;
        public const int Reserve1_len = 3;
        public const int CalibTorqueLow_index = 32; // 	Calibration point low torque value for measurement value correction
        public const int CalibTorqueLow_len = 4;
        public const int CalibMeasLow_index = 36; // 	Calibration point low measurement value for measurement value correction
        public const int CalibMeasLow_len = 4;
        public const int CalibTorqueHigh_index = 40; // 	Calibration point high torque value for measurement value correction
        public const int CalibTorqueHigh_len = 4;
        public const int CalibMeasHigh_index = 44; // 	Calibration point high measurement value for measurement value correction
        public const int CalibMeasHigh_len = 4;
        /// <summary>
        /// The gain is scaled by 1000 by the adjustment calculator, so 1000 means a factor of one.
        /// </summary>
        public const int CorrGain_index = 48; // 	Measured value gain factor
        public const int CorrGain_len = 4;
        public const int CorrOffset_index = 52; // 	Measured value offset
        public const int CorrOffset_len = 4;

        /// <summary>
        /// Same layout as the calibration date: day, month, then a 2-byte little-endian year at 58.
        /// </summary>
        public const int ReCalibrationDate_index = 56; // 	Last calibration date
        public const int ReCalibrationDate_len = 4;
        public const int ReCalibrationDateDay_index = 56;
        public const int ReCalibrationDateMonth_index = 57;
        public const int ReCalibrationDateYear_index = 58;

        /// <summary>
        /// Text fields are fixed 20-byte UTF-8 slots padded with zero bytes, with no terminator
        /// when full.
        /// </summary>
        public const int Firstname_index = 60; // 	Firstname of user
        public const int Firstname_len = 20;

        public const int Lastname_index = 80; // 	Lastname of user
        public const int Lastname_len = 20;

        public const int Company_index = 100; // 	Company of user
        public const int Company_len = 20;

        public const int Division_index = 120; // 	Division of user
        public const int Division_len = 20;

        public const int InternalDesc_index = 140; // 	Internal description
        public const int InternalDesc_len = 20;

        public const int BatLevel_index = 160; // 	Battery level indication for display (0%..100%)
        public const int BatLevel_len = 1;

        public const int HoodRemovedCounter_index = 161; // 	Counter for removed hood
        public const int HoodRemovedCounter_len = 3;

        public const int LastSetting_index = 164; // 	Last set torque value in user defined measure unit
        public const int LastSetting_len = 4;

        public const int AnzahlAusloesungen_index = 168; // 	Number of releases
        public const int AnzahlAusloesungen_len = 4;

        public const int ADMesswertKalibration_index = 172; // 	Value of ADC while calibration
        public const int ADMesswertKalibration_len = 4;

        public const int ValueChanged_index = 176; // 	Set when memory was changed from last read operation
        public const int ValueChanged_len = 1;

        /// <summary>
        /// The parser writes only ValueChanged, not this flag.
        /// </summary>
        public const int UpdateMeasRequest_index = 177; // 	Set when NFC updated the calibration data. After the calibration data are updated in uC, this flag is reset by uC.
        public const int UpdateMeasRequest_len = 1;

        public const int Reserve2_index = 178;
        public const int Reserve2_len = 2;

        /// <summary>
        /// Written as UTF-8 text cut to 8 bytes, like the name fields.
        /// </summary>
        public const int Password_index = 180; // 	Password for NFC and wired communication
        public const int Password_len = 8;

        public const int ResetConfirmationCode_index = 188; // 	Required if user wants to switch to Imperial unit

        public const int ResetConfirmationCode_len = 4; // 	Required if user wants to switch to Imperial unit

        public const int EvnotiaID_index = 192; // 	Evnotia ID
        public const int EvnotiaID_len = 4;

        public const int EvnotiaProductionDate_index = 196; // 	Date of production
        public const int EvnotiaProductionDate_len = 4;

        // *******************************************************
        // End Ntag memory mapping
        // *******************************************************
    }
}
