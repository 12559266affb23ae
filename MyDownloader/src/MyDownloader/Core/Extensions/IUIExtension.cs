using System.Windows.Forms;

namespace MyDownloader.Core.Extensions
{
    public interface IUIExtension
    {
        /// <summary>
        /// The settings pages; each page's Text is the caption the options dialog files it under.
        /// </summary>
        Control[] CreateSettingsView();

        void PersistSettings(Control[] settingsView);

        void LostFocusSettings(Control[] settingsView);
    }
}
