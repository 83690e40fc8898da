/*
 * A progress dialog whose range grows as work is queued. Callers add steps with AddSteps before
 * running them, then report each finished one with CompleteStep.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Shows how far a run of meter commands has come.
    /// </summary>
    public class FrmProgress : Form
    {
        private ProgressBar progressBar1;

        public FrmProgress()
        {
            this.progressBar1 = new ProgressBar();
            this.progressBar1.Location = new Point(12, 12);
            // Starts at 0, so the whole range comes from AddSteps.
            this.progressBar1.Maximum = 0;
            this.progressBar1.Size = new Size(276, 23);
            this.ClientSize = new Size(300, 47);
            this.Controls.Add(this.progressBar1);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Writing to meter...";
        }

        public void AddSteps(int steps)
        {
            this.progressBar1.Maximum += steps;
        }

        public void CompleteStep(int steps)
        {
            // Value may not pass Maximum, so completing more steps than were added throws.
            this.progressBar1.Value += steps;
            // Repaints immediately instead of waiting for the message loop.
            this.Refresh();
        }
    }
}
