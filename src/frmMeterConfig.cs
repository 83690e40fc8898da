/*
 * Loads one meter's saved configuration by id and shows it in the form's controls. From there the
 * user can read the settings from the meter, write the control values back to it, export them to
 * an HTML report, or lock and unlock the meter with a password; all meter traffic goes through
 * FormParent.TelnodorComm at the saved meter address. A write copies the controls into
 * saved.config with SyncConfigSettingsToFormControls, saves it, and then runs UploadSettings,
 * Upload10Settings and Upload for each command. That sync also sets displayDP, which the upload
 * reads, so it has to run first. Lock state is read from the meter by GetLockoutPassword, and
 * SetLocked or SetUnlocked keep the stored Locked flag in step with it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Web.UI;  //added reference from moved htmltextwriter class to web namespace

namespace MeterView
{
    public partial class frmMeterConfig : Form
    {
        #region Fields and Constructor

        /// <summary>
        /// Supplies TelnodorComm, the object every test read, download and query in this form is
        /// sent through.
        /// </summary>
        private frmMain FormParent;
        /// <summary>
        /// Holds the persisted config and settings for this meter. settings.MeterAddress is the
        /// address passed to every meter call, and Save(meterId) writes the record back after each
        /// change made here.
        /// </summary>
        private SavedMeter saved;
        /// <summary>
        /// Key for SavedMeter.Load and Save, and the number shown in the title and in log messages,
        /// always formatted "00" so that 5 reads "05".
        /// </summary>
        private int meterId;
        /// <summary>
        /// Decimal count for the currently selected input type. Only
        /// SyncConfigSettingsToFormControls sets it and only Upload10Settings reads it, in its last
        /// group, so it holds 0 until a write has synced the controls.
        /// </summary>
        private int displayDP;

        private string FirmwareVersion
        {
            get { return this.txtFirmwareRev.Text; }
        }

        /// <summary>
        /// Controls must exist before they are filled, so InitializeComponent runs first. The saved
        /// record is then loaded, shown, and its stored lock flag picks the lock image.
        /// </summary>
        public frmMeterConfig(frmMain formParent, int meterId)
        {
            InitializeComponent();
            this.FormParent = formParent;
            this.meterId = meterId;
            // For meterId 7 the title becomes "Meter #07 Configuration".
            this.Text = "Meter #" + meterId.ToString("00") + " Configuration";
            this.saved = SavedMeter.Load(meterId);
            // Filling the controls also raises txtAnalogOutput_TextChanged, so the analog output
            // boxes are enabled or disabled to match the loaded option text.
            SyncFormControlsToConfigSettings(this.saved.config);
            // Only the exact string "True" counts as locked. Any other value, null included, goes
            // to SetUnlocked, which then stores "False" and saves the record.
            if (this.saved.config.Locked == "True") { SetLocked(); }
            else { SetUnlocked(); }
        }
        #endregion
        #region Sync Functions

        /// <summary>
        /// Shows the config in the form's controls.
        /// </summary>
        private void SyncFormControlsToConfigSettings(Config config)
        {
            // Text settings are copied as stored strings with no parsing; they are only converted
            // to numbers during upload.
            this.txtFirmwareRev.Text = config.FirmwareRev;
            this.txtAnalogOutput.Text = config.OutputOption;
            // Stored integers are used directly as list positions. The ComboBox setter throws
            // ArgumentOutOfRangeException for a value below -1 or not less than the item count.
            this.cbInputType.SelectedIndex = config.InputType;
            this.cbTempSensor.SelectedIndex = config.TempSensor;
            this.cbTemperature.SelectedIndex = config.Temperature;
            this.cbFunctionType.SelectedIndex = config.FunctionType;
            this.cbRA1Mode.SelectedIndex = config.RA1Mode;
            this.cbRA2Mode.SelectedIndex = config.RA2Mode;
            this.cbIntensity.SelectedIndex = config.Intensity;
            // The decimal lists run in reverse order, so the index is Count - (decimals + 1). With
            // 4 items, 3 decimals select index 0 and 1 decimal selects index 2.
            // SyncConfigSettingsToFormControls applies the same formula back, so a round trip
            // returns the stored number.
            this.cbDecimalI.SelectedIndex = this.cbDecimalI.Items.Count - (config.DecimalI + 1);
            this.cbDecimalV.SelectedIndex = this.cbDecimalV.Items.Count - (config.DecimalV + 1);
            this.cbDecimalRT.SelectedIndex = this.cbDecimalRT.Items.Count - (config.DecimalRT + 1);
            this.cbFailSafe1.Checked = config.FailSafe1;
            this.cbFailSafe2.Checked = config.FailSafe2;
            this.cbRS422.Checked = config.RS422;
            this.txtScalingCurrentInput1.Text = config.ScalingCurrentInput1;
            this.txtScalingCurrentDisplay1.Text = config.ScalingCurrentDisplay1;
            this.txtScalingCurrentInput2.Text = config.ScalingCurrentInput2;
            this.txtScalingCurrentDisplay2.Text = config.ScalingCurrentDisplay2;
            this.txtScalingVoltageInput1.Text = config.ScalingVoltageInput1;
            this.txtScalingVoltageDisplay1.Text = config.ScalingVoltageDisplay1;
            this.txtScalingVoltageInput2.Text = config.ScalingVoltageInput2;
            this.txtScalingVoltageDisplay2.Text = config.ScalingVoltageDisplay2;
            this.txtRA1SetPoint.Text = config.RA1SetPoint;
            this.txtRA2SetPoint.Text = config.RA2SetPoint;
            this.txtRA1Reset.Text = config.RA1Reset;
            this.txtRA2Reset.Text = config.RA2Reset;
            this.txtRA1Delay.Text = config.RA1Delay;
            this.txtRA2Delay.Text = config.RA2Delay;
            this.txtRA1OffDelay.Text = config.RA1OffDelay;
            this.txtRA2OffDelay.Text = config.RA2OffDelay;
            this.txtAdjust.Text = config.Adjust;
            this.txtFilter.Text = config.Filter;
            this.txtBypass.Text = config.Bypass;
            this.txtTransDelay.Text = config.TransDelay;
            this.txtCutoff.Text = config.Cutoff;
            this.txtAnalogOutDisplay1.Text = config.AnalogOutDisplay1;
            this.txtAnalogOutOutput1.Text = config.AnalogOutOutput1;
            this.txtAnalogOutDisplay2.Text = config.AnalogOutDisplay2;
            this.txtAnalogOutOutput2.Text = config.AnalogOutOutput2;
            this.txtSensorBreak.Text = config.SensorBreak;
        }

        /// <summary>
        /// Copies the form's controls into the config, and keeps the decimals of the selected input
        /// in displayDP for the upload.
        /// </summary>
        private void SyncConfigSettingsToFormControls(Config config)
        {
            // Each field is overwritten from its control, so whatever is showing on the form,
            // including unsaved edits, replaces the previous config contents.
            config.FirmwareRev = this.txtFirmwareRev.Text;
            config.OutputOption = this.txtAnalogOutput.Text;
            config.InputType = this.cbInputType.SelectedIndex;
            config.TempSensor = this.cbTempSensor.SelectedIndex;
            config.Temperature = this.cbTemperature.SelectedIndex;
            config.FunctionType = this.cbFunctionType.SelectedIndex;
            config.RA1Mode = this.cbRA1Mode.SelectedIndex;
            config.RA2Mode = this.cbRA2Mode.SelectedIndex;
            config.Intensity = this.cbIntensity.SelectedIndex;
            // Inverse of the reversed index. With 4 items, index 2 gives 4 - 3 = 1 decimal. With
            // no selection (index -1) the result equals the item count.
            config.DecimalI = this.cbDecimalI.Items.Count - (this.cbDecimalI.SelectedIndex + 1);
            config.DecimalV = this.cbDecimalV.Items.Count - (this.cbDecimalV.SelectedIndex + 1);
            config.DecimalRT = this.cbDecimalRT.Items.Count - (this.cbDecimalRT.SelectedIndex + 1);
            config.FailSafe1 = this.cbFailSafe1.Checked;
            config.FailSafe2 = this.cbFailSafe2.Checked;
            config.RS422 = this.cbRS422.Checked;
            config.ScalingCurrentInput1 = this.txtScalingCurrentInput1.Text;
            config.ScalingCurrentDisplay1 = this.txtScalingCurrentDisplay1.Text;
            config.ScalingCurrentInput2 = this.txtScalingCurrentInput2.Text;
            config.ScalingCurrentDisplay2 = this.txtScalingCurrentDisplay2.Text;
            config.ScalingVoltageInput1 = this.txtScalingVoltageInput1.Text;
            config.ScalingVoltageDisplay1 = this.txtScalingVoltageDisplay1.Text;
            config.ScalingVoltageInput2 = this.txtScalingVoltageInput2.Text;
            config.ScalingVoltageDisplay2 = this.txtScalingVoltageDisplay2.Text;
            config.RA1SetPoint = this.txtRA1SetPoint.Text;
            config.RA2SetPoint = this.txtRA2SetPoint.Text;
            config.RA1Reset = this.txtRA1Reset.Text;
            config.RA2Reset = this.txtRA2Reset.Text;
            config.RA1Delay = this.txtRA1Delay.Text;
            config.RA2Delay = this.txtRA2Delay.Text;
            config.RA1OffDelay = this.txtRA1OffDelay.Text;
            config.RA2OffDelay = this.txtRA2OffDelay.Text;
            config.Adjust = this.txtAdjust.Text;
            config.Filter = this.txtFilter.Text;
            config.Bypass = this.txtBypass.Text;
            config.TransDelay = this.txtTransDelay.Text;
            config.Cutoff = this.txtCutoff.Text;
            config.AnalogOutDisplay1 = this.txtAnalogOutDisplay1.Text;
            config.AnalogOutOutput1 = this.txtAnalogOutOutput1.Text;
            config.AnalogOutDisplay2 = this.txtAnalogOutDisplay2.Text;
            config.AnalogOutOutput2 = this.txtAnalogOutOutput2.Text;
            config.SensorBreak = this.txtSensorBreak.Text;
            // Input index 0 takes the current decimals and 1 the voltage decimals; every other
            // index, including -1, takes the RT decimals. The export's DP cell uses the same
            // choice.
            switch (this.cbInputType.SelectedIndex)
            {
                case 0: displayDP = config.DecimalI; break;
                case 1: displayDP = config.DecimalV; break;
                default: displayDP = config.DecimalRT; break;
            }
        }
        #endregion
        #region Exports

        private void btnExport_Click(object sender, EventArgs e)
        {
            ExportToHTML();
        }

        /// <summary>
        /// Optionally refreshes the form from the meter, asks for a target file, and writes an HTML
        /// report built from the control values rather than from saved.config. The Firmware text
        /// decides which optional columns and tables appear.
        /// </summary>
        private void ExportToHTML()
        {
            try
            {
                // Answering No skips the download, so the report shows whatever the controls hold,
                // unsaved edits included.
                if (MessageBox.Show("Would you like to read the meter settings now?", "Important", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Config tempConfig = new Config();
                    // The second TestRead is only attempted when the first one fails, which gives
                    // the meter two chances to answer before the export is abandoned.
                    if (!FormParent.TelnodorComm.TestRead(this.saved.settings.MeterAddress) && !FormParent.TelnodorComm.TestRead(this.saved.settings.MeterAddress))
                    {
                        MessageBox.Show("Communication failure! Meter not found.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // The download fills a fresh Config. It then replaces the controls and the
                    // saved record, so edits not yet written are lost even if the user later
                    // cancels the file dialog.
                    FormParent.TelnodorComm.DownloadMeterConfig(this.saved.settings.MeterAddress, tempConfig);
                    SyncFormControlsToConfigSettings(tempConfig);
                    this.toolStripStatusLabel1.Text = "Source of configuration: Download from meter";
                    this.saved.config = tempConfig;
                    this.saved.Save(meterId);
                }
                DateTime now = DateTime.Now;
                // The suggested name is "cfg", then twelve digits from year down to minute, then
                // ".htm", so two exports in the same minute propose the same name.
                string filename = "cfg" + now.ToString("yyyyMMddHHmm") + ".htm";
                this.saveFileDialog1.Filter = "HTML file (*.htm)|*.htm*|All files (*.*)|*.*";
                this.saveFileDialog1.FilterIndex = 0;
                this.saveFileDialog1.DefaultExt = "htm";
                this.saveFileDialog1.FileName = filename;
                // Cancelling here ends the export. A download done above stays saved.
                if (saveFileDialog1.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // A failure to delete or create the file is logged and reported, and the method
                // returns without writing anything.
                FileStream fs;
                try
                {
                    // An existing file at the path chosen in the dialog is replaced.
                    if (File.Exists(saveFileDialog1.FileName))
                    {
                        File.Delete(saveFileDialog1.FileName);
                    }
                    fs = new FileStream(saveFileDialog1.FileName, FileMode.Create);
                }
                catch (Exception ex)
                {
                    MVLogWriter.LogEvent("File I/O Exception in CreateConfigFile: " + ex.Message, false);
                    MessageBox.Show("A valid config file name is required. Please try again.", global::MeterView.Properties.Settings.Default.CompanyProgramName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // The using block disposes the writer and, through the StreamWriter, the
                // FileStream opened above.
                using (HtmlTextWriter writer = new HtmlTextWriter(new StreamWriter(fs)))
                {
                    string header = "<h1><center>" + Properties.Settings.Default.CompanyModelName + " Configuration File</center></h1>";
                    writer.WriteLine(header);
                    // The cell shows the full path chosen in the dialog, not just the file name.
                    writer.WriteLine("<FONT SIZE = 4><center><table border=0><tr><td width=350 nowrap=\"nowrap\"><b>Filename:</b> " + saveFileDialog1.FileName + "</td>");
                    string dateString = "yyyy-MM-dd HH:mm:ss";
                    // Non-breaking space entities used to pad header cells. The names give the
                    // count: one, three and four entities.
                    string bigSP = "&nbsp";
                    string threeSP = "&nbsp&nbsp&nbsp";
                    string tabSP = "&nbsp&nbsp&nbsp&nbsp";
                    writer.WriteLine("<td nowrap=\"nowrap\" width=300><b>Created: </b>" + now.ToString(dateString) + "</td>");
                    writer.WriteLine("<td nowrap=\"nowrap\" width=300><b>Generated by: </b>" + Properties.Settings.Default.CompanyProgramName + ", " + Properties.Settings.Default.BuildVersion +
                        " - Build " + Properties.Settings.Default.BuildNumber + "</td></tr></table></center></FONT>");
                    writer.WriteLine("<center><hr><table border = 1><tr><th COLSPAN = 4>Input Configuration</th></tr>");
                    writer.WriteLine("<tr><th>" + threeSP + "Input Selected" + threeSP + "</th><th>" + threeSP + "Decimal Point" + threeSP + "</th><th>" + threeSP + "Temperature sensor" + threeSP + "</th><th>" + threeSP + "Degrees F or C" + threeSP + "</th></tr>");
                    // Each value sits between a named start marker and a matching END marker, for
                    // example <INPUTYPE> and <INPUTYPEEND>. Browsers do not render unknown tags,
                    // so only the value text shows on the page.
                    writer.WriteLine("<tr><td><center><INPUTYPE>" + this.cbInputType.SelectedItem?.ToString() + "<INPUTYPEEND></center></td>");
                    // The decimal cell follows the same index rule as displayDP: 0 current, 1
                    // voltage, anything else RT.
                    switch (cbInputType.SelectedIndex)
                    {
                        case 0: writer.WriteLine("<td><center><DP>" + cbDecimalI.SelectedItem?.ToString() + "<DPEND></center></td>"); break;
                        case 1: writer.WriteLine("<td><center><DP>" + cbDecimalV.SelectedItem?.ToString() + "<DPEND></center></td>"); break;
                        default: writer.WriteLine("<td><center><DP>" + cbDecimalRT.SelectedItem?.ToString() + "<DPEND></center></td>"); break;
                    }
                    // Both the current and voltage decimal markers are written whatever input is
                    // selected, and they are placed outside any table cell.
                    writer.WriteLine("<DPI>" + cbDecimalI.SelectedItem?.ToString() + "<DPIEND>");
                    writer.WriteLine("<DPV>" + cbDecimalV.SelectedItem?.ToString() + "<DPVEND>");
                    // Input index 3 gives one of two RTD labels, chosen by whether sensor index is
                    // 0. For other inputs, sensor index 3 gets a fixed label and every other
                    // sensor index prints the list text.
                    if (cbInputType.SelectedIndex == 3)
                    {
                        if (cbTempSensor.SelectedIndex == 0)
                        {
                            writer.WriteLine("<td><center><TS>100 ohm RTD, 385<TSEND></center></td>");
                        }
                        else { writer.WriteLine("<td><center><TS>100 ohm RTD, 392<TSEND></center></td>"); }
                    }
                    else if (cbTempSensor.SelectedIndex == 3)
                    {
                        writer.WriteLine("<td><center><TS>Type T, 0.1 deg<TSEND></center></td>");
                    }
                    else { writer.WriteLine("<td><center><TS>" + cbTempSensor.SelectedItem?.ToString() + "<TSEND></center></td>"); }
                    // Temperature index 0 prints degrees F and every other index prints degrees C.
                    // This line also closes the input table.
                    if (cbTemperature.SelectedIndex == 0)
                    {
                        writer.WriteLine("<td><center><FC>degrees F<FCEND></center></td></tr></table><br>");
                    }
                    else { writer.WriteLine("<td><center><FC>degrees C<FCEND></center></td></tr></table><br>"); }
                    writer.WriteLine("<center><table border = 0><tr>");
                    //if firmware version is 2.5 or higher, draw function type box
                    if (Convert.ToDouble(FirmwareVersion) >= 2.5)
                    {
                        writer.WriteLine("<td><table border=1><tr><th nowrap=\"nowrap\" COLSPAN=1>Function Type</th></tr>");
                        // SelectedItem is concatenated directly, so a missing selection prints as
                        // empty text.
                        writer.WriteLine("<tr><td><center><FUNCTIONTYPE>" + this.cbFunctionType.SelectedItem + "<FUNCTIONTYPEEND></center></td></tr></table>");
                    }
                    writer.WriteLine("<td><table border = 1><tr><th nowrap=\"nowrap\" COLSPAN = 3>Current and Voltage Scaling </th></tr>");
                    writer.WriteLine("<tr><td><b><center>" + tabSP + "Input Type" + tabSP + "</center></b></td><td><b><center>" + tabSP + "Input" + tabSP + "</center></b></td><td><b><center>" + tabSP + "Display" + tabSP + "</center></b></td></tr>");
                    // The two current rows carry markers INPUT0/DISPLAY0 and INPUT1/DISPLAY1; the
                    // voltage rows carry INPUT2/DISPLAY2 and INPUT3/DISPLAY3.
                    writer.WriteLine("<tr><td ROWSPAN=2><b><center> 4-20 mA </center></b></td>");
                    writer.WriteLine("<td><center><INPUT0>" + this.txtScalingCurrentInput1.Text + "<INPUT0END></center></td>");
                    writer.WriteLine("<td><center><DISPLAY0>" + this.txtScalingCurrentDisplay1.Text + "<DISPLAY0END></center></td></tr>");
                    writer.WriteLine("<tr><td><center><INPUT1>" + this.txtScalingCurrentInput2.Text + "<INPUT1END></center></td>");
                    writer.WriteLine("<td><center><DISPLAY1>" + this.txtScalingCurrentDisplay2.Text + "<DISPLAY1END></center></td></tr>");
                    writer.WriteLine("<tr><td ROWSPAN=2><b><center> 0-10 V </center> </b></td>");
                    writer.WriteLine("<td><center><INPUT2>" + this.txtScalingVoltageInput1.Text + "<INPUT2END></center></td>");
                    writer.WriteLine("<td><center><DISPLAY2>" + this.txtScalingVoltageDisplay1.Text + "<DISPLAY2END></center></td></tr>");
                    writer.WriteLine("<tr><td><center><INPUT3>" + this.txtScalingVoltageInput2.Text + "<INPUT3END></center></td>");
                    writer.WriteLine("<td><center><DISPLAY3>" + this.txtScalingVoltageDisplay2.Text + "<DISPLAY3END></td></tr></table></td>");
                    writer.WriteLine("<td><table border = 1><th COLSPAN = 3>Relay/Alarm Settings</th>");
                    writer.WriteLine("<tr><td><center><b>" + tabSP + "Parameter" + tabSP + "</b></center></td>");
                    writer.WriteLine("<td><center><b>" + tabSP + "Relay 1" + tabSP + "</b></center></td>");
                    writer.WriteLine("<td><center><b>" + tabSP + "Relay 2" + tabSP + "</b></center></td></tr>");
                    writer.WriteLine("<tr><td><b>Action</b></td>");
                    writer.WriteLine("<td><center><RELAYMODE1>" + this.cbRA1Mode.SelectedItem?.ToString() + "<RELAYMODE1END></center></td>");
                    writer.WriteLine("<td><center><RELAYMODE2>" + this.cbRA2Mode.SelectedItem?.ToString() + "<RELAYMODE2END></center></td></tr>");
                    // Each fail-safe checkbox is printed as "On" or "Off" under its own RELAYSAFE
                    // marker.
                    if (!this.cbFailSafe1.Checked)
                    {
                        writer.WriteLine("<tr><td><b>Fail-Safe</b></td><td><center><RELAYSAFE1>Off<RELAYSAFE1END></center></td>");
                    }
                    else { writer.WriteLine("<tr><td><b>Fail-Safe</b></td><td><center><RELAYSAFE1>On<RELAYSAFE1END></center></td>"); }
                    if (!this.cbFailSafe2.Checked)
                    {
                        writer.WriteLine("<td><center><RELAYSAFE2>Off<RELAYSAFE2END></center></td>");
                    }
                    else { writer.WriteLine("<td><center><RELAYSAFE2>On<RELAYSAFE2END></center></td>"); }
                    // The set, reset and delay rows print the raw text box contents. The delay
                    // rows add a " sec." suffix after the END marker.
                    writer.WriteLine("<tr><td><b>Set Value</b></td>");
                    writer.WriteLine("<td><center><RELAYSET1>" + this.txtRA1SetPoint.Text + "<RELAYSET1END></center></td>");
                    writer.WriteLine("<td><center><RELAYSET2>" + this.txtRA2SetPoint.Text + "<RELAYSET2END></center></td>");
                    writer.WriteLine("<tr><td><b>Reset Value</b></td>");
                    writer.WriteLine("<td><center><RELAYRESET1>" + this.txtRA1Reset.Text + "<RELAYRESET1END></center></td>");
                    writer.WriteLine("<td><center><RELAYRESET2>" + this.txtRA2Reset.Text + "<RELAYRESET2END></center></td>");
                    writer.WriteLine("<tr><td><b>On Delay</b></td>");
                    writer.WriteLine("<td><center><RELAYON1>" + this.txtRA1Delay.Text + "<RELAYON1END> sec.</center></td>");
                    writer.WriteLine("<td><center><RELAYON2>" + this.txtRA2Delay.Text + "<RELAYON2END> sec.</center></td>");
                    writer.WriteLine("<tr><td><b>Off Delay</b></td>");
                    writer.WriteLine("<td><center><RELAYOFF1>" + this.txtRA1OffDelay.Text + "<RELAYOFF1END> sec.</center></td>");
                    writer.WriteLine("<td><center><RELAYOFF2>" + this.txtRA2OffDelay.Text + "<RELAYOFF2END> sec.</center></td></table></td>");
                    writer.WriteLine("<table border=0><tr><td><center><table border=1>");
                    writer.WriteLine("<tr><th COLSPAN = 6>Display Response Variables</th></tr>");
                    writer.WriteLine("<tr><th>Adjust</th><th>Filter</th><th>Bypass</th><th>Trans. Delay</th>");
                    // The header cells here and the data cells below are gated by the same test,
                    // so the columns stay aligned under either firmware branch.
                    if (Convert.ToDouble(FirmwareVersion) >= 2.5)
                    {
                        writer.WriteLine("<th>Cutoff</th>");
                        writer.WriteLine("<th>RS422 Mode</th>");
                    }
                    writer.WriteLine("</tr><tr>");
                    writer.WriteLine("<td><center><ADJUST>" + this.txtAdjust.Text + "<ADJUSTEND></center></td><td><center><FILTER>" + this.txtFilter.Text + "<FILTEREND></center></td>" +
                    "<td><center><BYPASS>" + this.txtBypass.Text + "<BYPASSEND></center><td><center><TTD>" + this.txtTransDelay.Text + "<TTDEND></center></td>");
                    if (Convert.ToDouble(FirmwareVersion) >= 2.5)
                    {
                        writer.WriteLine("<td><center><CUTOFF>" + txtCutoff.Text + "<CUTOFFEND></center></td>");
                        // Printed as "True" or "False" from the checkbox state.
                        writer.WriteLine("<td><center><RS422>" + cbRS422.Checked.ToString() + "<RS422END></center></td>");
                    }
                    writer.WriteLine("</tr></table>");
                    writer.WriteLine("<td><table border=1><tr><th COLSPAN = 4>Miscellaneous</th></tr>");
                    writer.WriteLine("<tr><th> Password </th><th> Meter Address </th></tr>");
                    // The PASSWORD marker pair is always written empty. The address comes from the
                    // saved settings, not from a control.
                    writer.WriteLine("<tr><td><center><PASSWORD><PASSWORDEND></center></td><td><center><Address>" + this.saved.settings.MeterAddress + "<AddressEND></center></td>");
                    writer.WriteLine("</tr></table></center></td></tr></table><br>");
                    writer.WriteLine("<table border=0><tr><td>");
                    // At 2.5 or above an extra table is opened. At 3.0 or above it gets the
                    // Display Intensity row, and a further table tag follows.
                    if (Convert.ToDouble(FirmwareVersion) >= 2.5)
                    {
                        writer.WriteLine("<center><table border=1>");
                        if (Convert.ToDouble(FirmwareVersion) >= 3.0)
                        {
                            writer.WriteLine("<tr><th COLSPAN=1>Display Intensity</th></tr>");
                            writer.WriteLine("<tr><td><center><DISPLAYDIMMING>" + cbIntensity.SelectedItem + "<DISPLAYDIMMINGEND></center></td></tr></table><br>");
                            writer.WriteLine("<table border=1>");
                        }
                    }
                    // The analog output values are printed whatever the option text says,
                    // including when the boxes are disabled.
                    writer.WriteLine("<table border=1><tr><th nowrap=\"nowrap\" COLSPAN = 3>Output Option Installed</th></tr>");
                    writer.WriteLine("<tr><td><center><OUTPUTOPTION>" + this.txtAnalogOutput.Text + "<OUTPUTOPTIONEND></center></td></tr></table><br>");
                    writer.WriteLine("<table border=1><tr><th nowrap=\"nowrap\" COLSPAN = 3>Analog Output Settings</th></tr>");
                    writer.WriteLine("<tr><th>" + bigSP + "Display" + bigSP + "</th><th>" + bigSP + "Output" + bigSP + "</th><th>" + bigSP + "Sensor Break" + bigSP + "</th></tr>");
                    writer.WriteLine("<tr><td><center><DACDISPLAY1>" + this.txtAnalogOutDisplay1.Text + "<DACDISPLAY1END></center></td><td><center><DACOUTPUT1>" + this.txtAnalogOutOutput1.Text + "<DACOUTPUT1END></center></td>");
                    writer.WriteLine("<td ROWSPAN=2><center><SENSORBREAK>" + this.txtSensorBreak.Text + "<SENSORBREAKEND></center></td></tr>");
                    writer.WriteLine("<tr><td><center><DACDISPLAY2>" + this.txtAnalogOutDisplay2.Text + "<DACDISPLAY2END></center></td><td><center><DACOUTPUT2>" + this.txtAnalogOutOutput2.Text + "<DACOUTPUT2END></center></td>");
                    writer.WriteLine("</tr></table></center></td><td>");
                    writer.WriteLine("</td></table>");
                    writer.WriteLine("<center><table border=0><tr>");
                    // The footer text comes entirely from application settings.
                    writer.WriteLine("<td width=720 align=center valign=bottom><br><h5><b>" + global::MeterView.Properties.Settings.Default.CompanyName + "</b><br>");
                    writer.WriteLine(global::MeterView.Properties.Settings.Default.CompanyAddress + "<br>" + global::MeterView.Properties.Settings.Default.CompanyPhoneNumber + "</h5></td>");
                    writer.WriteLine("</tr></table>");
                    // Closes the writer before the success message. Disposal at the end of the
                    // using block follows the close.
                    writer.Close();
                    MessageBox.Show("Configuration exported successfully", "MeterView 3", MessageBoxButtons.OK);
                }
            }
            catch (IOException x)
            {
                throw new ApplicationException("Exception caught in ExportToHTML: " + x.Message);
            }
        }
        #endregion
        #region Lock/Unlock Functions

        /// <summary>
        /// Sends function "21" with "0000", the password value GetLockoutPassword treats as
        /// unlocked, and returns Upload's result.
        /// </summary>
        private bool UnlockMeter(string address)
        {
            if (!Upload("21", address, "0000")) { return false; }
            return true;
        }
        /// <summary>
        /// Same command as UnlockMeter but with the user's new password as the value.
        /// </summary>
        private bool LockMeter(string address, string pwd)
        {
            if (!Upload("21", address, pwd)) { return false; }
            return true;
        }
        /// <summary>
        /// Disposes the previous image before replacing it with the embedded resource. The record
        /// is saved only when the stored flag actually changes, so repeated calls cost no extra
        /// writes.
        /// </summary>
        private void SetLocked()
        {
            this.picImageLock.Image?.Dispose();
            this.picImageLock.Image = new Bitmap(Assembly.GetEntryAssembly().GetManifestResourceStream("MeterView.Resources.locked.png"));
            if (this.saved.config.Locked != "True")
            {
                this.saved.config.Locked = "True";
                this.saved.Save(meterId);
            }
        }
        /// <summary>
        /// Mirror of SetLocked with the unlocked image and the "False" flag.
        /// </summary>
        private void SetUnlocked()
        {
            this.picImageLock.Image?.Dispose();
            this.picImageLock.Image = new Bitmap(Assembly.GetEntryAssembly().GetManifestResourceStream("MeterView.Resources.unlocked.png"));
            if (this.saved.config.Locked != "False")
            {
                this.saved.config.Locked = "False";
                this.saved.Save(meterId);
            }
        }
        /// <summary>
        /// Reads the current password from the meter first, and stops silently if
        /// GetLockoutPassword already reported a failure. "0000" means unlocked, so the user picks
        /// a password to lock with. Any other value means locked, so the entered password is
        /// checked before the meter is unlocked.
        /// </summary>
        private void picImageLock_Click(object sender, EventArgs e)
        {
            string pwd = string.Empty;
            if (!GetLockoutPassword(this.saved.settings.MeterAddress, ref pwd)) { return; }
            if (pwd == "0000")
            {  // Unlocked meter
                // The true argument selects the dialog mode used for setting a new password, and
                // the form is passed as owner.
                frmPwd frmPassword = new frmPwd(true);
                if (frmPassword.ShowDialog(this) == DialogResult.OK)
                {
                    // Lock Meter
                    if (!LockMeter(this.saved.settings.MeterAddress, frmPassword.pwd))
                    {
                        MessageBox.Show("Failed to lock meter. Meter is still unlocked.");
                        MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " failed to lock", false);
                    }
                    else
                    {
                        MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " locked", false);
                        SetLocked();
                    }
                }
            }
            else
            {  // Locked meter
                frmPwd frmPassword = new frmPwd(false);
                if (frmPassword.ShowDialog() == DialogResult.OK)
                {
                    // The password is checked here against the value just read from the meter. The
                    // unlock command itself only sends "0000".
                    if (pwd == frmPassword.pwd)
                    {
                        if (!UnlockMeter(this.saved.settings.MeterAddress))
                        {
                            MessageBox.Show("Correct password. Failed to unlock meter.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " failed to unlock", false);
                        }
                        else
                        {
                            MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " unlocked", false);
                            SetUnlocked();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Incorrect password. Meter is still locked.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Hover feedback: darker background and a hand cursor while over the lock image;
        /// MouseLeave restores both.
        /// </summary>
        private void picImageLock_MouseEnter(object sender, EventArgs e)
        {
            picImageLock.BackColor = System.Drawing.Color.DarkGray;
            this.Cursor = Cursors.Hand;
        }

        private void picImageLock_MouseLeave(object sender, EventArgs e)
        {
            picImageLock.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Besides returning the password through oPwd, this updates the lock image and the stored
        /// Locked flag. It returns false, leaving oPwd untouched, when the meter cannot be reached
        /// or no valid reply arrives.
        /// </summary>
        public bool GetLockoutPassword(string address, ref string oPwd)
        {
            string pwd = "0000";
            int tries = 0;
            if (!FormParent.TelnodorComm.TestRead(address) && !FormParent.TelnodorComm.TestRead(address))
            {
                MessageBox.Show("Communication failure! Meter not found.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Success sets tries to 0 before breaking. If all three attempts fail, the final check
            // increments tries to 4, so the non-zero test below reports the error. A success on
            // the third attempt still resets it to 0.
            while (tries++ < 3)
            {  // 3 attempts for reading the lockout password from the meter
                string response = FormParent.TelnodorComm.QueryMeter("EF", address, "02", true);
                // Only a reply exactly 42 characters long is decoded. The two 5-character groups
                // at offsets 15 and 9 are joined with a space, in that order, and converted by
                // Hex2DecString.
                if (!string.IsNullOrEmpty(response) && response.Length == 42)
                {
                    pwd = MVHelper.Hex2DecString(response.Substring(15, 5) + " " + response.Substring(9, 5));
                    if (MVHelper.IsNumeric(pwd, false))
                    {
                        tries = 0;
                        break;
                    }
                }
            }
            // tries is non-zero only when the loop ran out of attempts without a numeric password.
            if (tries > 0)
            {
                MVLogWriter.LogEvent("Error retrieving Lockout status", false);
                MessageBox.Show("Error retrieving Lockout status", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (pwd == "0000")
            {  // The meter is unlocked
                SetUnlocked();
                oPwd = "0000";
            }
            else
            {  // The meter is locked
                SetLocked();
                oPwd = pwd;
            }
            return true;
        }

        /// <summary>
        /// Confirms the overwrite, reads the lock state, and unlocks with the user's password when
        /// needed. It then saves and uploads the form values.
        /// </summary>
        private void btnWriteToMeter_Click(object sender, EventArgs e)
        {
            string pwd = string.Empty;
            if (DialogResult.Yes != MessageBox.Show("Overwrite current meter settings?", "MeterView 3", MessageBoxButtons.YesNo, MessageBoxIcon.Question)) { return; }
            if (!GetLockoutPassword(this.saved.settings.MeterAddress, ref pwd)) { return; }
            // A locked meter has to be unlocked before settings can be written. A cancelled
            // password dialog stops the write.
            if (pwd != "0000")
            { // unlock
                frmPwd frmPassword = new frmPwd(false);
                if (frmPassword.ShowDialog() == DialogResult.OK)
                {
                    // A correct password whose unlock command fails stops the write. A successful
                    // unlock falls through to the log entry and SetUnlocked below.
                    if (pwd == frmPassword.pwd)
                    {
                        if (!UnlockMeter(this.saved.settings.MeterAddress))
                        {
                            MessageBox.Show("Correct password. Failed to unlock meter.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " failed to unlock", false);
                            return;
                        }
                    }
                    else { MessageBox.Show("Incorrect password. Meter is still locked.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                    MVLogWriter.LogEvent("Meter #" + meterId.ToString("00") + " unlocked", false);
                    SetUnlocked();
                }
                else { return; }
            }
            // write settings
            SyncConfigSettingsToFormControls(this.saved.config);
            // The record is saved before the upload starts, so if the upload fails the saved file
            // holds the form values while the meter may keep its old settings.
            this.saved.Save(meterId);
            // Relies on the sync above having set displayDP for the final settings group.
            UploadSettings(this.saved.settings.MeterAddress);
        }

        /// <summary>
        /// Replaces both the saved record and the controls with a fresh download, after the same
        /// double TestRead check used by the export.
        /// </summary>
        private void btnReadMeter_Click(object sender, EventArgs e)
        {
            Config tempConfig = new Config();
            if (!FormParent.TelnodorComm.TestRead(this.saved.settings.MeterAddress) && !FormParent.TelnodorComm.TestRead(this.saved.settings.MeterAddress))
            {
                MessageBox.Show("Communication failure! Meter not found.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            FormParent.TelnodorComm.DownloadMeterConfig(this.saved.settings.MeterAddress, tempConfig);
            this.saved.config = tempConfig;
            this.saved.Save(meterId);
            SyncFormControlsToConfigSettings(tempConfig);
            this.toolStripStatusLabel1.Text = "Source of configuration: Download from meter";
        }
        #endregion
        #region Upload Functions

        /// <summary>
        /// Only the exact text "Not installed" disables the five analog output boxes; any other
        /// text enables them. The event also fires when the constructor or a download sets the
        /// text.
        /// </summary>
        private void txtAnalogOutput_TextChanged(object sender, EventArgs e)
        {
            if (this.txtAnalogOutput.Text == "Not installed")
            {
                txtAnalogOutDisplay1.Enabled = false;
                txtAnalogOutDisplay2.Enabled = false;
                txtAnalogOutOutput1.Enabled = false;
                txtAnalogOutOutput2.Enabled = false;
                txtSensorBreak.Enabled = false;
            }
            else
            {
                txtAnalogOutDisplay1.Enabled = true;
                txtAnalogOutDisplay2.Enabled = true;
                txtAnalogOutOutput1.Enabled = true;
                txtAnalogOutOutput2.Enabled = true;
                txtSensorBreak.Enabled = true;
            }
        }

        /// <summary>
        /// Tries the command at most twice, retrying only on an empty reply. It returns false if
        /// QueryMeter throws or both replies were empty.
        /// </summary>
        public bool Upload(string functionCode, string address, string value)
        {
            // Counts empty replies. Any non-empty reply ends the loop as a success, whatever its
            // content.
            int attempt = 0;
            try
            {
                while (attempt < 2)
                {
                    string resultMsg = FormParent.TelnodorComm.QueryMeter(functionCode, address, value, true);
                    if (string.IsNullOrEmpty(resultMsg)) { attempt++; }
                    else { resultMsg = resultMsg.Substring(0, resultMsg.Length - 2); break; }
                }
            }
            catch { return false; }
            // Trace: a first reply gives attempt 0, so true. An empty reply then a reply gives 1,
            // so true. Two empty replies give 2, so false.
            return attempt < 2;
        }

        private void UploadSettings(string address)
        {
            // The progress form is shown modelessly while the uploads run synchronously on this
            // thread, then closed before the result message.
            FrmProgress frmProgress = new FrmProgress();
            frmProgress.Show(this);
            bool done = Upload10Settings(address, frmProgress);
            frmProgress.Close();
            if (done)
            {
                MessageBox.Show("Meter settings written.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else { MessageBox.Show("Communication failure! Meter settings were not all written.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Sends three groups: current input calibration (5 steps), voltage calibration (6 steps),
        /// then the final input configuration with adjust, filter and bypass (5 steps). That is 16
        /// CompleteStep calls, matching AddSteps. Steps already sent stay applied on the meter when
        /// a later step fails.
        /// </summary>
        private bool Upload10Settings(string address, FrmProgress frmProgress)
        {
            string value = string.Empty;

            // There will be a 16 step process
            frmProgress.AddSteps(16);

            // Send Input Config
            int tempDP = (this.cbDecimalI.Items.Count - (this.cbDecimalI.SelectedIndex + 1));
            // The input configuration word is 9 fixed bits, 3 decimal bits and 4 input bits, 16 in
            // all. For 2 decimals the string is "000100011" + "010" + "0100" before Bin2Hex.
            value = "000100011";
            if (tempDP == 1) { value += "001"; }
            else if (tempDP == 2) { value += "010"; }
            else if (tempDP == 3) { value += "011"; }
            else if (tempDP == 0) { value += "110"; }
            value += "0100"; // 0-20mA input
            value = MVHelper.Bin2Hex(value);
            // A step that the meter does not answer stops the sequence, and the method returns false.
            if (!Upload("20", address, value)) { return false; }
            frmProgress.CompleteStep(1);

            if (!Upload("32", address, "")) { return false; } // Quick Start (Needed before making calibration changes)
            frmProgress.CompleteStep(1);

            // The display value is formatted as uppercase hex, padded to 4 digits, doubled, and
            // byte-swapped in each half. For a result of 1000: "3E8" becomes "03E8", then
            // "03E803E8", then "E803E803".
            value = "0000" + string.Format("{0:X}", MVHelper.MoveDecimalPoint(this.txtScalingCurrentDisplay1.Text, 0));  // Convert display value
            value = value.Substring(value.Length - 4, 4);
            value = value + value.Substring(value.Length - 4, 4);
            value = value.Substring(2, 2) + value.Substring(0, 2) + value.Substring(value.Length - 2, 2) + value.Substring(4, 2);
            if (!Upload("EF", address, "38" + value)) { return false; }  // Program display value for 20mA
            frmProgress.CompleteStep(1);

            // The prefix is hex 48, which formats as "30". The input text is scaled by 100 before
            // float conversion, so "4" is sent as 400 and "4.5" as 450.
            value = string.Format("{0:X}", 48) + MVHelper.FloatToHex(100 * Convert.ToSingle(this.txtScalingCurrentInput1.Text, System.Globalization.CultureInfo.InvariantCulture));  // Input value
            if (!Upload("EF", address, value)) { return false; }
            frmProgress.CompleteStep(1);

            if (!Upload("EF", address, "I")) { return false; }  // Storing cal parameters to EEPROM
            frmProgress.CompleteStep(1);
            // The half-second pause blocks the form, since the whole upload runs on the UI thread.
            System.Threading.Thread.Sleep(500);

            /*  Send Input/Decimal point change to meter */
            tempDP = this.cbDecimalV.Items.Count - (this.cbDecimalV.SelectedIndex + 1);
            value = "000000001";
            if (tempDP == 1) { value += "001"; }
            else if (tempDP == 2) { value += "010"; }
            else if (tempDP == 3) { value += "011"; }
            else if (tempDP == 0) { value += "110"; }
            value += "0100";
            value = MVHelper.Bin2Hex(value);
            if (!Upload("20", address, value)) { return false; }
            frmProgress.CompleteStep(1);

            if (!Upload("32", address, "")) { return false; } // Quick Start  (Needed before making calibration changes)
            frmProgress.CompleteStep(1);

            // Same 4-digit hex doubling and byte swap as the current display value, sent with
            // prefix "48".
            value = "0000" + string.Format("{0:X}", MVHelper.MoveDecimalPoint(this.txtScalingVoltageDisplay1.Text, 0));  // Convert display value
            value = value.Substring(value.Length - 4, 4);
            value = value + value.Substring(value.Length - 4, 4);
            value = value.Substring(2, 2) + value.Substring(0, 2) + value.Substring(value.Length - 2, 2) + value.Substring(4, 2);
            if (!Upload("EF", address, "48" + value)) { return false; }  // Program display value for 10V
            frmProgress.CompleteStep(1);

            // 64 and 68 format as "40" and "44". The input texts are again scaled by 100, so "10"
            // is sent as 1000 through FloatToHex.
            value = string.Format("{0:X}", 64) + MVHelper.FloatToHex(100 * Convert.ToSingle(this.txtScalingVoltageInput1.Text, System.Globalization.CultureInfo.InvariantCulture));  // Input value for 0V
            if (!Upload("EF", address, value)) { return false; }
            frmProgress.CompleteStep(1);

            value = string.Format("{0:X}", 68) + MVHelper.FloatToHex(100 * Convert.ToSingle(this.txtScalingVoltageInput2.Text, System.Globalization.CultureInfo.InvariantCulture));  // Input value for 10V
            if (!Upload("EF", address, value)) { return false; }
            frmProgress.CompleteStep(1);

            if (!Upload("33", address, "V")) { return false; }  // Storing cal parameters to EEPROM
            frmProgress.CompleteStep(1);
            System.Threading.Thread.Sleep(500);

            /* Send remaining settings to meter */
            if (this.cbInputType.SelectedIndex == 0) { value = "00010001"; }
            else if (this.cbInputType.SelectedIndex == 1) { value = "00000000"; }
            else if (this.cbInputType.SelectedIndex == 2) { value = "00100011"; }
            else if (this.cbInputType.SelectedIndex == 3) { value = "00100010"; }

            // Temperature index 0 (F) sends "1" and index 1 (C) sends "0".
            value += Math.Abs(this.cbTemperature.SelectedIndex - 1).ToString();

            // displayDP, not a combo, supplies these bits, so SyncConfigSettingsToFormControls
            // must have run before this method.
            if (displayDP == 1) { value += "001"; }
            else if (displayDP == 2) { value += "010"; }
            else if (displayDP == 3) { value += "011"; }
            else if (displayDP == 0) { value += "110"; }

            // RTD input (index 3) maps sensor 0 to "0101" and any other sensor to "0110". Other
            // inputs map sensor indexes 0 to 4 onto "0000" to "0100".
            if (this.cbInputType.SelectedIndex == 3)
            {
                if (this.cbTempSensor.SelectedIndex == 0) { value += "0101"; }
                else { value += "0110"; }
            }
            else
            {
                if (this.cbTempSensor.SelectedIndex == 0) { value += "0000"; }
                else if (this.cbTempSensor.SelectedIndex == 1) { value += "0001"; }
                else if (this.cbTempSensor.SelectedIndex == 2) { value += "0010"; }
                else if (this.cbTempSensor.SelectedIndex == 3) { value += "0011"; }
                else if (this.cbTempSensor.SelectedIndex == 4) { value += "0100"; }
            }
            value = MVHelper.Bin2Hex(value);
            if (!Upload("20", address, value)) { return false; }
            frmProgress.CompleteStep(1);

            if (!Upload("32", address, "")) { return false; }  // Quick Start  (Needed before making changes to adjust, filter or bypass)
            frmProgress.CompleteStep(1);

            // The sign and the magnitude come from the value with its decimal point moved. The result
            // is a sign, "000", and at least three digits, for example "-000045".
            if (MVHelper.MoveDecimalPoint(this.txtAdjust.Text, 0) < 0) { value = "-000" + string.Format("{0:000}", Math.Abs(Convert.ToInt32(MVHelper.MoveDecimalPoint(this.txtAdjust.Text, 0)))); }
            else { value = "+000" + string.Format("{0:000}", Math.Abs(Convert.ToInt32(MVHelper.MoveDecimalPoint(this.txtAdjust.Text, 0)))); }
            if (!Upload("24", address, value)) { return false; }  // Adjust (Min:-99, Max:999)
            frmProgress.CompleteStep(1);

            // Filter always carries "+" and the absolute value, so a moved value of 12 is sent as
            // "+000012". Values above 999 keep every digit, for example "+0001500".
            value = "+000" + string.Format("{0:000}", Math.Abs(Convert.ToInt32(MVHelper.MoveDecimalPoint(this.txtFilter.Text, 0))));
            if (!Upload("22", address, value)) { return false; }  // Filter (Min:+0, Max:9999)
            frmProgress.CompleteStep(1);

            // Bypass uses the same "+000" and three-digit minimum format as Filter.
            value = "+000" + string.Format("{0:000}", Math.Abs(Convert.ToInt32(MVHelper.MoveDecimalPoint(this.txtBypass.Text, 0))));
            if (!Upload("23", address, value)) { return false; }  // Bypass (Min:+0, Max:9999)
            frmProgress.CompleteStep(1);

            // Reached only after all 16 steps were answered.
            return true;
        }
        #endregion
    }
}
