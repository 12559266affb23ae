/*
 * Adds the save-folder page to the options dialog: it creates one SaveFolderUserControl and writes
 * its folder through CommonSetSavePath when settings are saved.
 */
using System.Windows.Forms;
using MyDownloader.Core.Extensions;

namespace MyDownloader.Core.UI
{
    /// <summary>
    /// 选项中的"默认路径"页：下载文件的保存目录
    /// </summary>
    public class SaveFolderExtension : IExtension, IUIExtension
    {
        public string Name
        {
            get { return "默认路径"; }
        }

        public IUIExtension UIExtension
        {
            get { return this; }
        }

        public Control[] CreateSettingsView()
        {
            return new Control[] { new SaveFolderUserControl() };
        }

        public void PersistSettings(Control[] settingsView)
        {
            // Relies on element 0 being the control from CreateSettingsView; any other control
            // there makes the cast throw.
            new CommonSetSavePath().SetSaveFolder(((SaveFolderUserControl)settingsView[0]).Folder);
        }

        public void LostFocusSettings(Control[] settingsView)
        {
        }
    }
}
