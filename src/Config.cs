/*
 * A serializable record of one meter's settings with form-ready defaults. SavedMeter stores it as
 * XML. TelnodorComm.DownloadMeterConfig overwrites the fields the meter reports and leaves the
 * rest unchanged.
 */
using System;

namespace MeterView
{
    /// <summary>
    /// One meter's settings, as the configuration window shows them. Combo boxes are kept as their
    /// selected index, decimal points as their number of decimals, text boxes as their text.
    /// </summary>
    [Serializable]
    public class Config
    {
        /// <summary>
        /// Holds the text "True" or "False". A download sets "True" when any of the password bytes
        /// at 05-08 is non-zero.
        /// </summary>
        public string Locked = "False";
        /// <summary>
        /// Memory byte 00 divided by 10, with one decimal, so 30 gives "3.0".
        /// </summary>
        public string FirmwareRev = "0";
        public string OutputOption = "Not installed";

        #region Input configuration
        /// <summary>
        /// An index: 0 is 4-20 mA, 1 is 0-10 V, 2 is thermocouple, 3 is RTD. A type byte other than
        /// 11, 00, 23 or 22 (hex) leaves it as it was.
        /// </summary>
        public int InputType = 0;
        /// <summary>
        /// Ranges from 0 to 3. A download turns decimal codes above 3 into 0.
        /// </summary>
        public int DecimalI = 0;
        public int DecimalV = 0;
        public int DecimalRT = 0;
        /// <summary>
        /// For RTD, a download stores 1 only when the sensor nibble is 6. For other types it stores
        /// the nibble itself.
        /// </summary>
        public int TempSensor = 0;
        /// <summary>
        /// 0 means degrees F and 1 means degrees C. A download picks 0 when bit 0x80 of the input
        /// word is set.
        /// </summary>
        public int Temperature = 0;
        public int FunctionType = 0;
        #endregion

        #region Current and voltage scaling
        public string ScalingCurrentInput1 = "0";
        public string ScalingCurrentDisplay1 = "0";
        public string ScalingCurrentInput2 = "0";
        public string ScalingCurrentDisplay2 = "0";
        public string ScalingVoltageInput1 = "0";
        public string ScalingVoltageDisplay1 = "0";
        public string ScalingVoltageInput2 = "0";
        public string ScalingVoltageDisplay2 = "0";
        #endregion

        #region Relay/alarm settings
        public int RA1Mode = 0;
        public int RA2Mode = 0;
        public bool FailSafe1 = false;
        public bool FailSafe2 = false;
        public string RA1SetPoint = "0";
        public string RA2SetPoint = "0";
        public string RA1Reset = "0";
        public string RA2Reset = "0";
        public string RA1Delay = "0";
        public string RA2Delay = "0";
        public string RA1OffDelay = "0";
        public string RA2OffDelay = "0";
        #endregion

        #region Display response
        /// <summary>
        /// Adjust, Filter and Bypass hold signed 16-bit values as decimal text, so bytes FF 38 give
        /// "-200".
        /// </summary>
        public string Adjust = "0";
        public string Filter = "0";
        public string Bypass = "0";
        public string TransDelay = "0";
        public string Cutoff = "0";
        public bool RS422 = false;
        public int Intensity = 0;
        #endregion

        #region Analog output
        public string AnalogOutDisplay1 = "0";
        public string AnalogOutOutput1 = "0";
        public string AnalogOutDisplay2 = "0";
        public string AnalogOutOutput2 = "0";
        public string SensorBreak = "0";
        #endregion
    }
}
