/*
 * The serial link to Telnodor panel meters (9600 baud, 8 data bits, no parity, 1 stop bit).
 *
 * Wire format
 *   The program sends "*" + address (2 digits) + function code (2 characters) + value + CR.
 *   The meter at that address answers with one line ended by CR; a meter at another address stays
 *   silent. While a password other than 0000 is set, the meter answers nothing that would change a
 *   setting except 21; reads and Quick Start are answered.
 *   EF + 2 hex digits      block read: the 14 bytes from that address, each as two upper-case hex
 *                          digits and a space (42 characters)
 *   EF + address + bytes   memory write
 *   EF + I                 stores the current calibration (input word copied to 12-13)
 *   33 + V                 stores the voltage calibration (input word copied to 14-15)
 *   20 + 4 hex             input word
 *   21 + 4 digits          password
 *   22 / 23 / 24 + sign and 6 digits   filter, bypass, adjust
 *   32                     Quick Start
 *   Every command but a block read is answered with its function code and value echoed.
 *
 * Memory map (hex addresses)
 *   00      firmware revision x 10 (30 = 3.0)
 *   01      analog output option: 0 not installed, else installed
 *   05-08   password digits, one a byte: 05 = 3rd, 06 = 4th, 07 = 1st, 08 = 2nd
 *   10-11   input word, big-endian: 8 bits input type, 1 bit degrees F, 3 bits decimal code, 4 bits sensor
 *   12-13   input word of the current calibration (its decimal code is DecimalI)
 *   14-15   input word of the voltage calibration (DecimalV)
 *   16-17, 18-19, 1A-1B   filter, bypass, adjust: signed 16-bit, big-endian
 *   30-33   current input point x 100, IEEE-754 single, big-endian
 *   38-3B   display value for 20 mA: 16-bit low byte first, twice
 *   40-43, 44-47   input points for 0 V and 10 V x 100, as 30-33
 *   48-4B   display value for 10 V, as 38-3B
 */
using System;
using System.Globalization;
using System.IO.Ports;

namespace MeterView
{
    public class TelnodorComm
    {
        private SerialPort port;

        public TelnodorComm(string portName)
        {
            this.port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
            this.port.ReadTimeout = 500;
        }

        /// <summary>
        /// Sends one command and returns the meter's answer without its CR, or "" when none came
        /// within the timeout. Opens the port on first use and throws if it can't.
        /// </summary>
        public string QueryMeter(string functionCode, string address, string value, bool waitForReply)
        {
            if (!this.port.IsOpen) { this.port.Open(); }
            this.port.DiscardInBuffer();
            this.port.Write("*" + address + functionCode + value + "\r");
            if (!waitForReply) { return string.Empty; }
            try
            {
                return this.port.ReadTo("\r");
            }
            catch (TimeoutException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// True when block 00 of the meter at that address reads back.
        /// </summary>
        public bool TestRead(string address)
        {
            try
            {
                return QueryMeter("EF", address, "00", true).Length == 42;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private byte[] ReadBlock(string address, string start)
        {
            string[] hexBytes = QueryMeter("EF", address, start, true).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] block = new byte[hexBytes.Length];
            for (int i = 0; i < block.Length; i++) { block[i] = Convert.ToByte(hexBytes[i], 16); }
            return block;
        }

        private static short Word(byte[] block, int offset)
        {
            return (short)((block[offset] << 8) | block[offset + 1]);
        }

        private static int DecimalsOf(int inputWord)
        {
            int code = (inputWord >> 4) & 7;
            return code <= 3 ? code : 0;
        }

        private static string InputPoint(byte[] block, int offset)
        {
            byte[] single = new byte[] { block[offset + 3], block[offset + 2], block[offset + 1], block[offset] };
            return (BitConverter.ToSingle(single, 0) / 100).ToString(CultureInfo.InvariantCulture);
        }

        private static string DisplayValue(byte[] block, int offset, int decimals)
        {
            decimal value = (short)(block[offset] | (block[offset + 1] << 8));
            for (int i = 0; i < decimals; i++) { value /= 10; }
            return value.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads blocks 00, 10, 30 and 40 of the meter and decodes them into the config. Settings
        /// that the protocol does not carry keep the config's values.
        /// </summary>
        public void DownloadMeterConfig(string address, Config config)
        {
            byte[] info = ReadBlock(address, "00");
            byte[] input = ReadBlock(address, "10");
            byte[] current = ReadBlock(address, "30");
            byte[] voltage = ReadBlock(address, "40");

            config.FirmwareRev = (info[0] / 10.0).ToString("0.0", CultureInfo.InvariantCulture);
            config.OutputOption = info[1] == 0 ? "Not installed" : "Installed";
            config.Locked = (info[5] | info[6] | info[7] | info[8]) != 0 ? "True" : "False";

            int inputWord = Word(input, 0);
            switch (input[0])
            {
                case 0x11: config.InputType = 0; break;
                case 0x00: config.InputType = 1; break;
                case 0x23: config.InputType = 2; break;
                case 0x22: config.InputType = 3; break;
            }
            config.Temperature = (inputWord & 0x80) != 0 ? 0 : 1;
            config.DecimalRT = DecimalsOf(inputWord);
            int sensor = inputWord & 0x0F;
            if (config.InputType == 3) { config.TempSensor = sensor == 6 ? 1 : 0; }
            else { config.TempSensor = sensor; }
            config.DecimalI = DecimalsOf(Word(input, 2));
            config.DecimalV = DecimalsOf(Word(input, 4));
            config.Filter = Word(input, 6).ToString();
            config.Bypass = Word(input, 8).ToString();
            config.Adjust = Word(input, 10).ToString();

            config.ScalingCurrentInput1 = InputPoint(current, 0);
            config.ScalingCurrentDisplay1 = DisplayValue(current, 8, config.DecimalI);
            config.ScalingVoltageInput1 = InputPoint(voltage, 0);
            config.ScalingVoltageInput2 = InputPoint(voltage, 4);
            config.ScalingVoltageDisplay1 = DisplayValue(voltage, 8, config.DecimalV);
        }
    }
}
