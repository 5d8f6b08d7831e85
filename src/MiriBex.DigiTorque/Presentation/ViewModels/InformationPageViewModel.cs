/*
 * Turns a tag read over NFC into display strings and image names for an information page.
 * OnNavigatingTo takes the tag from "ReadTag" and SetupProperties fills every bound property from
 * it in one pass. TypeMeas chooses the model text and handle image, BatLevel chooses the battery
 * image, and TypeMeas together with MeasUnit decides how ProcessLastSetting scales, rounds,
 * converts and formats the raw last setting. Dates go through GetDisplayDate, which turns
 * impossible dates into empty text.
 */
using Prism.Mvvm;
using Prism.Navigation;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using System;
using MiriBex.DigiTorque.Properties;

namespace MiriBex.DigiTorque.Presentation.ViewModels
{
    public class InformationPageViewModel : BindableBase,
        INavigationAware
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Kept only for SetupProperties and ProcessLastSetting. It stays null, and every property
        /// stays unset, when no tag was passed.
        /// </summary>
        private DigiTorqueNfcATag _digiTorqueNfcATag;

        /// <summary>
        /// Holds an image file name, not a picture. It is SMLHandle.png for every type except type
        /// 3, which uses XLHandle.png.
        /// </summary>
        private string _handlePicture;
        public string HandlePicture
        {
            get
            {
                return _handlePicture;
            }
            protected set
            {
                SetProperty(ref _handlePicture, value);
            }
        }

        /// <summary>
        /// One of BatteryStatus_0 to _3.png. Any level outside 0–3 shows the _0 image.
        /// </summary>
        private string _batStatusPicture;
        public string BatStatusPicture
        {
            get
            {
                return _batStatusPicture;
            }
            protected set
            {
                SetProperty(ref _batStatusPicture, value);
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            protected set
            {
                SetProperty(ref _name, value);
            }
        }

        private string _company;
        public string Company
        {
            get
            {
                return _company;
            }
            protected set
            {
                SetProperty(ref _company, value);
            }
        }

        private string _division;
        public string Division
        {
            get
            {
                return _division;
            }
            protected set
            {
                SetProperty(ref _division, value);
            }
        }

        private string _type;
        public string Type
        {
            get
            {
                return _type;
            }
            protected set
            {
                SetProperty(ref _type, value);
            }
        }

        private string _serialNumber;
        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            protected set
            {
                SetProperty(ref _serialNumber, value);
            }
        }

        private string _calibrationDate;
        public string CalibrationDate
        {
            get
            {
                return _calibrationDate;
            }
            protected set
            {
                SetProperty(ref _calibrationDate, value);
            }
        }

        private string _recalibrationDate;
        public string RecalibrationDate
        {
            get
            {
                return _recalibrationDate;
            }
            protected set
            {
                SetProperty(ref _recalibrationDate, value);
            }
        }

        private string _firmware;
        public string Firmware
        {
            get
            {
                return _firmware;
            }
            protected set
            {
                SetProperty(ref _firmware, value);
            }
        }

        private string _measUnit;
        public string MeasUnit
        {
            get
            {
                return _measUnit;
            }
            protected set
            {
                SetProperty(ref _measUnit, value);
            }
        }

        private string _inventoryNo;
        public string InventoryNo
        {
            get
            {
                return _inventoryNo;
            }
            protected set
            {
                SetProperty(ref _inventoryNo, value);
            }
        }

        private string _capPulls;
        public string CapPulls
        {
            get
            {
                return _capPulls;
            }
            protected set
            {
                SetProperty(ref _capPulls, value);
            }
        }

        private string _lastSetting;
        public string LastSetting
        {
            get
            {
                return _lastSetting;
            }
            protected set
            {
                SetProperty(ref _lastSetting, value);
            }
        }

        public InformationPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            // Read in OnNavigatingTo, so the properties are filled before the page appears.
            // HomePage reads its tag in OnNavigatedTo instead.
            parameters.TryGetValue("ReadTag", out DigiTorqueNfcATag digiTorqueNfcATag);
            if (digiTorqueNfcATag != null)
            {
                _digiTorqueNfcATag = digiTorqueNfcATag;

                SetupProperties();
            }
        }

        /// <summary>
        /// Every assignment goes through a property setter, so the view gets one change
        /// notification for each value that changes.
        /// </summary>
        private void SetupProperties()
        {
            Name = _digiTorqueNfcATag.Firstname + " " + _digiTorqueNfcATag.Lastname;
            Company = _digiTorqueNfcATag.Company;
            Division = _digiTorqueNfcATag.Division;

            // Types 0–3 each get a fixed model text. Any other value gives an empty Type but still
            // gets the SML handle.
            switch (_digiTorqueNfcATag.TypeMeas)
            {
                case 0:
                    // Convert.ToChar(160) is U+00A0, a no-break space, which keeps the unit on the
                    // same line as the number.
                    Type = "PB 9318 10-50" + Convert.ToChar(160).ToString() + "cNm";
                    HandlePicture = "SMLHandle.png";
                    break;
                case 1:
                    Type = "PB 9320 40-200" + Convert.ToChar(160).ToString() + "cNm";
                    HandlePicture = "SMLHandle.png";
                    break;
                case 2:
                    Type = "PB 9320 1.0-5.0" + Convert.ToChar(160).ToString() + "Nm";
                    HandlePicture = "SMLHandle.png";
                    break;
                case 3:
                    Type = "PB 9325.A 3.4-16" + Convert.ToChar(160).ToString() + "Nm";
                    HandlePicture = "XLHandle.png";
                    break;
                default:
                    Type = string.Empty;
                    HandlePicture = "SMLHandle.png";
                    break;
            }

            switch (_digiTorqueNfcATag.BatLevel)
            {
                case 0:
                    BatStatusPicture = "BatteryStatus_0.png";
                    break;
                case 1:
                    BatStatusPicture = "BatteryStatus_1.png";
                    break;
                case 2:
                    BatStatusPicture = "BatteryStatus_2.png";
                    break;
                case 3:
                    BatStatusPicture = "BatteryStatus_3.png";
                    break;
                default:
                    BatStatusPicture = "BatteryStatus_0.png";
                    break;
            }

            // The last three digits are split off with a slash: 123456 gives "123/456" and 1234
            // gives "1/234", while 999 or fewer digits stay as they are.
            SerialNumber = _digiTorqueNfcATag.Seriennummer.ToString();
            if (SerialNumber.Length > 3)
            {
                var snPt1 = SerialNumber.Substring(0, SerialNumber.Length - 3);
                var snPt2 = SerialNumber.Substring(SerialNumber.Length - 3);
                SerialNumber = snPt1 + "/" + snPt2;
            }

            CalibrationDate = GetDisplayDate(_digiTorqueNfcATag.CalibDate_Year, _digiTorqueNfcATag.CalibDate_Month, _digiTorqueNfcATag.CalibDate_Day);

            Firmware = _digiTorqueNfcATag.SoftwareVersion;

            // Any value other than Metric shows the imperial text, although ProcessLastSetting
            // only handles Metric and Imperial.
            MeasUnit = _digiTorqueNfcATag.MeasUnit == Infrastructure.Nfc.Tag.MeasureUnits.Metric ? Resources.MeasUnit_Metric : Resources.MeasUnit_Imperial;

            InventoryNo = _digiTorqueNfcATag.InternalDescription;

            // The counter is shown as a plain integer without formatting.
            CapPulls = _digiTorqueNfcATag.HoodRemovedCounter.ToString();

            LastSetting = ProcessLastSetting();

            // The recalibration date is assigned last, after LastSetting, but it does not depend
            // on it.
            RecalibrationDate = GetDisplayDate(_digiTorqueNfcATag.ReCalibDate_Year, _digiTorqueNfcATag.ReCalibDate_Month, _digiTorqueNfcATag.ReCalibDate_Day);
        }

        /// <summary>
        /// Returns empty text for a MeasUnit or TypeMeas that none of the cases covers, because no
        /// inner switch has a default.
        /// </summary>
        private string ProcessLastSetting()
        {
            string lastSetting = string.Empty;
            // First drops the last three digits of the raw value, for example 372999 gives 372,
            // and each case then scales this base.
            double tempLS = Math.Floor(_digiTorqueNfcATag.LastSetting / 1000.0);

            switch (_digiTorqueNfcATag.MeasUnit)
            {
                case Infrastructure.Nfc.Tag.MeasureUnits.Metric:
                    switch (_digiTorqueNfcATag.TypeMeas)
                    {
                        case 0:
                            // Type 0: base/10 cNm. Under 15 it is not rounded, from 15 it goes in
                            // steps of 0.2 and from 35 in steps of 0.5. For example, base 372
                            // gives 37.2, which rounds to 37 and shows "37 cNm".
                            tempLS = tempLS / 10.0;

                            if (tempLS >= 35)
                                tempLS = RoundToIncrement(tempLS, 0.5);
                            else if (tempLS >= 15)
                                tempLS = RoundToIncrement(tempLS, 0.2);

                            lastSetting = string.Format("{0:0.#}", tempLS) + " cNm";
                            break;
                        case 1:
                            // Type 1: base×5/10 cNm. From 70 it is rounded to whole units (steps
                            // of 2 from 140) and shown without decimals. For example, base 301
                            // gives 150.5, which rounds to 150. Below 70, such as base 100 giving
                            // 50, it keeps one optional decimal.
                            tempLS = tempLS * 5.0 / 10;

                            if (tempLS >= 70)
                            {
                                if (tempLS >= 140)
                                    tempLS = RoundToIncrement(tempLS, 2);
                                else
                                    tempLS = RoundToIncrement(tempLS, 1);

                                lastSetting = string.Format("{0:0}", tempLS) + " cNm";
                            }
                            else
                            {
                                lastSetting = string.Format("{0:0.#}", tempLS) + " cNm";
                            }
                            break;
                        case 2:
                            // Type 2: base/100 Nm, rounded in steps of 0.02 from 2 and 0.05 from
                            // 3.5. For example, base 412 gives 4.12, which is 82.4 steps, rounds
                            // to 82 steps and shows "4.1 Nm".
                            tempLS = tempLS / 100.0;

                            if (tempLS >= 3.5)
                                tempLS = RoundToIncrement(tempLS, 0.05);
                            else if (tempLS >= 2)
                                tempLS = RoundToIncrement(tempLS, 0.02);

                            lastSetting = string.Format("{0:0.##}", tempLS) + " Nm";
                            break;
                        case 3:
                            // Type 3: base×2/100 Nm without rounding. Below 10 it shows up to two
                            // decimals (450 gives "9 Nm"), otherwise up to one (600 gives "12
                            // Nm").
                            tempLS = tempLS * 2.0 / 100.0;
                            if (tempLS < 10)
                            {
                                lastSetting = string.Format("{0:0.##}", tempLS) + " Nm";
                            }
                            else
                            {
                                lastSetting = string.Format("{0:0.#}", tempLS) + " Nm";
                            }
                            break;
                    }

                    break;
                case Infrastructure.Nfc.Tag.MeasureUnits.Imperial:
                    switch (_digiTorqueNfcATag.TypeMeas)
                    {
                        case 0:
                            // For example, base 372 gives 3.72, and ×0.88507 gives 3.292…, which
                            // shows "3.29 lbf*in".
                            tempLS = tempLS / 100.0;
                            tempLS = tempLS * 88507.0 / 100000.0; //Conversion from cNm to lbf*in
                            lastSetting = string.Format("{0:0.##}", tempLS) + " lbf*in";
                            break;
                        case 1:
                            tempLS = tempLS / 100.0;
                            tempLS = tempLS * 88507.0 / 100000.0; //Conversion from cNm to lbf*in
                            // The factor 5 is applied after the conversion. For example, base 300
                            // gives 3.0, then 2.65521, then 13.276…, which shows "13.3 lbf*in"
                            // because values of 10 or more keep one decimal.
                            tempLS = tempLS * 5.0;
                            if (tempLS < 10)
                            {
                                lastSetting = string.Format("{0:0.##}", tempLS) + " lbf*in";
                            }
                            else
                            {
                                lastSetting = string.Format("{0:0.#}", tempLS) + " lbf*in";
                            }
                            break;
                        case 2:
                            tempLS = tempLS / 10.0;
                            // For example, base 412 gives 41.2, and ×0.07376 gives 3.0389…, which
                            // shows "3.04 lbf*ft".
                            tempLS = tempLS * 7376.0 / 100000.0; //Conversion from Nm to lbf*ft

                            lastSetting = string.Format("{0:0.##}", tempLS) + " lbf*ft";
                            break;
                        case 3:
                            tempLS = tempLS / 10.0;
                            tempLS = tempLS * 7376.0 / 100000.0;
                            // The factor 2 is applied after the conversion. For example, base 450
                            // gives 45, then 3.3192, then 6.6384, which shows "6.64 lbf*ft".
                            tempLS = tempLS * 2.0;
                            //Conversion from Nm to lbf*ft
                            if (tempLS < 10)
                            {
                                lastSetting = string.Format("{0:0.##}", tempLS) + " lbf*ft";
                            }
                            else
                            {
                                lastSetting = string.Format("{0:0.#}", tempLS) + " lbf*ft";
                            }
                            break;
                    }
                    break;
            }

            return lastSetting;
        }

        /// <summary>
        /// Scales the value so that one increment becomes one unit, rounds with halves going away
        /// from zero, and scales back. For example, 25.3 with increment 0.2 gives 126.5, which
        /// rounds to 127 and returns 25.4.
        /// </summary>
        private static double RoundToIncrement(double value, double increment)
        {
            var multiplier = 1.0 / increment;
            return Math.Round(value * multiplier, MidpointRounding.AwayFromZero) / multiplier;
        }

        /// <summary>
        /// An impossible date, such as month 0 or year 0 on a tool that was never recalibrated, shows
        /// as empty text. "d" prints the current culture's short date.
        /// </summary>
        private string GetDisplayDate(ushort year, byte month, byte day)
        {
            try
            {
                // Any out-of-range part, for example day 30 in month 2, makes the DateTime
                // constructor throw, and the catch below turns that into empty text.
                return $"{new DateTime(year, month, day):d}";
            }
            catch (ArgumentOutOfRangeException)
            {
                return string.Empty;
            }
        }
    }
}
