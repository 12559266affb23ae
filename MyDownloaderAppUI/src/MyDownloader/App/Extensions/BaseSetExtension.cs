/*
 * Supplies the options page for the basic settings. CreateSettingsView builds a single control,
 * and PersistSettings takes that same array back and has the control record the options.
 */
using System.Windows.Forms;
using MyDownloader.App.UI;
using MyDownloader.Core.Extensions;

namespace MyDownloader.App.Extensions
{
    /// <summary>
    /// 选项中的"基本设置"页
    /// </summary>
    public class BaseSetExtension : IExtension, IUIExtension
    {
        public string Name
        {
            get { return "基本设置"; }
        }

        public IUIExtension UIExtension
        {
            get { return this; }
        }

        public Control[] CreateSettingsView()
        {
            BaseSetUserControl baseSetUserControl = new BaseSetUserControl();
            baseSetUserControl.Text = "基本设置";
            return new Control[] { baseSetUserControl };
        }

        /// <summary>
        /// Casts element 0, so the array passed in must be the one that CreateSettingsView
        /// returned.
        /// </summary>
        public void PersistSettings(Control[] settingsView)
        {
            ((BaseSetUserControl)settingsView[0]).SetBaseOptionRecord();
        }

        public void LostFocusSettings(Control[] settingsView)
        {
        }
    }
}
