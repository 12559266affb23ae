namespace MyDownloader.App.UI
{
    partial class OptionsForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pnlExtension = new System.Windows.Forms.Panel();
            this.btnCancel = new CommControl.MyButton();
            this.btnOks = new CommControl.MyButton();
            this.leftPanel = new System.Windows.Forms.Panel();
            this.updateDataPanel = new System.Windows.Forms.Panel();
            this.lblUpateDataSetting = new System.Windows.Forms.Label();
            this.speedLabel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.baseLabel = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.proxyLabel = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.pathLabel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.leftPanel.SuspendLayout();
            this.updateDataPanel.SuspendLayout();
            this.speedLabel.SuspendLayout();
            this.baseLabel.SuspendLayout();
            this.proxyLabel.SuspendLayout();
            this.pathLabel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlExtension
            // 
            this.pnlExtension.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlExtension.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this.pnlExtension.Location = new System.Drawing.Point(128, 40);
            this.pnlExtension.Name = "pnlExtension";
            this.pnlExtension.Padding = new System.Windows.Forms.Padding(1);
            this.pnlExtension.Size = new System.Drawing.Size(342, 300);
            this.pnlExtension.TabIndex = 1;
            this.pnlExtension.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlExtension_Paint);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnCancel.ForeColor = System.Drawing.Color.Transparent;
            this.btnCancel.Location = new System.Drawing.Point(387, 351);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Selectable = false;
            this.btnCancel.Size = new System.Drawing.Size(80, 22);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.MouseLeave += new System.EventHandler(this.btnCancel_MouseLeave);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnCancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnCancel_MouseDown);
            this.btnCancel.MouseEnter += new System.EventHandler(this.btnCancel_MouseEnter);
            // 
            // btnOks
            // 
            this.btnOks.BackColor = System.Drawing.Color.Transparent;
            this.btnOks.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOks.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOks.FlatAppearance.BorderSize = 0;
            this.btnOks.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOks.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnOks.ForeColor = System.Drawing.Color.Transparent;
            this.btnOks.Location = new System.Drawing.Point(294, 351);
            this.btnOks.Name = "btnOks";
            this.btnOks.Selectable = false;
            this.btnOks.Size = new System.Drawing.Size(80, 22);
            this.btnOks.TabIndex = 4;
            this.btnOks.UseVisualStyleBackColor = false;
            this.btnOks.MouseLeave += new System.EventHandler(this.btnOK_MouseLeave);
            this.btnOks.Click += new System.EventHandler(this.btnOK_Click);
            this.btnOks.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnOK_MouseDown);
            this.btnOks.MouseEnter += new System.EventHandler(this.btnOK_MouseEnter);
            // 
            // leftPanel
            // 
            this.leftPanel.BackColor = System.Drawing.Color.White;
            this.leftPanel.Controls.Add(this.updateDataPanel);
            this.leftPanel.Controls.Add(this.speedLabel);
            this.leftPanel.Controls.Add(this.baseLabel);
            this.leftPanel.Controls.Add(this.proxyLabel);
            this.leftPanel.Controls.Add(this.pathLabel);
            this.leftPanel.Controls.Add(this.panel1);
            this.leftPanel.Location = new System.Drawing.Point(12, 40);
            this.leftPanel.Name = "leftPanel";
            this.leftPanel.Size = new System.Drawing.Size(110, 300);
            this.leftPanel.TabIndex = 6;
            this.leftPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.leftPanel_Paint);
            this.leftPanel.Click += new System.EventHandler(this.leftPanel_Click);
            // 
            // updateDataPanel
            // 
            this.updateDataPanel.Controls.Add(this.lblUpateDataSetting);
            this.updateDataPanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.updateDataPanel.Location = new System.Drawing.Point(3, 68);
            this.updateDataPanel.Name = "updateDataPanel";
            this.updateDataPanel.Size = new System.Drawing.Size(104, 19);
            this.updateDataPanel.TabIndex = 7;
            this.updateDataPanel.MouseLeave += new System.EventHandler(this.updateDataPanel_MouseLeave);
            this.updateDataPanel.Click += new System.EventHandler(this.updateDataPanel_Click);
            this.updateDataPanel.MouseEnter += new System.EventHandler(this.updateDataPanel_MouseEnter);
            // 
            // lblUpateDataSetting
            // 
            this.lblUpateDataSetting.AutoSize = true;
            this.lblUpateDataSetting.BackColor = System.Drawing.Color.Transparent;
            this.lblUpateDataSetting.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblUpateDataSetting.Location = new System.Drawing.Point(4, 3);
            this.lblUpateDataSetting.Name = "lblUpateDataSetting";
            this.lblUpateDataSetting.Size = new System.Drawing.Size(77, 12);
            this.lblUpateDataSetting.TabIndex = 2;
            this.lblUpateDataSetting.Text = "更新资料设置";
            this.lblUpateDataSetting.MouseLeave += new System.EventHandler(this.updateDataPanel_MouseLeave);
            this.lblUpateDataSetting.MouseEnter += new System.EventHandler(this.updateDataPanel_MouseEnter);
            // 
            // speedLabel
            // 
            this.speedLabel.Controls.Add(this.label4);
            this.speedLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.speedLabel.Location = new System.Drawing.Point(3, 166);
            this.speedLabel.Name = "speedLabel";
            this.speedLabel.Size = new System.Drawing.Size(104, 19);
            this.speedLabel.TabIndex = 6;
            this.speedLabel.MouseLeave += new System.EventHandler(this.speedLabel_MouseLeave);
            this.speedLabel.Click += new System.EventHandler(this.speedLabel_Click);
            this.speedLabel.MouseEnter += new System.EventHandler(this.speedLabel_MouseEnter);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label4.Location = new System.Drawing.Point(5, 4);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.TabIndex = 3;
            this.label4.Text = "限速设置";
            this.label4.MouseLeave += new System.EventHandler(this.speedLabel_MouseLeave);
            this.label4.Click += new System.EventHandler(this.speedLabel_Click);
            this.label4.MouseEnter += new System.EventHandler(this.speedLabel_MouseEnter);
            // 
            // baseLabel
            // 
            this.baseLabel.Controls.Add(this.label3);
            this.baseLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.baseLabel.Location = new System.Drawing.Point(3, 35);
            this.baseLabel.Name = "baseLabel";
            this.baseLabel.Size = new System.Drawing.Size(104, 19);
            this.baseLabel.TabIndex = 6;
            this.baseLabel.MouseLeave += new System.EventHandler(this.baseLabel_MouseLeave);
            this.baseLabel.Click += new System.EventHandler(this.baseLabel_Click);
            this.baseLabel.MouseEnter += new System.EventHandler(this.baseLabel_MouseEnter);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label3.Location = new System.Drawing.Point(5, 4);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 2;
            this.label3.Text = "基本设置";
            this.label3.MouseLeave += new System.EventHandler(this.baseLabel_MouseLeave);
            this.label3.MouseEnter += new System.EventHandler(this.baseLabel_MouseEnter);
            // 
            // proxyLabel
            // 
            this.proxyLabel.Controls.Add(this.label2);
            this.proxyLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.proxyLabel.Location = new System.Drawing.Point(3, 132);
            this.proxyLabel.Name = "proxyLabel";
            this.proxyLabel.Size = new System.Drawing.Size(104, 19);
            this.proxyLabel.TabIndex = 5;
            this.proxyLabel.MouseLeave += new System.EventHandler(this.proxyLabel_MouseLeave);
            this.proxyLabel.Click += new System.EventHandler(this.proxyLabel_Click);
            this.proxyLabel.MouseEnter += new System.EventHandler(this.proxyLabel_MouseEnter);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label2.Location = new System.Drawing.Point(5, 4);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 3;
            this.label2.Text = "代理服务器";
            this.label2.MouseLeave += new System.EventHandler(this.proxyLabel_MouseLeave);
            this.label2.MouseEnter += new System.EventHandler(this.proxyLabel_MouseEnter);
            // 
            // pathLabel
            // 
            this.pathLabel.Controls.Add(this.label1);
            this.pathLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pathLabel.Location = new System.Drawing.Point(3, 99);
            this.pathLabel.Name = "pathLabel";
            this.pathLabel.Size = new System.Drawing.Size(104, 19);
            this.pathLabel.TabIndex = 4;
            this.pathLabel.MouseLeave += new System.EventHandler(this.pathLabel_MouseLeave);
            this.pathLabel.Click += new System.EventHandler(this.pathLabel_Click);
            this.pathLabel.MouseEnter += new System.EventHandler(this.pathLabel_MouseEnter);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label1.Location = new System.Drawing.Point(5, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "默认路径";
            this.label1.MouseLeave += new System.EventHandler(this.pathLabel_MouseLeave);
            this.label1.MouseEnter += new System.EventHandler(this.pathLabel_MouseEnter);
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(1, 1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(108, 24);
            this.panel1.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panel2.Location = new System.Drawing.Point(451, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(20, 23);
            this.panel2.TabIndex = 7;
            this.panel2.MouseLeave += new System.EventHandler(this.panel2_MouseLeave);
            this.panel2.Click += new System.EventHandler(this.btnCancel_Click);
            this.panel2.MouseEnter += new System.EventHandler(this.panel2_MouseEnter);
            // 
            // OptionsForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(233)))), ((int)(((byte)(241)))));
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(481, 385);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.leftPanel);
            this.Controls.Add(this.btnOks);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pnlExtension);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "选项";
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(233)))), ((int)(((byte)(241)))));
            this.Deactivate += new System.EventHandler(this.OptionsForm_Deactivate);
            this.Load += new System.EventHandler(this.OptionsForm_Load);
            this.Activated += new System.EventHandler(this.OptionsForm_Activated);
            this.Click += new System.EventHandler(this.OptionsForm_Click);
            this.leftPanel.ResumeLayout(false);
            this.updateDataPanel.ResumeLayout(false);
            this.updateDataPanel.PerformLayout();
            this.speedLabel.ResumeLayout(false);
            this.speedLabel.PerformLayout();
            this.baseLabel.ResumeLayout(false);
            this.baseLabel.PerformLayout();
            this.proxyLabel.ResumeLayout(false);
            this.proxyLabel.PerformLayout();
            this.pathLabel.ResumeLayout(false);
            this.pathLabel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlExtension;
        private CommControl.MyButton btnCancel;
        private CommControl.MyButton btnOks;
        private System.Windows.Forms.Panel leftPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel proxyLabel;
        private System.Windows.Forms.Panel pathLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel baseLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel speedLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel updateDataPanel;
        private System.Windows.Forms.Label lblUpateDataSetting;
    }
}
