namespace TimestampSupport.Design
{
    partial class ProxySettingDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.chkUseProxy = new System.Windows.Forms.CheckBox();
            this.lblProxyAddress = new System.Windows.Forms.Label();
            this.lblProxyPort = new System.Windows.Forms.Label();
            this.chkProxyLogin = new System.Windows.Forms.CheckBox();
            this.lblProxyAccount = new System.Windows.Forms.Label();
            this.lblProxyPassword = new System.Windows.Forms.Label();
            this.txtProxyAddress = new System.Windows.Forms.TextBox();
            this.txtProxyPort = new System.Windows.Forms.TextBox();
            this.txtProxyAccount = new System.Windows.Forms.TextBox();
            this.txtProxyPassword = new System.Windows.Forms.TextBox();
            this.pcbProxyPasswordVisible = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSet = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pcbProxyPasswordVisible)).BeginInit();
            this.SuspendLayout();
            // 
            // chkUseProxy
            // 
            this.chkUseProxy.AutoSize = true;
            this.chkUseProxy.Location = new System.Drawing.Point(12, 12);
            this.chkUseProxy.Name = "chkUseProxy";
            this.chkUseProxy.Size = new System.Drawing.Size(144, 16);
            this.chkUseProxy.TabIndex = 7;
            this.chkUseProxy.Text = "プロキシサーバを指定する";
            this.chkUseProxy.UseVisualStyleBackColor = true;
            this.chkUseProxy.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // lblProxyAddress
            // 
            this.lblProxyAddress.AutoSize = true;
            this.lblProxyAddress.Enabled = false;
            this.lblProxyAddress.Location = new System.Drawing.Point(44, 45);
            this.lblProxyAddress.Name = "lblProxyAddress";
            this.lblProxyAddress.Size = new System.Drawing.Size(41, 12);
            this.lblProxyAddress.TabIndex = 8;
            this.lblProxyAddress.Text = "アドレス";
            // 
            // lblProxyPort
            // 
            this.lblProxyPort.AutoSize = true;
            this.lblProxyPort.Enabled = false;
            this.lblProxyPort.Location = new System.Drawing.Point(28, 90);
            this.lblProxyPort.Name = "lblProxyPort";
            this.lblProxyPort.Size = new System.Drawing.Size(57, 12);
            this.lblProxyPort.TabIndex = 10;
            this.lblProxyPort.Text = "ポート番号";
            // 
            // chkProxyLogin
            // 
            this.chkProxyLogin.AutoSize = true;
            this.chkProxyLogin.Enabled = false;
            this.chkProxyLogin.Location = new System.Drawing.Point(30, 126);
            this.chkProxyLogin.Name = "chkProxyLogin";
            this.chkProxyLogin.Size = new System.Drawing.Size(161, 16);
            this.chkProxyLogin.TabIndex = 12;
            this.chkProxyLogin.Text = "このサーバにはログインが必要";
            this.chkProxyLogin.UseVisualStyleBackColor = true;
            this.chkProxyLogin.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // lblProxyAccount
            // 
            this.lblProxyAccount.AutoSize = true;
            this.lblProxyAccount.Enabled = false;
            this.lblProxyAccount.Location = new System.Drawing.Point(36, 162);
            this.lblProxyAccount.Name = "lblProxyAccount";
            this.lblProxyAccount.Size = new System.Drawing.Size(49, 12);
            this.lblProxyAccount.TabIndex = 13;
            this.lblProxyAccount.Text = "アカウント";
            // 
            // lblProxyPassword
            // 
            this.lblProxyPassword.AutoSize = true;
            this.lblProxyPassword.Enabled = false;
            this.lblProxyPassword.Location = new System.Drawing.Point(33, 207);
            this.lblProxyPassword.Name = "lblProxyPassword";
            this.lblProxyPassword.Size = new System.Drawing.Size(52, 12);
            this.lblProxyPassword.TabIndex = 15;
            this.lblProxyPassword.Text = "パスワード";
            // 
            // txtProxyAddress
            // 
            this.txtProxyAddress.Enabled = false;
            this.txtProxyAddress.Location = new System.Drawing.Point(98, 42);
            this.txtProxyAddress.Name = "txtProxyAddress";
            this.txtProxyAddress.Size = new System.Drawing.Size(205, 19);
            this.txtProxyAddress.TabIndex = 9;
            this.txtProxyAddress.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // txtProxyPort
            // 
            this.txtProxyPort.Enabled = false;
            this.txtProxyPort.Location = new System.Drawing.Point(98, 87);
            this.txtProxyPort.Name = "txtProxyPort";
            this.txtProxyPort.Size = new System.Drawing.Size(205, 19);
            this.txtProxyPort.TabIndex = 11;
            this.txtProxyPort.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // txtProxyAccount
            // 
            this.txtProxyAccount.Enabled = false;
            this.txtProxyAccount.Location = new System.Drawing.Point(99, 159);
            this.txtProxyAccount.Name = "txtProxyAccount";
            this.txtProxyAccount.Size = new System.Drawing.Size(205, 19);
            this.txtProxyAccount.TabIndex = 14;
            this.txtProxyAccount.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // txtProxyPassword
            // 
            this.txtProxyPassword.Enabled = false;
            this.txtProxyPassword.Location = new System.Drawing.Point(99, 204);
            this.txtProxyPassword.Name = "txtProxyPassword";
            this.txtProxyPassword.PasswordChar = '*';
            this.txtProxyPassword.Size = new System.Drawing.Size(204, 19);
            this.txtProxyPassword.TabIndex = 16;
            this.txtProxyPassword.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // pcbProxyPasswordVisible
            // 
            this.pcbProxyPasswordVisible.Enabled = false;
            this.pcbProxyPasswordVisible.Image = global::TimestampSupport.Properties.Resources.VisibilityoffImage;
            this.pcbProxyPasswordVisible.Location = new System.Drawing.Point(309, 203);
            this.pcbProxyPasswordVisible.Name = "pcbProxyPasswordVisible";
            this.pcbProxyPasswordVisible.Size = new System.Drawing.Size(21, 20);
            this.pcbProxyPasswordVisible.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pcbProxyPasswordVisible.TabIndex = 20;
            this.pcbProxyPasswordVisible.TabStop = false;
            this.pcbProxyPasswordVisible.Click += new System.EventHandler(this.pcbProxyPasswordVisible_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnCancel.Location = new System.Drawing.Point(241, 252);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(95, 37);
            this.btnCancel.TabIndex = 22;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSet
            // 
            this.btnSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSet.Enabled = false;
            this.btnSet.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnSet.Location = new System.Drawing.Point(140, 252);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(95, 37);
            this.btnSet.TabIndex = 21;
            this.btnSet.Text = "設定";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // ProxySettingDialog
            // 
            this.AcceptButton = this.btnSet;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(348, 301);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.pcbProxyPasswordVisible);
            this.Controls.Add(this.txtProxyPassword);
            this.Controls.Add(this.txtProxyAccount);
            this.Controls.Add(this.txtProxyPort);
            this.Controls.Add(this.txtProxyAddress);
            this.Controls.Add(this.lblProxyPassword);
            this.Controls.Add(this.lblProxyAccount);
            this.Controls.Add(this.chkProxyLogin);
            this.Controls.Add(this.lblProxyPort);
            this.Controls.Add(this.lblProxyAddress);
            this.Controls.Add(this.chkUseProxy);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProxySettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "プロキシサーバー設定";
            this.Load += new System.EventHandler(this.ProxySettingDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pcbProxyPasswordVisible)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkUseProxy;
        private System.Windows.Forms.Label lblProxyAddress;
        private System.Windows.Forms.Label lblProxyPort;
        private System.Windows.Forms.CheckBox chkProxyLogin;
        private System.Windows.Forms.Label lblProxyAccount;
        private System.Windows.Forms.Label lblProxyPassword;
        private System.Windows.Forms.TextBox txtProxyAddress;
        private System.Windows.Forms.TextBox txtProxyPort;
        private System.Windows.Forms.TextBox txtProxyAccount;
        private System.Windows.Forms.TextBox txtProxyPassword;
        private System.Windows.Forms.PictureBox pcbProxyPasswordVisible;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSet;
    }
}
