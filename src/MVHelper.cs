using System;
using System.Globalization;

namespace MeterView
{
    /// <summary>
    /// Conversions between the form's text and the meter's wire format.
    /// </summary>
    public static class MVHelper
    {
        /// <summary>
        /// "01 02 03 04" gives "1234": the decimal value of each hex byte, in order.
        /// </summary>
        public static string Hex2DecString(string hexBytes)
        {
            string result = string.Empty;
            foreach (string hexByte in hexBytes.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                result += Convert.ToInt32(hexByte, 16).ToString();
            }
            return result;
        }

        /// <summary>
        /// Digits only when allowDecimal is false; any number when it is true.
        /// </summary>
        public static bool IsNumeric(string value, bool allowDecimal)
        {
            if (allowDecimal)
            {
                double number;
                return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            }
            if (string.IsNullOrEmpty(value)) { return false; }
            foreach (char c in value)
            {
                if (!char.IsDigit(c)) { return false; }
            }
            return true;
        }

        /// <summary>
        /// "0001000110100100" gives "11A4": one hex digit for every 4 bits.
        /// </summary>
        public static string Bin2Hex(string bits)
        {
            string result = string.Empty;
            for (int i = 0; i < bits.Length; i += 4)
            {
                result += Convert.ToInt32(bits.Substring(i, 4), 2).ToString("X");
            }
            return result;
        }

        /// <summary>
        /// The whole number that the text makes once its decimal point stands at the given position
        /// from the right: "20.00" at 0 gives 2000, "-45" at 0 gives -45.
        /// </summary>
        public static int MoveDecimalPoint(string value, int position)
        {
            int point = value.IndexOf('.');
            int decimals = point < 0 ? 0 : value.Length - point - 1;
            decimal number = decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
            for (int i = position; i < decimals; i++) { number *= 10; }
            for (int i = decimals; i < position; i++) { number /= 10; }
            return (int)number;
        }

        /// <summary>
        /// The IEEE-754 single of the value as 8 hex digits, most significant first: 400 gives "43C80000".
        /// </summary>
        public static string FloatToHex(float value)
        {
            return BitConverter.ToInt32(BitConverter.GetBytes(value), 0).ToString("X8");
        }
    }
}
