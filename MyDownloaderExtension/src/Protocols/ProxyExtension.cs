using System.Windows.Forms;
using MyDownloader.Core.Extensions;

namespace MyDownloader.Extension.Protocols
{
    /// <summary>
    /// 选项中的"代理"页：HTTP 下载所用的代理服务器
    /// </summary>
    public class ProxyExtension : IExtension, IUIExtension
    {
        public string Name
        {
            get { return "代理"; }
        }

        public IUIExtension UIExtension
        {
            get { return this; }
        }

        public Control[] CreateSettingsView()
        {
            return new Control[] { new ProxyUserControl(new HttpFtpProtocolParametersSettingsProxy()) };
        }

        public void PersistSettings(Control[] settingsView)
        {
            ((ProxyUserControl)settingsView[0]).SaveParameters();
            global::MyDownloader.App.Settings.Default.Save();
        }

        public void LostFocusSettings(Control[] settingsView)
        {
        }
    }
}
