/*
 * Tests the meter configuration window by reaching its private controls and methods through
 * reflection, so each test sets and reads controls as a user would and checks the results against
 * the meter at address 01 and the saved copy of its settings. The frmMain is static, so every test
 * instance works on the same window, port and meter state, and what one test leaves behind is what
 * the next one sees.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace MeterView.Tests
{
    /// <summary>
    /// The meter window as the program opens it (one frmMain for the whole run, so one serial
    /// port), driven against the meter stand-in at address 01.
    /// </summary>
    public class MeterConfigTests
    {
        /// <summary>
        /// Static, so it is created once per run and shared by every instance of this class.
        /// </summary>
        private static readonly frmMain main = new frmMain();
        /// <summary>
        /// Takes the first MDI child as the config form, so that child must be open as soon as
        /// frmMain is built.
        /// </summary>
        private readonly frmMeterConfig form = (frmMeterConfig)main.MdiChildren[0];

        private T Control<T>(string name)
        {
            // A misspelled field name makes GetField return null, so the test fails with a
            // NullReferenceException here.
            return (T)typeof(frmMeterConfig).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.form);
        }

        private object Call(string name, params object[] args)
        {
            // Invoke wraps any exception the target throws in a TargetInvocationException, and
            // returns null for void methods.
            return typeof(frmMeterConfig).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(this.form, args);
        }

        public void WrittenSettingsComeBackThroughRead()
        {
            string[] texts = { "txtScalingCurrentInput1", "txtScalingCurrentDisplay1", "txtScalingVoltageInput1", "txtScalingVoltageInput2", "txtScalingVoltageDisplay1", "txtAdjust", "txtFilter", "txtBypass" };
            string[] written = { "4.5", "20.00", "1", "10", "9.500", "-45", "12", "7" };
            string[] combos = { "cbInputType", "cbTempSensor", "cbTemperature", "cbDecimalI", "cbDecimalV", "cbDecimalRT" };
            int[] selected = { 3, 1, 1, 1, 0, 0 };  // RTD 392, degrees C, 2, 3 and 1 decimals
            for (int i = 0; i < texts.Length; i++) { Control<TextBox>(texts[i]).Text = written[i]; }
            for (int i = 0; i < combos.Length; i++) { Control<ComboBox>(combos[i]).SelectedIndex = selected[i]; }
            Call("SyncConfigSettingsToFormControls", Control<SavedMeter>("saved").config);
            Assert.True((bool)Call("Upload10Settings", "01", new FrmProgress()));

            // XOR 1 changes every combo to a different index (3 becomes 2, 1 becomes 0, 0 becomes
            // 1), so a read that left the controls alone would fail the checks below.
            foreach (string name in texts) { Control<TextBox>(name).Text = "0"; }
            foreach (string name in combos) { Control<ComboBox>(name).SelectedIndex ^= 1; }
            Call("btnReadMeter_Click", null, EventArgs.Empty);

            for (int i = 0; i < texts.Length; i++) { Assert.Equal(written[i], Control<TextBox>(texts[i]).Text); }
            for (int i = 0; i < combos.Length; i++) { Assert.Equal(selected[i], Control<ComboBox>(combos[i]).SelectedIndex); }
            // The read must also have stored the values under meter 1, not just shown them.
            Config saved = SavedMeter.Load(1).config;
            Assert.Equal("-45", saved.Adjust);
            Assert.Equal("20.00", saved.ScalingCurrentDisplay1);
            Assert.Equal(1, saved.TempSensor);

            // Written with a decimal point, but the check below expects "-45" back, so this field
            // does not keep the point.
            Control<TextBox>("txtAdjust").Text = "-4.5";
            Assert.True((bool)Call("Upload10Settings", "01", new FrmProgress()));
            Call("btnReadMeter_Click", null, EventArgs.Empty);
            Assert.Equal("-45", Control<TextBox>("txtAdjust").Text);
        }

        public void LockAndUnlock()
        {
            string pwd = string.Empty;
            // Locking with "1234" must also mark the saved config Locked as the string "True".
            Assert.True(this.form.Upload("21", "01", "1234"));
            Assert.True(this.form.GetLockoutPassword("01", ref pwd));
            Assert.Equal("1234", pwd);
            Assert.Equal("True", SavedMeter.Load(1).config.Locked);
            // While the meter is locked, both a single command and the full settings upload must
            // be refused.
            Assert.False(this.form.Upload("22", "01", "+000012"));
            Assert.False((bool)Call("Upload10Settings", "01", new FrmProgress()));

            // Unlocking with "0000" puts the meter back to where the other tests can upload.
            Assert.True(this.form.Upload("21", "01", "0000"));
            Assert.True(this.form.GetLockoutPassword("01", ref pwd));
            Assert.Equal("0000", pwd);
            Assert.Equal("False", SavedMeter.Load(1).config.Locked);
        }

        public void AnalogOutputFieldsFollowTheInstalledOption()
        {
            string[] fields = { "txtAnalogOutDisplay1", "txtAnalogOutDisplay2", "txtAnalogOutOutput1", "txtAnalogOutOutput2", "txtSensorBreak" };
            // The checks expect the Enabled state to follow as soon as Text is set, with no other
            // call.
            Control<TextBox>("txtAnalogOutput").Text = "Installed";
            foreach (string name in fields) { Assert.True(Control<TextBox>(name).Enabled, name); }
            Control<TextBox>("txtAnalogOutput").Text = "Not installed";
            foreach (string name in fields) { Assert.False(Control<TextBox>(name).Enabled, name); }
        }

        public void MeterAtAnotherAddressDoesNotAnswer()
        {
            // No meter answers at 02, so both the test read and the upload return false.
            Assert.False(main.TelnodorComm.TestRead("02"));
            Assert.False(this.form.Upload("20", "02", "1100"));
        }
    }
}
