using System;
using System.Drawing;
using System.Windows.Forms;

namespace BBKEDUSoftApp
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public partial class SoftMainForm : Form
    {
        public SoftMainForm()
        {
            this.Text = "课程资源下载";
            this.ClientSize = new Size(1000, 680);
            this.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
