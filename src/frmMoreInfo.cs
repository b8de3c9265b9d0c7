/*
 * Builds a fixed-size dialog in code, with one label and an OK button.
 */
using System;
using System.Windows.Forms;

namespace Tiler
{
    /// <summary>
    /// The information dialog behind "Free Book...".
    /// </summary>
    public class frmMoreInfo : Form
    {
        public frmMoreInfo()
        {
            Label lblInfo = new Label();
            lblInfo.Text = "Thank you for using Tiler. Ask its makers about the free book.";
            lblInfo.SetBounds(12, 12, 260, 40);

            Button btnOK = new Button();
            btnOK.Text = "OK";
            // When the form is shown with ShowDialog, the button's DialogResult ends the dialog
            // with OK.
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(197, 60, 75, 23);

            Text = "Free Book";
            ClientSize = new System.Drawing.Size(284, 95);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            // Enter clicks OK.
            AcceptButton = btnOK;
            Controls.Add(lblInfo);
            Controls.Add(btnOK);
        }
    }
}
