using System.Drawing;
using System.Windows.Forms;
using MyDownloader.Core.Extensions;

namespace MyDownloader.Extension.SpeedLimit
{
    /// <summary>
    /// 选项中的"限速"页
    /// </summary>
    public class SpeedLimitUIExtension : IUIExtension
    {
        private ISpeedLimitParameters parameters;

        public SpeedLimitUIExtension(ISpeedLimitParameters parameters)
        {
            this.parameters = parameters;
        }

        public Control[] CreateSettingsView()
        {
            UserControl page = new UserControl();
            page.Text = "限速";
            Label lblTitle = new Label();
            lblTitle.Text = "常用 -- 限速";
            lblTitle.AutoSize = true;
            lblTitle.Location = new Point(11, 6);
            CheckBox chkEnabled = new CheckBox();
            chkEnabled.Text = "限制下载速度";
            chkEnabled.AutoSize = true;
            chkEnabled.Location = new Point(13, 40);
            chkEnabled.Checked = this.parameters.Enabled;
            Label lblRate = new Label();
            lblRate.Text = "最大速度（KB/秒）：";
            lblRate.AutoSize = true;
            lblRate.Location = new Point(11, 73);
            NumericUpDown nudRate = new NumericUpDown();
            nudRate.Location = new Point(130, 70);
            nudRate.Minimum = 1;
            nudRate.Maximum = 1000000;
            nudRate.Value = (decimal)System.Math.Max(1, this.parameters.MaxRate / 1024);
            page.Controls.AddRange(new Control[] { lblTitle, chkEnabled, lblRate, nudRate });
            return new Control[] { page };
        }

        public void PersistSettings(Control[] settingsView)
        {
            this.parameters.Enabled = ((CheckBox)settingsView[0].Controls[1]).Checked;
            this.parameters.MaxRate = (double)((NumericUpDown)settingsView[0].Controls[3]).Value * 1024;
            global::MyDownloader.App.Settings.Default.Save();
        }

        public void LostFocusSettings(Control[] settingsView)
        {
        }
    }
}
