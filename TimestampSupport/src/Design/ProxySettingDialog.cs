/*
 * Edits a copy of a proxy setting in a modal dialog. The caller's setting is cloned into _proxy,
 * and the Load handler copies it into the controls. Every text or checkbox change re-runs
 * UpdateEnableStatus, which greys out the fields that do not apply and enables the Set button only
 * when the required fields are filled. Pressing Set writes the controls back into _proxy and
 * closes with OK, and the caller then reads Proxy to get a fresh clone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TimestampSupport.Operations.Config;
using TimestampSupport.Utility;

namespace TimestampSupport.Design
{
    public partial class ProxySettingDialog : Form
    {
        /// <summary>
        /// True while LoadSetting fills the controls, so the change events fired by those
        /// assignments do not each recompute the enable state.
        /// </summary>
        private bool _initializing = false;
        private ProxyServer _proxy;
        public ProxyServer Proxy
        {
            // Returns a clone, so a caller cannot change the dialog's working copy through the
            // returned object.
            get => _proxy.Clone();
            // A null value becomes a new ProxyServer, so _proxy is non-null after any assignment
            // through this setter.
            set => _proxy = value?.Clone() ?? new ProxyServer();
        }
        private bool _proxyPasswordVisible = false;
        public ProxySettingDialog()
        {
            InitializeComponent();
        }
        public ProxySettingDialog(ProxyServer proxy)
        {
            // Assigned before InitializeComponent, because the controls are only filled later, in
            // the Load handler.
            this.Proxy = proxy;
            InitializeComponent();
        }
        private void LoadSetting()
        {
            this.chkUseProxy.Checked = this._proxy.IsEnabled;
            this.txtProxyAddress.Text = this._proxy.Address;
            this.txtProxyPort.Text = this._proxy.Port;
            this.chkProxyLogin.Checked = this._proxy.IsAuthRequired;
            this.txtProxyAccount.Text = this._proxy.Account;
            this.txtProxyPassword.Text = this._proxy.Password;
            this.UpdateEnableStatus();
        }
        private void SaveSetting()
        {
            this._proxy.IsEnabled = this.chkUseProxy.Checked;
            // Whitespace-only input is stored as an empty string, but other text is stored as
            // typed, without trimming. For example, "  " becomes "" and " host" stays " host".
            this._proxy.Address = (CommonUtil.StringIsNullOrWhiteSpace(this.txtProxyAddress.Text) ? string.Empty : this.txtProxyAddress.Text);
            this._proxy.Port = (CommonUtil.StringIsNullOrWhiteSpace(this.txtProxyPort.Text) ? string.Empty : this.txtProxyPort.Text);
            this._proxy.IsAuthRequired = this.chkProxyLogin.Checked;
            this._proxy.Account = (CommonUtil.StringIsNullOrWhiteSpace(this.txtProxyAccount.Text) ? string.Empty : this.txtProxyAccount.Text);
            this._proxy.Password = (CommonUtil.StringIsNullOrWhiteSpace(this.txtProxyPassword.Text) ? string.Empty : this.txtProxyPassword.Text);
        }
        private void UpdateEnableStatus()
        {
            this.SuspendLayout();
            try
            {
                bool useProxy = this.chkUseProxy.Checked;
                bool needLogin = this.chkProxyLogin.Checked;
                bool enableSetting = false;

                this.lblProxyAddress.Enabled = useProxy;
                this.txtProxyAddress.Enabled = useProxy;
                this.lblProxyPort.Enabled = useProxy;
                this.txtProxyPort.Enabled = useProxy;
                this.chkProxyLogin.Enabled = useProxy;

                // The account and password controls need both checkboxes ticked. Ticking login
                // while the proxy is off still leaves them disabled.
                this.lblProxyAccount.Enabled = (useProxy && needLogin);
                this.txtProxyAccount.Enabled = (useProxy && needLogin);
                this.lblProxyPassword.Enabled = (useProxy && needLogin);
                this.txtProxyPassword.Enabled = (useProxy && needLogin);
                this.pcbProxyPasswordVisible.Enabled = (useProxy && needLogin);

                // With the proxy off, Set is always allowed, so the proxy can be switched off
                // whatever the fields hold. With the proxy on, the address and port must be
                // non-blank, and the account and password must be too when login is ticked. For
                // example, address "proxy" with a blank port disables Set.
                if (!useProxy)
                {
                    enableSetting = true;
                }
                else
                {
                    enableSetting = (!CommonUtil.StringIsNullOrWhiteSpace(this.txtProxyAddress.Text) && !CommonUtil.StringIsNullOrWhiteSpace(this.txtProxyPort.Text));
                    if (needLogin) enableSetting = (enableSetting && !CommonUtil.StringIsNullOrWhiteSpace(this.txtProxyAccount.Text) && !CommonUtil.StringIsNullOrWhiteSpace(this.txtProxyPassword.Text));
                }
                this.btnSet.Enabled = enableSetting;
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        private void ProxySettingDialog_Load(object sender, EventArgs e)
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
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!this._initializing) this.UpdateEnableStatus();
        }
        private void pcbProxyPasswordVisible_Click(object sender, EventArgs e)
        {
            this._proxyPasswordVisible = !this._proxyPasswordVisible;
            if (this._proxyPasswordVisible)
            {
                // A PasswordChar of zero shows the text unmasked.
                this.txtProxyPassword.PasswordChar = (char)0;
                this.pcbProxyPasswordVisible.Image = Properties.Resources.VisibilityImage;
            }
            else
            {
                this.txtProxyPassword.PasswordChar = '*';
                this.pcbProxyPasswordVisible.Image = Properties.Resources.VisibilityoffImage;
            }
            this.txtProxyPassword.Refresh();
            this.pcbProxyPasswordVisible.Refresh();
        }
        private void btnSet_Click(object sender, EventArgs e)
        {
            this.SaveSetting();
            // Setting DialogResult on a modal form closes it, and the caller sees OK only after
            // SaveSetting has run.
            this.DialogResult = DialogResult.OK;
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
