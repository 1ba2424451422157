namespace TimestampSupport.Design
{
    partial class UpdatePolicyDialog
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        ///  デザイナー サポートに必要なメソッドです。このメソッドの内容を
        ///  コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPolicy1_1 = new System.Windows.Forms.Label();
            this.lblPolicy2_1 = new System.Windows.Forms.Label();
            this.btnDeny = new System.Windows.Forms.Button();
            this.btnAccept = new System.Windows.Forms.Button();
            this.lblPolicy1_3 = new System.Windows.Forms.Label();
            this.lblPolicy2_2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblPolicy1_1
            // 
            this.lblPolicy1_1.AutoSize = true;
            this.lblPolicy1_1.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblPolicy1_1.Location = new System.Drawing.Point(40, 44);
            this.lblPolicy1_1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPolicy1_1.Name = "lblPolicy1_1";
            this.lblPolicy1_1.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.lblPolicy1_1.Size = new System.Drawing.Size(565, 29);
            this.lblPolicy1_1.TabIndex = 4;
            this.lblPolicy1_1.Text = "1. ライセンスの有効性を確認するため、シリアル番号を管理サーバーに照会します。";
            // 
            // lblPolicy2_1
            // 
            this.lblPolicy2_1.AutoSize = true;
            this.lblPolicy2_1.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblPolicy2_1.Location = new System.Drawing.Point(39, 132);
            this.lblPolicy2_1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPolicy2_1.Name = "lblPolicy2_1";
            this.lblPolicy2_1.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.lblPolicy2_1.Size = new System.Drawing.Size(666, 29);
            this.lblPolicy2_1.TabIndex = 6;
            this.lblPolicy2_1.Text = "2. タイムスタンプサーバーへの接続情報を設定したとき、タイムスタンプを取得して接" +
    "続を確認します。";
            // 
            // btnDeny
            // 
            this.btnDeny.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDeny.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnDeny.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnDeny.Location = new System.Drawing.Point(584, 185);
            this.btnDeny.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnDeny.Name = "btnDeny";
            this.btnDeny.Size = new System.Drawing.Size(127, 46);
            this.btnDeny.TabIndex = 7;
            this.btnDeny.Text = "同意しない";
            this.btnDeny.UseVisualStyleBackColor = true;
            this.btnDeny.Click += new System.EventHandler(this.btnDeny_Click);
            // 
            // btnAccept
            // 
            this.btnAccept.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAccept.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnAccept.Location = new System.Drawing.Point(435, 185);
            this.btnAccept.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(127, 46);
            this.btnAccept.TabIndex = 1;
            this.btnAccept.Text = "同意する";
            this.btnAccept.UseVisualStyleBackColor = true;
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // lblPolicy1_3
            // 
            this.lblPolicy1_3.AutoSize = true;
            this.lblPolicy1_3.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblPolicy1_3.Location = new System.Drawing.Point(59, 72);
            this.lblPolicy1_3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPolicy1_3.Name = "lblPolicy1_3";
            this.lblPolicy1_3.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.lblPolicy1_3.Size = new System.Drawing.Size(356, 29);
            this.lblPolicy1_3.TabIndex = 10;
            this.lblPolicy1_3.Text = "個人情報やサーバーの環境情報は送信されません。";
            // 
            // lblPolicy2_2
            // 
            this.lblPolicy2_2.AutoSize = true;
            this.lblPolicy2_2.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblPolicy2_2.Location = new System.Drawing.Point(55, 222);
            this.lblPolicy2_2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPolicy2_2.Name = "lblPolicy2_2";
            this.lblPolicy2_2.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.lblPolicy2_2.Size = new System.Drawing.Size(14, 29);
            this.lblPolicy2_2.TabIndex = 11;
            // 
            // UpdatePolicyDialog
            // 
            this.AcceptButton = this.btnAccept;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnDeny;
            this.ClientSize = new System.Drawing.Size(769, 262);
            this.Controls.Add(this.lblPolicy2_2);
            this.Controls.Add(this.lblPolicy1_3);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.btnDeny);
            this.Controls.Add(this.lblPolicy2_1);
            this.Controls.Add(this.lblPolicy1_1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdatePolicyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "更新処理の実行";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblPolicy1_1;
        private System.Windows.Forms.Label lblPolicy2_1;
        private System.Windows.Forms.Button btnDeny;
        private System.Windows.Forms.Button btnAccept;
        private System.Windows.Forms.Label lblPolicy1_3;
        private System.Windows.Forms.Label lblPolicy2_2;
    }
}
