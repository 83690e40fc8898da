using System.Drawing;
using System.Windows.Forms;

namespace MeterView
{
    partial class frmMeterConfig
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.saveFileDialog1 = new SaveFileDialog();
            this.SuspendLayout();
            //
            // Input configuration
            //
            TableLayoutPanel table = this.AddGroup("Input configuration");
            this.cbInputType = this.AddComboBox(table, "Input type", "4-20 mA", "0-10 V", "Thermocouple", "RTD");
            this.cbDecimalI = this.AddComboBox(table, "Decimal point (4-20 mA)", "0.000", "00.00", "000.0", "0000");
            this.cbDecimalV = this.AddComboBox(table, "Decimal point (0-10 V)", "0.000", "00.00", "000.0", "0000");
            this.cbDecimalRT = this.AddComboBox(table, "Decimal point (temperature)", "000.0", "0000");
            this.cbTempSensor = this.AddComboBox(table, "Temperature sensor", "Type J", "Type K", "Type T", "Type T 0.1°", "Type E");
            this.cbTemperature = this.AddComboBox(table, "Degrees F or C", "Degrees F", "Degrees C");
            this.cbFunctionType = this.AddComboBox(table, "Function type", "Linear", "Square root");
            //
            // Current and voltage scaling
            //
            table = this.AddGroup("Current and voltage scaling");
            this.txtScalingCurrentInput1 = this.AddTextBox(table, "4-20 mA input 1");
            this.txtScalingCurrentDisplay1 = this.AddTextBox(table, "4-20 mA display 1");
            this.txtScalingCurrentInput2 = this.AddTextBox(table, "4-20 mA input 2");
            this.txtScalingCurrentDisplay2 = this.AddTextBox(table, "4-20 mA display 2");
            this.txtScalingVoltageInput1 = this.AddTextBox(table, "0-10 V input 1");
            this.txtScalingVoltageDisplay1 = this.AddTextBox(table, "0-10 V display 1");
            this.txtScalingVoltageInput2 = this.AddTextBox(table, "0-10 V input 2");
            this.txtScalingVoltageDisplay2 = this.AddTextBox(table, "0-10 V display 2");
            //
            // Relay/alarm settings
            //
            table = this.AddGroup("Relay/alarm settings");
            this.cbRA1Mode = this.AddComboBox(table, "Relay 1 action", "Off", "High", "Low");
            this.cbFailSafe1 = this.AddCheckBox(table, "Relay 1 fail-safe");
            this.txtRA1SetPoint = this.AddTextBox(table, "Relay 1 set value");
            this.txtRA1Reset = this.AddTextBox(table, "Relay 1 reset value");
            this.txtRA1Delay = this.AddTextBox(table, "Relay 1 on delay (sec.)");
            this.txtRA1OffDelay = this.AddTextBox(table, "Relay 1 off delay (sec.)");
            this.cbRA2Mode = this.AddComboBox(table, "Relay 2 action", "Off", "High", "Low");
            this.cbFailSafe2 = this.AddCheckBox(table, "Relay 2 fail-safe");
            this.txtRA2SetPoint = this.AddTextBox(table, "Relay 2 set value");
            this.txtRA2Reset = this.AddTextBox(table, "Relay 2 reset value");
            this.txtRA2Delay = this.AddTextBox(table, "Relay 2 on delay (sec.)");
            this.txtRA2OffDelay = this.AddTextBox(table, "Relay 2 off delay (sec.)");
            //
            // Display response
            //
            table = this.AddGroup("Display response");
            this.txtAdjust = this.AddTextBox(table, "Adjust");
            this.txtFilter = this.AddTextBox(table, "Filter");
            this.txtBypass = this.AddTextBox(table, "Bypass");
            this.txtTransDelay = this.AddTextBox(table, "Trans. delay");
            this.txtCutoff = this.AddTextBox(table, "Cutoff");
            this.cbRS422 = this.AddCheckBox(table, "RS422 mode");
            this.cbIntensity = this.AddComboBox(table, "Display intensity", "Low", "Medium", "High");
            //
            // Output option and analog output
            //
            table = this.AddGroup("Output option and analog output");
            this.txtAnalogOutput = this.AddTextBox(table, "Output option installed");
            this.txtAnalogOutput.ReadOnly = true;
            this.txtAnalogOutput.TextChanged += new System.EventHandler(this.txtAnalogOutput_TextChanged);
            this.txtAnalogOutDisplay1 = this.AddTextBox(table, "Display 1");
            this.txtAnalogOutOutput1 = this.AddTextBox(table, "Output 1");
            this.txtAnalogOutDisplay2 = this.AddTextBox(table, "Display 2");
            this.txtAnalogOutOutput2 = this.AddTextBox(table, "Output 2");
            this.txtSensorBreak = this.AddTextBox(table, "Sensor break");
            //
            // Meter
            //
            table = this.AddGroup("Meter");
            this.txtFirmwareRev = this.AddTextBox(table, "Firmware revision");
            this.txtFirmwareRev.ReadOnly = true;
            this.picImageLock = new PictureBox();
            this.picImageLock.BackColor = Color.WhiteSmoke;
            this.picImageLock.Size = new Size(40, 40);
            this.picImageLock.SizeMode = PictureBoxSizeMode.CenterImage;
            this.picImageLock.Click += new System.EventHandler(this.picImageLock_Click);
            this.picImageLock.MouseEnter += new System.EventHandler(this.picImageLock_MouseEnter);
            this.picImageLock.MouseLeave += new System.EventHandler(this.picImageLock_MouseLeave);
            this.AddField(table, "Lock (click to change)", this.picImageLock);
            this.btnReadMeter = this.AddButton(table, "Read meter", this.btnReadMeter_Click);
            this.btnWriteToMeter = this.AddButton(table, "Write to meter", this.btnWriteToMeter_Click);
            this.btnExport = this.AddButton(table, "Export to HTML", this.btnExport_Click);
            //
            // flowLayoutPanel1
            //
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.Dock = DockStyle.Fill;
            //
            // statusStrip1
            //
            this.statusStrip1.Items.Add(this.toolStripStatusLabel1);
            this.toolStripStatusLabel1.Text = "Source of configuration: Saved settings";
            //
            // frmMeterConfig
            //
            this.ClientSize = new Size(1180, 680);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.statusStrip1);
            this.Text = "Meter Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TableLayoutPanel AddGroup(string text)
        {
            GroupBox group = new GroupBox();
            group.AutoSize = true;
            group.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            group.Text = text;
            TableLayoutPanel table = new TableLayoutPanel();
            table.AutoSize = true;
            table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            table.ColumnCount = 2;
            table.Location = new Point(6, 19);
            group.Controls.Add(table);
            this.flowLayoutPanel1.Controls.Add(group);
            return table;
        }

        private void AddField(TableLayoutPanel table, string text, Control control)
        {
            Label label = new Label();
            label.Anchor = AnchorStyles.Left;
            label.AutoSize = true;
            label.Text = text;
            table.RowCount++;
            table.Controls.Add(label, 0, table.RowCount - 1);
            table.Controls.Add(control, 1, table.RowCount - 1);
        }

        private TextBox AddTextBox(TableLayoutPanel table, string text)
        {
            TextBox textBox = new TextBox();
            this.AddField(table, text, textBox);
            return textBox;
        }

        private ComboBox AddComboBox(TableLayoutPanel table, string text, params object[] items)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Items.AddRange(items);
            this.AddField(table, text, comboBox);
            return comboBox;
        }

        private CheckBox AddCheckBox(TableLayoutPanel table, string text)
        {
            CheckBox checkBox = new CheckBox();
            this.AddField(table, text, checkBox);
            return checkBox;
        }

        private Button AddButton(TableLayoutPanel table, string text, System.EventHandler click)
        {
            Button button = new Button();
            button.AutoSize = true;
            button.Text = text;
            button.Click += click;
            table.RowCount++;
            table.Controls.Add(button, 1, table.RowCount - 1);
            return button;
        }

        #endregion

        private FlowLayoutPanel flowLayoutPanel1;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private SaveFileDialog saveFileDialog1;
        private ComboBox cbInputType;
        private ComboBox cbDecimalI;
        private ComboBox cbDecimalV;
        private ComboBox cbDecimalRT;
        private ComboBox cbTempSensor;
        private ComboBox cbTemperature;
        private ComboBox cbFunctionType;
        private TextBox txtScalingCurrentInput1;
        private TextBox txtScalingCurrentDisplay1;
        private TextBox txtScalingCurrentInput2;
        private TextBox txtScalingCurrentDisplay2;
        private TextBox txtScalingVoltageInput1;
        private TextBox txtScalingVoltageDisplay1;
        private TextBox txtScalingVoltageInput2;
        private TextBox txtScalingVoltageDisplay2;
        private ComboBox cbRA1Mode;
        private ComboBox cbRA2Mode;
        private CheckBox cbFailSafe1;
        private CheckBox cbFailSafe2;
        private TextBox txtRA1SetPoint;
        private TextBox txtRA2SetPoint;
        private TextBox txtRA1Reset;
        private TextBox txtRA2Reset;
        private TextBox txtRA1Delay;
        private TextBox txtRA2Delay;
        private TextBox txtRA1OffDelay;
        private TextBox txtRA2OffDelay;
        private TextBox txtAdjust;
        private TextBox txtFilter;
        private TextBox txtBypass;
        private TextBox txtTransDelay;
        private TextBox txtCutoff;
        private CheckBox cbRS422;
        private ComboBox cbIntensity;
        private TextBox txtAnalogOutput;
        private TextBox txtAnalogOutDisplay1;
        private TextBox txtAnalogOutOutput1;
        private TextBox txtAnalogOutDisplay2;
        private TextBox txtAnalogOutOutput2;
        private TextBox txtSensorBreak;
        private TextBox txtFirmwareRev;
        private PictureBox picImageLock;
        private Button btnReadMeter;
        private Button btnWriteToMeter;
        private Button btnExport;
    }
}
