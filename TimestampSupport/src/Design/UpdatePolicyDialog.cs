/*
 * Shows a fixed-size consent dialog: the accept button, which is also the Enter default, returns
 * DialogResult.OK, and the deny button, also bound to Esc, returns Cancel.
 */
using System;
using System.Windows.Forms;
using TimestampSupport.Properties;

namespace TimestampSupport.Design
{
    public partial class UpdatePolicyDialog : Form
    {
        public UpdatePolicyDialog()
        {
            InitializeComponent();
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before calling Close is what makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnDeny_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
