/*
 * The MDI main window. It builds the single serial link from the configured port name and opens
 * the configuration window for meter 1 inside itself.
 */
using System;
using System.Windows.Forms;

namespace MeterView
{
    public class frmMain : Form
    {
        public TelnodorComm TelnodorComm;

        public frmMain()
        {
            this.Text = global::MeterView.Properties.Settings.Default.CompanyProgramName;
            this.IsMdiContainer = true;
            this.ClientSize = new System.Drawing.Size(1240, 760);
            // The port isn't opened here; QueryMeter opens it on first use.
            this.TelnodorComm = new TelnodorComm(global::MeterView.Properties.Settings.Default.PortName);
            frmMeterConfig meterConfig = new frmMeterConfig(this, 1);
            meterConfig.MdiParent = this;
            meterConfig.Show();
        }
    }
}
