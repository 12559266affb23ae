namespace MyDownloader.App.UI {
    partial class BaseSetUserControl_DataUpdate {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.chkBoxNoTip = new System.Windows.Forms.CheckBox();
            this.radionAutoUpdate = new System.Windows.Forms.RadioButton();
            this.radionNoAutoUpdate = new System.Windows.Forms.RadioButton();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.lblDownMaxCount = new System.Windows.Forms.Label();
            this.nUDMaxCount = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.chkAutoSyn = new System.Windows.Forms.CheckBox();
            this.chkSoundPrompt = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUDMaxCount)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(340, 23);
            this.panel1.TabIndex = 8;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(11, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(125, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "常用 -- 资料更新设置";
            // 
            // chkBoxNoTip
            // 
            this.chkBoxNoTip.AutoSize = true;
            this.chkBoxNoTip.Location = new System.Drawing.Point(13, 45);
            this.chkBoxNoTip.Name = "chkBoxNoTip";
            this.chkBoxNoTip.Size = new System.Drawing.Size(72, 16);
            this.chkBoxNoTip.TabIndex = 23;
            this.chkBoxNoTip.Text = "不再提示";
            this.chkBoxNoTip.UseVisualStyleBackColor = true;
            this.chkBoxNoTip.CheckedChanged += new System.EventHandler(this.chkBoxNoTip_CheckedChanged);
            // 
            // radionAutoUpdate
            // 
            this.radionAutoUpdate.AutoSize = true;
            this.radionAutoUpdate.Location = new System.Drawing.Point(24, 10);
            this.radionAutoUpdate.Name = "radionAutoUpdate";
            this.radionAutoUpdate.Size = new System.Drawing.Size(95, 16);
            this.radionAutoUpdate.TabIndex = 20;
            this.radionAutoUpdate.TabStop = true;
            this.radionAutoUpdate.Text = "自动更新资料";
            this.radionAutoUpdate.UseVisualStyleBackColor = true;
            this.radionAutoUpdate.CheckedChanged += new System.EventHandler(this.radionAutoUpdate_CheckedChanged);
            // 
            // radionNoAutoUpdate
            // 
            this.radionNoAutoUpdate.AutoSize = true;
            this.radionNoAutoUpdate.Location = new System.Drawing.Point(24, 38);
            this.radionNoAutoUpdate.Name = "radionNoAutoUpdate";
            this.radionNoAutoUpdate.Size = new System.Drawing.Size(107, 16);
            this.radionNoAutoUpdate.TabIndex = 21;
            this.radionNoAutoUpdate.TabStop = true;
            this.radionNoAutoUpdate.Text = "不自动更新资料";
            this.radionNoAutoUpdate.UseVisualStyleBackColor = true;
            this.radionNoAutoUpdate.CheckedChanged += new System.EventHandler(this.radionNoAutoUpdate_CheckedChanged);
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.radionNoAutoUpdate);
            this.panel5.Controls.Add(this.radionAutoUpdate);
            this.panel5.Location = new System.Drawing.Point(6, 68);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(324, 88);
            this.panel5.TabIndex = 22;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(86, 47);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(173, 12);
            this.label2.TabIndex = 24;
            this.label2.Text = ",请再选择以下的任何一个选项!";
            this.label2.Visible = false;
            // 
            // lblDownMaxCount
            // 
            this.lblDownMaxCount.AutoSize = true;
            this.lblDownMaxCount.BackColor = System.Drawing.Color.Transparent;
            this.lblDownMaxCount.Location = new System.Drawing.Point(11, 192);
            this.lblDownMaxCount.Name = "lblDownMaxCount";
            this.lblDownMaxCount.Size = new System.Drawing.Size(77, 12);
            this.lblDownMaxCount.TabIndex = 25;
            this.lblDownMaxCount.Text = "同时下载个数";
            // 
            // nUDMaxCount
            // 
            this.nUDMaxCount.Location = new System.Drawing.Point(93, 187);
            this.nUDMaxCount.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nUDMaxCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nUDMaxCount.Name = "nUDMaxCount";
            this.nUDMaxCount.Size = new System.Drawing.Size(80, 21);
            this.nUDMaxCount.TabIndex = 26;
            this.nUDMaxCount.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.nUDMaxCount.ValueChanged += new System.EventHandler(this.nUDMaxCount_ValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Location = new System.Drawing.Point(177, 192);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 12);
            this.label3.TabIndex = 27;
            this.label3.Text = "(1-5)";
            // 
            // chkAutoSyn
            // 
            this.chkAutoSyn.AutoSize = true;
            this.chkAutoSyn.Location = new System.Drawing.Point(11, 225);
            this.chkAutoSyn.Name = "chkAutoSyn";
            this.chkAutoSyn.Size = new System.Drawing.Size(144, 16);
            this.chkAutoSyn.TabIndex = 29;
            this.chkAutoSyn.Text = "下载完成后自动同步";
            this.chkAutoSyn.UseVisualStyleBackColor = true;
            // 
            // chkSoundPrompt
            // 
            this.chkSoundPrompt.AutoSize = true;
            this.chkSoundPrompt.Location = new System.Drawing.Point(11, 248);
            this.chkSoundPrompt.Name = "chkSoundPrompt";
            this.chkSoundPrompt.Size = new System.Drawing.Size(144, 16);
            this.chkSoundPrompt.TabIndex = 30;
            this.chkSoundPrompt.Text = "下载完成后声音提示";
            this.chkSoundPrompt.UseVisualStyleBackColor = true;
            // 
            // BaseSetUserControl_DataUpdate
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this.Controls.Add(this.chkSoundPrompt);
            this.Controls.Add(this.chkAutoSyn);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.nUDMaxCount);
            this.Controls.Add(this.lblDownMaxCount);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.chkBoxNoTip);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.panel1);
            this.Name = "BaseSetUserControl_DataUpdate";
            this.Size = new System.Drawing.Size(340, 298);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUDMaxCount)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chkBoxNoTip;
        private System.Windows.Forms.RadioButton radionAutoUpdate;
        private System.Windows.Forms.RadioButton radionNoAutoUpdate;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblDownMaxCount;
        private System.Windows.Forms.NumericUpDown nUDMaxCount;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkAutoSyn;
        private System.Windows.Forms.CheckBox chkSoundPrompt;
    }
}
