/*
 * Lets the user edit a timestamp server's URL, ID, password and proxy on a private clone of the
 * settings passed in. Load copies the clone into the text boxes. Each text change re-checks
 * whether Set may be enabled. The proxy button edits the clone's Proxy through a nested dialog.
 * Set writes the boxes back into the clone and publishes a further clone as TSConfig before
 * closing with OK. Cancel leaves TSConfig unset, so callers should read it only after OK.
 */
using System;
using System.Windows.Forms;
using TimestampSupport.PscanServ;
using TimestampSupport.Utility;

namespace TimestampSupport.Design
{
    public partial class TimestampSettingDialog : Form
    {
        /// <summary>
        /// True while Load fills the boxes, so the TextChanged events raised by that filling skip
        /// the enable check; the check then runs once the values are all in place.
        /// </summary>
        private bool _initializing = false;
        private readonly TimestampServerSettings _settings;

        /// <summary>
        /// 設定ボタンで閉じたときの設定（編集内容を反映した複製）
        /// </summary>
        public TimestampServerSettings TSConfig { get; private set; }

        public TimestampSettingDialog(TimestampServerSettings settings)
        {
            // The dialog edits its own copy, so the caller's settings stay as they were on cancel.
            _settings = settings?.Clone() ?? new TimestampServerSettings();
            InitializeComponent();
        }
        private void LoadSetting()
        {
            this.txtUrl.Text = this._settings.Url;
            this.txtLicense.Text = this._settings.License;
            this.txtPassword.Text = this._settings.Password;
            this.UpdateEnableStatus();
        }
        private void SaveSetting()
        {
            this._settings.Url = this.txtUrl.Text;
            this._settings.License = this.txtLicense.Text;
            this._settings.Password = this.txtPassword.Text;
        }
        private void UpdateEnableStatus()
        {
            // Set needs all three values, as TimestampServerSettings.HasValue does.
            this.btnSet.Enabled = !CommonUtil.StringIsNullOrWhiteSpace(this.txtUrl.Text)
                && !CommonUtil.StringIsNullOrWhiteSpace(this.txtLicense.Text)
                && !CommonUtil.StringIsNullOrWhiteSpace(this.txtPassword.Text);
        }

        /// <summary>
        /// Runs on Load rather than in the constructor, so the boxes are filled only when the form
        /// is first shown.
        /// </summary>
        private void TimestampSettingDialog_Load(object sender, EventArgs e)
        {
            this._initializing = true;
            this.LoadSetting();
            this._initializing = false;
            this.UpdateEnableStatus();
        }
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            if (!this._initializing) this.UpdateEnableStatus();
        }
        private void btnProxy_Click(object sender, EventArgs e)
        {
            using (var dialog = new ProxySettingDialog(this._settings.Proxy))
            {
                // Proxy is replaced only on OK; the using block disposes the nested dialog either
                // way.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this._settings.Proxy = dialog.Proxy;
                }
            }
        }
        private void btnSet_Click(object sender, EventArgs e)
        {
            this.SaveSetting();
            // TSConfig receives a clone rather than _settings itself, so the object handed to the
            // caller is not the dialog's working instance.
            this.TSConfig = this._settings.Clone();
            this.DialogResult = DialogResult.OK;
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
