/*
 * Reads the download save folder from the application Settings and stores it there, with a
 * fallback under the user's Personal folder.
 */
using System;
using System.IO;
using MyDownloader.App;

namespace MyDownloader.Core.UI
{
    /// <summary>
    /// 下载文件的保存目录（"默认路径"页设置），以分隔符结尾
    /// </summary>
    public class CommonSetSavePath
    {
        public string GetSaveFolder()
        {
            string folder = Settings.Default.SaveFolder;
            // An empty setting falls back to a MyDownloader folder under Personal; the separator
            // is appended afterwards so callers can add a file name directly.
            if (folder.Equals(""))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MyDownloader");
            }
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder += Path.DirectorySeparatorChar;
            }
            return folder;
        }

        public void SetSaveFolder(string folder)
        {
            Settings.Default.SaveFolder = folder;
            Settings.Default.Save();
        }
    }
}
