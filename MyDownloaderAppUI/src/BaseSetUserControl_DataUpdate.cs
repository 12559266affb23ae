/*
 * Shows and edits the download settings: whether data updates start automatically, the
 * no-more-tips flag, a completion sound, how many downloads run at once, and whether to sync after
 * a download. The constructor loads the title background image and then calls changeChChecked,
 * which copies the stored option record and the queue and sync ini values into the controls.
 * SetBaseOptionRecord goes the other way and writes the control states back as the strings "true",
 * "false" or "first" and as ini values. Checking the no-tip box shows the hint label, and
 * unchecking it hides the hint and clears both radio buttons.
 */
using System;
using System.Windows.Forms;

namespace MyDownloader.App.UI
{
    public partial class BaseSetUserControl_DataUpdate : UserControl
    {
        public BaseSetUserControl_DataUpdate()
        {
            InitializeComponent();
            // A missing or unreadable skin image is ignored, and panel1 then has no background
            // image.
            try
            {
                common.SkinViewPath svp = new common.SkinViewPath();
                string imgPath = svp.GetDefaultViewPathShow() + "/MyDownloader/";
                panel1.BackgroundImage = System.Drawing.Image.FromFile(imgPath + "settile.png");
            }
            catch (Exception)
            {
            }
            // Runs after InitializeComponent, so the loaded settings replace designer defaults
            // such as the value 3 in nUDMaxCount.
            changeChChecked();
        }

        /// <summary>
        /// DrawBorder takes left, top, right and bottom in that order, so only a 1-pixel gray
        /// (172,168,153) bottom line is drawn. Any exception, such as a sender that is not a Panel,
        /// is swallowed.
        /// </summary>
        private void panel2_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                ControlPaint.DrawBorder(e.Graphics,
                    ((Panel)sender).ClientRectangle,
                      System.Drawing.Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,
                       System.Drawing.Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,
                       System.Drawing.Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,
                      System.Drawing.Color.FromArgb(255, 172, 168, 153), 1, ButtonBorderStyle.Solid);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Draws the same 1-pixel bottom border as panel2_Paint.
        /// </summary>
        private void panel3_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                ControlPaint.DrawBorder(e.Graphics,
                    ((Panel)sender).ClientRectangle,
                      System.Drawing.Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,
                       System.Drawing.Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,
                       System.Drawing.Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,
                      System.Drawing.Color.FromArgb(255, 172, 168, 153), 1, ButtonBorderStyle.Solid);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Each flag is compared case-insensitively to "true", so "True" checks its box and any
        /// other text leaves it unchecked. If AutoStartOrNoFlag is neither "true" nor "false", for
        /// example "first", this method sets neither radio button.
        /// </summary>
        public void changeChChecked()
        {
            common.OptionDataAutoUpdateOpra oDAUO = new common.OptionDataAutoUpdateOpra();
            common.OptionDataAutoUpdate oDAU = oDAUO.GetOptionRecord();
            string AutoFlag = oDAU.UpdateDataDownSuggest;
            chkBoxNoTip.Checked = (AutoFlag.ToLower().Equals("true")) ? true : false;
            chkSoundPrompt.Checked = (oDAU.DownLoadSound.ToLower().Equals("true")) ? true : false;
            if (oDAU.AutoStartOrNoFlag.ToLower().Equals("false"))
            {
                this.radionNoAutoUpdate.Checked = true;
            }
            else if (oDAU.AutoStartOrNoFlag.ToLower().Equals("true"))
            {
                this.radionAutoUpdate.Checked = true;
            }
            // If a value is missing or not a number, Parse throws. A stored count outside 1–5,
            // such as 8, also throws, from the NumericUpDown Value setter. In every such case the
            // catch resets both controls to 3 downloads and no auto sync, even when only the
            // second read failed.
            try
            {
                common.DownQueueSynSettingIni downQueueSyn = new common.DownQueueSynSettingIni();
                nUDMaxCount.Value = int.Parse(downQueueSyn.ReadQueueIniKeys("DownloadQueue", "DownQueue"));
                chkAutoSyn.Checked = bool.Parse(downQueueSyn.ReadSynIniKeys("DownloadFinishedSyn", "SynOrNo"));
                downQueueSyn = null;
            }
            catch (Exception)
            {
                nUDMaxCount.Value = 3;
                chkAutoSyn.Checked = false;
            }
        }
        /// <summary>
        /// The stored record is read first and only three of its fields are replaced, so its other
        /// fields are saved back as they were loaded.
        /// </summary>
        public void SetBaseOptionRecord()
        {
            common.OptionDataAutoUpdateOpra oDAUO = new common.OptionDataAutoUpdateOpra();
            common.OptionDataAutoUpdate oDAU = oDAUO.GetOptionRecord();
            string AutoFlag = "";
            string upDataDownSuggest = "";
            string downLoadSoundFlag = "";

            // Neither radio is checked after chkBoxNoTip has been unchecked, so the flag is saved
            // as "first". The next changeChChecked then leaves both radios clear.
            if (radionNoAutoUpdate.Checked)
            {
                AutoFlag = "false";
            }
            else if (radionAutoUpdate.Checked)
            {
                AutoFlag = "true";
            }
            else
            {
                AutoFlag = "first";
            }
            if (chkBoxNoTip.Checked)
            {
                upDataDownSuggest = "true";
            }
            else
            {
                upDataDownSuggest = "false";
            }
            if (chkSoundPrompt.Checked)
            {
                downLoadSoundFlag = "true";
            }
            else
            {
                downLoadSoundFlag = "false";
            }
            oDAU.UpdateDataDownSuggest = upDataDownSuggest;
            oDAU.AutoStartOrNoFlag = AutoFlag;
            oDAU.DownLoadSound = downLoadSoundFlag;
            oDAUO.SaveOptionRecord(oDAU);

            // By this point the option record is already saved, so a failure writing the ini
            // values loses only the queue size and sync flag.
            try
            {
                common.DownQueueSynSettingIni downQueueSyn = new common.DownQueueSynSettingIni();
                // The decimal value 3 is written as "3", which int.Parse reads back. The bool is
                // written as "True" or "False", which bool.Parse accepts.
                downQueueSyn.WriteQueueIni("DownloadQueue", "DownQueue", nUDMaxCount.Value.ToString());
                downQueueSyn.WriteQueueIni("DownloadFinishedSyn", "SynOrNo", chkAutoSyn.Checked.ToString());
                downQueueSyn = null;
            }
            catch (Exception)
            {
            }
        }
        private void panel4_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                ControlPaint.DrawBorder(e.Graphics,
                    ((Panel)sender).ClientRectangle,
                      System.Drawing.Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,
                       System.Drawing.Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,
                       System.Drawing.Color.FromArgb(255, 172, 168, 153), 0, ButtonBorderStyle.Solid,
                      System.Drawing.Color.FromArgb(255, 172, 168, 153), 1, ButtonBorderStyle.Solid);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unchecking also clears both radios, so a save made right after that stores
        /// AutoStartOrNoFlag as "first".
        /// </summary>
        private void chkBoxNoTip_CheckedChanged(object sender, EventArgs e)
        {
            if (chkBoxNoTip.Checked)
            {
                label2.Visible = true;
            }
            else if (!chkBoxNoTip.Checked)
            {
                label2.Visible = false;
                radionAutoUpdate.Checked = false;
                radionNoAutoUpdate.Checked = false;
            }
        }

        private void radionAutoUpdate_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void radionNoAutoUpdate_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The new value takes effect only when SetBaseOptionRecord writes it to the ini file.
        /// </summary>
        private void nUDMaxCount_ValueChanged(object sender, EventArgs e)
        {
            
        }
    }
}
