using System.Drawing;
using System.Windows.Forms;

namespace MyDownloader.Extension.Protocols
{
    public class ProxyUserControl : UserControl
    {
        private IHttpFtpProtocolParameters parameters;
        private CheckBox chkUseProxy = new CheckBox();
        private TextBox txtAddress = new TextBox();
        private NumericUpDown nudPort = new NumericUpDown();
        private CheckBox chkByPassOnLocal = new CheckBox();
        private TextBox txtUserName = new TextBox();
        private TextBox txtPassword = new TextBox();
        private TextBox txtDomain = new TextBox();

        public ProxyUserControl(IHttpFtpProtocolParameters parameters)
        {
            this.parameters = parameters;
            this.Text = "代理";
            this.AddRow("常用 -- 代理", null, 6);
            this.chkUseProxy.Text = "使用代理服务器";
            this.chkUseProxy.AutoSize = true;
            this.AddRow("", this.chkUseProxy, 34);
            this.AddRow("地址：", this.txtAddress, 62);
            this.nudPort.Maximum = 65535;
            this.AddRow("端口：", this.nudPort, 90);
            this.AddRow("用户名：", this.txtUserName, 118);
            this.txtPassword.PasswordChar = '*';
            this.AddRow("密码：", this.txtPassword, 146);
            this.AddRow("域：", this.txtDomain, 174);
            this.chkByPassOnLocal.Text = "本地地址不使用代理";
            this.chkByPassOnLocal.AutoSize = true;
            this.AddRow("", this.chkByPassOnLocal, 202);

            this.chkUseProxy.Checked = parameters.UseProxy;
            this.txtAddress.Text = parameters.ProxyAddress;
            this.nudPort.Value = parameters.ProxyPort;
            this.chkByPassOnLocal.Checked = parameters.ProxyByPassOnLocal;
            this.txtUserName.Text = parameters.ProxyUserName;
            this.txtPassword.Text = parameters.ProxyPassword;
            this.txtDomain.Text = parameters.ProxyDomain;
        }

        private void AddRow(string caption, Control control, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            label.Location = new Point(11, top + 3);
            this.Controls.Add(label);
            if (control != null)
            {
                control.Location = new Point(caption.Equals("") ? 13 : 80, top);
                this.Controls.Add(control);
            }
        }

        public void SaveParameters()
        {
            this.parameters.UseProxy = this.chkUseProxy.Checked;
            this.parameters.ProxyAddress = this.txtAddress.Text;
            this.parameters.ProxyPort = (int)this.nudPort.Value;
            this.parameters.ProxyByPassOnLocal = this.chkByPassOnLocal.Checked;
            this.parameters.ProxyUserName = this.txtUserName.Text;
            this.parameters.ProxyPassword = this.txtPassword.Text;
            this.parameters.ProxyDomain = this.txtDomain.Text;
        }
    }
}
