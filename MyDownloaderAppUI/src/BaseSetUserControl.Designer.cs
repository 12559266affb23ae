namespace MyDownloader.App.UI
{
    partial class BaseSetUserControl
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.chbAutoRunSoft = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.chbAutoDownload = new System.Windows.Forms.CheckBox();
            this.chkBoxAutoStart = new System.Windows.Forms.CheckBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.scanTimes = new System.Windows.Forms.CheckBox();
            this.chbAutoShut = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.chbAutoSuggest = new System.Windows.Forms.CheckBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.checkBoxOpenGuide = new System.Windows.Forms.CheckBox();
            this.chbScreenHelp = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chbAutoLogin = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.radioBtnTray = new System.Windows.Forms.RadioButton();
            this.radioBtnClose = new System.Windows.Forms.RadioButton();
            this.panel5 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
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
            this.label1.Size = new System.Drawing.Size(101, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "常用 -- 基本设置";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.chbAutoRunSoft);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.chbAutoDownload);
            this.panel2.Controls.Add(this.chkBoxAutoStart);
            this.panel2.Location = new System.Drawing.Point(9, 38);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(324, 63);
            this.panel2.TabIndex = 16;
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
            // 
            // chbAutoRunSoft
            // 
            this.chbAutoRunSoft.AutoSize = true;
            this.chbAutoRunSoft.Location = new System.Drawing.Point(57, 36);
            this.chbAutoRunSoft.Name = "chbAutoRunSoft";
            this.chbAutoRunSoft.Size = new System.Drawing.Size(180, 16);
            this.chbAutoRunSoft.TabIndex = 16;
            this.chbAutoRunSoft.Text = "检测到机器后，自动启动软件";
            this.chbAutoRunSoft.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(1, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 15;
            this.label2.Text = "启动：";
            // 
            // chbAutoDownload
            // 
            this.chbAutoDownload.AutoSize = true;
            this.chbAutoDownload.Location = new System.Drawing.Point(159, 9);
            this.chbAutoDownload.Name = "chbAutoDownload";
            this.chbAutoDownload.Size = new System.Drawing.Size(168, 16);
            this.chbAutoDownload.TabIndex = 14;
            this.chbAutoDownload.Text = "启动后自动开始未完成任务";
            this.chbAutoDownload.UseVisualStyleBackColor = true;
            // 
            // chkBoxAutoStart
            // 
            this.chkBoxAutoStart.AutoSize = true;
            this.chkBoxAutoStart.Location = new System.Drawing.Point(57, 9);
            this.chkBoxAutoStart.Name = "chkBoxAutoStart";
            this.chkBoxAutoStart.Size = new System.Drawing.Size(96, 16);
            this.chkBoxAutoStart.TabIndex = 13;
            this.chkBoxAutoStart.Text = "开机自动运行";
            this.chkBoxAutoStart.UseVisualStyleBackColor = true;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.scanTimes);
            this.panel3.Controls.Add(this.chbAutoShut);
            this.panel3.Controls.Add(this.label3);
            this.panel3.Controls.Add(this.chbAutoSuggest);
            this.panel3.Location = new System.Drawing.Point(9, 107);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(324, 67);
            this.panel3.TabIndex = 17;
            this.panel3.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
            // 
            // chbAutoShut
            // 
            this.chbAutoShut.AutoSize = true;
            this.chbAutoShut.Location = new System.Drawing.Point(57, 39);
            this.chbAutoShut.Name = "chbAutoShut";
            this.chbAutoShut.Size = new System.Drawing.Size(216, 16);
            this.chbAutoShut.TabIndex = 16;
            this.chbAutoShut.Text = "关闭软件时有正在进行的任务的提示";
            this.chbAutoShut.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 12);
            this.label3.TabIndex = 15;
            this.label3.Text = "提示：";
            // 
            // chbAutoSuggest
            // 
            this.chbAutoSuggest.AutoSize = true;
            this.chbAutoSuggest.Location = new System.Drawing.Point(57, 11);
            this.chbAutoSuggest.Name = "chbAutoSuggest";
            this.chbAutoSuggest.Size = new System.Drawing.Size(120, 16);
            this.chbAutoSuggest.TabIndex = 14;
            this.chbAutoSuggest.Text = "自动开启每日提示";
            this.chbAutoSuggest.UseVisualStyleBackColor = true;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.checkBoxOpenGuide);
            this.panel4.Controls.Add(this.chbScreenHelp);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Controls.Add(this.chbAutoLogin);
            this.panel4.Location = new System.Drawing.Point(9, 180);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(324, 55);
            this.panel4.TabIndex = 18;
            this.panel4.Paint += new System.Windows.Forms.PaintEventHandler(this.panel4_Paint);
            // 
            // checkBoxOpenGuide
            // 
            this.checkBoxOpenGuide.AutoSize = true;
            this.checkBoxOpenGuide.Location = new System.Drawing.Point(193, 8);
            this.checkBoxOpenGuide.Name = "checkBoxOpenGuide";
            this.checkBoxOpenGuide.Size = new System.Drawing.Size(96, 16);
            this.checkBoxOpenGuide.TabIndex = 20;
            this.checkBoxOpenGuide.Text = "开启设置向导";
            this.checkBoxOpenGuide.UseVisualStyleBackColor = true;
            // 
            // chbScreenHelp
            // 
            this.chbScreenHelp.AutoSize = true;
            this.chbScreenHelp.Location = new System.Drawing.Point(57, 30);
            this.chbScreenHelp.Name = "chbScreenHelp";
            this.chbScreenHelp.Size = new System.Drawing.Size(240, 16);
            this.chbScreenHelp.TabIndex = 19;
            this.chbScreenHelp.Text = "鼠标停止活动60秒后，开启视频总数屏保";
            this.chbScreenHelp.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(2, 10);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 12);
            this.label4.TabIndex = 17;
            this.label4.Text = "综合：";
            // 
            // chbAutoLogin
            // 
            this.chbAutoLogin.AutoSize = true;
            this.chbAutoLogin.Location = new System.Drawing.Point(57, 8);
            this.chbAutoLogin.Name = "chbAutoLogin";
            this.chbAutoLogin.Size = new System.Drawing.Size(132, 16);
            this.chbAutoLogin.TabIndex = 16;
            this.chbAutoLogin.Text = "软件启动后自动登陆";
            this.chbAutoLogin.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(2, 9);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(101, 12);
            this.label5.TabIndex = 19;
            this.label5.Text = "点击关闭按钮时：";
            // 
            // radioBtnTray
            // 
            this.radioBtnTray.AutoSize = true;
            this.radioBtnTray.Location = new System.Drawing.Point(57, 27);
            this.radioBtnTray.Name = "radioBtnTray";
            this.radioBtnTray.Size = new System.Drawing.Size(131, 16);
            this.radioBtnTray.TabIndex = 20;
            this.radioBtnTray.TabStop = true;
            this.radioBtnTray.Text = "最小化到系统托盘区";
            this.radioBtnTray.UseVisualStyleBackColor = true;
            // 
            // radioBtnClose
            // 
            this.radioBtnClose.AutoSize = true;
            this.radioBtnClose.Location = new System.Drawing.Point(214, 27);
            this.radioBtnClose.Name = "radioBtnClose";
            this.radioBtnClose.Size = new System.Drawing.Size(71, 16);
            this.radioBtnClose.TabIndex = 21;
            this.radioBtnClose.TabStop = true;
            this.radioBtnClose.Text = "退出程序";
            this.radioBtnClose.UseVisualStyleBackColor = true;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.label5);
            this.panel5.Controls.Add(this.radioBtnClose);
            this.panel5.Controls.Add(this.radioBtnTray);
            this.panel5.Location = new System.Drawing.Point(9, 241);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(324, 54);
            this.panel5.TabIndex = 22;
            // 
            // chbAutoRunSoft
            // 
            this.chbAutoRunSoft.AutoSize = true;
            this.chbAutoRunSoft.Location = new System.Drawing.Point(57, 36);
            this.chbAutoRunSoft.Name = "chbAutoRunSoft";
            this.chbAutoRunSoft.Size = new System.Drawing.Size(180, 16);
            this.chbAutoRunSoft.TabIndex = 16;
            this.chbAutoRunSoft.Text = "检测到机器后，自动启动软件";
            this.chbAutoRunSoft.UseVisualStyleBackColor = true;
            // 
            // scanTimes
            // 
            this.scanTimes.AutoSize = true;
            this.scanTimes.Location = new System.Drawing.Point(183, 11);
            this.scanTimes.Name = "scanTimes";
            this.scanTimes.Size = new System.Drawing.Size(120, 16);
            this.scanTimes.TabIndex = 17;
            this.scanTimes.Text = "开启定期扫描功能";
            this.scanTimes.UseVisualStyleBackColor = true;
            // 
            // BaseSetUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "BaseSetUserControl";
            this.Size = new System.Drawing.Size(340, 298);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox chbAutoDownload;
        private System.Windows.Forms.CheckBox chkBoxAutoStart;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chbAutoSuggest;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chbAutoLogin;
        private System.Windows.Forms.CheckBox chbAutoShut;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.RadioButton radioBtnTray;
        private System.Windows.Forms.RadioButton radioBtnClose;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.CheckBox chbScreenHelp;
        private System.Windows.Forms.CheckBox chbAutoRunSoft;
        private System.Windows.Forms.CheckBox scanTimes;
        private System.Windows.Forms.CheckBox checkBoxOpenGuide;
    }
}
