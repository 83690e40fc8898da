/*
 * A dialog that asks for a 4-digit password, either to lock the meter or to unlock it. The caller
 * shows it and reads pwd only when the result is DialogResult.OK. Cancel and Escape close the
 * dialog and leave pwd empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MeterView
{
    /// <summary>
    /// Asks for the meter's 4-digit password: a new one to lock it with, or the one that unlocks it.
    /// </summary>
    public class frmPwd : Form
    {
        /// <summary>
        /// Stays empty until OK passes validation.
        /// </summary>
        public string pwd = string.Empty;
        private TextBox txtPassword;

        public frmPwd(bool newPassword)
        {
            #region Controls
            Label lblPassword = new Label();
            lblPassword.AutoSize = true;
            lblPassword.Location = new Point(12, 12);
            lblPassword.Text = newPassword ? "Enter a new 4-digit password to lock the meter:" : "Enter the password to unlock the meter:";
            this.txtPassword = new TextBox();
            this.txtPassword.Location = new Point(15, 36);
            // MaxLength only stops typing past four characters. Shorter entries are caught when OK
            // is clicked.
            this.txtPassword.MaxLength = 4;
            this.txtPassword.PasswordChar = '*';
            Button btnOK = new Button();
            btnOK.Location = new Point(120, 70);
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(this.btnOK_Click);
            Button btnCancel = new Button();
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(205, 70);
            btnCancel.Text = "Cancel";
            #endregion
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(300, 110);
            this.Controls.AddRange(new Control[] { lblPassword, this.txtPassword, btnOK, btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = newPassword ? "Lock meter" : "Unlock meter";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With allowDecimal false, IsNumeric accepts only digit characters, so "12.4" and
            // "12a4" are rejected and the dialog stays open.
            if (this.txtPassword.Text.Length != 4 || !MVHelper.IsNumeric(this.txtPassword.Text, false))
            {
                MessageBox.Show("The password must be 4 digits.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            this.pwd = this.txtPassword.Text;
            // btnOK has no DialogResult of its own, so only this line closes the dialog, and only
            // after valid input.
            this.DialogResult = DialogResult.OK;
        }
    }
}
