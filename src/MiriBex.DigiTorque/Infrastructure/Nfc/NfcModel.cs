/*
 * Plain mutable data holder for tag values grouped as general data, calibration, personalization,
 * history and password. Dates are split into separate day, month and year fields, and HasPassword
 * is the only computed member.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;

namespace MiriBex.DigiTorque.Infrastructure.Nfc
{
    public class NfcModel
    {
        #region General data
        
        public uint Seriennummer { get; set; }

        /// <summary>
        /// Day, month and year are independent fields, so nothing here checks that together they
        /// form a valid date.
        /// </summary>
        public byte CalibDate_Day { get; set; }

        public byte CalibDate_Month { get; set; }
        
        public ushort CalibDate_Year { get; set; }
        
        public byte TypeMeas { get; set; }
        
        public MeasureUnits MeasUnit { get; set; }
        
        public bool DataValid { get; set; }
        
        public string SoftwareVersion { get; set; }

        // Calibration
        public uint CalibTorqueLow { get; set; }
        
        public uint CalibTorqueHigh { get; set; }

        public uint CalibMeasLow { get; set; }
        
        public uint CalibMeasHigh { get; set; }
        
        public uint CorrGain { get; set; }
        
        public uint CorrOffset { get; set; }

        public byte ReCalibDate_Day { get; set; }
        
        public byte ReCalibDate_Month { get; set; }
        
        public ushort ReCalibDate_Year { get; set; }

        // Personalization data
        public string Firstname { get; set; }
        
        public string Lastname { get; set; }
        
        public string Company { get; set; }
        
        public string Division { get; set; }
        
        public string InternalDescription { get; set; }

        // History
        public byte BatLevel { get; set; }
        
        public  uint HoodRemovedCounter { get; set; }
        
        public uint LastSetting { get; set; }

        public bool ValueChanged { get; set; }

        #endregion

        #region Password

        public string Password { get; set; }

        /// <summary>
        /// A null Password and an empty one both count as no password, so setting Password to
        /// string.Empty makes this false.
        /// </summary>
        public bool HasPassword
        {
            get => !string.IsNullOrEmpty(Password);
        }

        #endregion
    }
}
