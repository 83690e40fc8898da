/*
 * Appends one timestamped line per event to the log, creating the folder first. It can also show
 * the message in a box.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Appends the program's events to MeterView/MeterView.log beside the saved meters.
    /// </summary>
    public static class MVLogWriter
    {
        public static void LogEvent(string message, bool showMessage)
        {
            Directory.CreateDirectory(SavedMeter.Folder);
            // Each line is the local time, two spaces, then the message. AppendAllText creates the
            // file if it is missing.
            File.AppendAllText(Path.Combine(SavedMeter.Folder, "MeterView.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + message + Environment.NewLine);
            if (showMessage)
            {
                MessageBox.Show(message, "MeterView 3");
            }
        }
    }
}
