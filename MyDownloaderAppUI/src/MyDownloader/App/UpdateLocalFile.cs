/*
 * Builds the local path a download is saved to, and keeps it from clashing with queued downloads
 * or resolving outside the save root. GetNewLocalFile passes the course URL to SetLocalFile.
 * SetLocalFile takes folder pieces and a file name from NewFileDownloadCreateDir and joins them
 * under the save folder from CommonSetSavePath. It then normalizes separators, tags the name when
 * a download in DownloadManager already uses it, URL-decodes it, and has EnsureInsideFolder
 * confirm that it resolves under that folder.
 */
using System;
using System.IO;
using common;

using System.Windows.Forms;
using System.Web;

using MyDownloader.Core;
using MyDownloader.Extension;
using MyDownloader.Core.UI;
using MyDownloader.Core.Common;
using MyDownloader.App.UI;

namespace MyDownloader.App
{
    public class UpdateLocalFile
    {
        public string GetNewLocalFile(SmartDownModel SmartDownModelFromDown)
        {
            string newFileName = "";

            string oldURL = SmartDownModelFromDown.Course.Url;
            newFileName = SetLocalFile(SmartDownModelFromDown, oldURL);
            return newFileName;
        }

        public string SetLocalFile(SmartDownModel SmartDownModelFromDown, string urlPath)
        {
            string localFile = "";
            NewFileDownloadCreateDir newFileDownloadCreateDir = new NewFileDownloadCreateDir();
            string SavedFolder = newFileDownloadCreateDir.AddAttrDir(
                SmartDownModelFromDown.Node3, SmartDownModelFromDown.Node4,
                SmartDownModelFromDown.Chapters_0, SmartDownModelFromDown.Chapters_1, SmartDownModelFromDown.Chapters_2);

            string subSavedFolder = newFileDownloadCreateDir.AddNodeDir(SmartDownModelFromDown, SavedFolder);

            string fileName = newFileDownloadCreateDir.AddPrefixAndChangeFileName(urlPath, SmartDownModelFromDown.Course.Id, SmartDownModelFromDown.Node2,
                SmartDownModelFromDown.Node4,
                SmartDownModelFromDown.Chapters_0, SmartDownModelFromDown.Chapters_1, SmartDownModelFromDown.Chapters_2);

            CommonSetSavePath curCommonSetSavePath = new CommonSetSavePath();
            String SaveFolder = curCommonSetSavePath.GetSaveFolder();
            // The unmodified save folder is kept as the root that EnsureInsideFolder checks
            // against, before node folders are added to SaveFolder.
            String rootFolder = SaveFolder;

            SaveFolder = newFileDownloadCreateDir.AddToSaveFolder(SaveFolder,
                SmartDownModelFromDown.Node1, SmartDownModelFromDown.Node2, SmartDownModelFromDown.Node3);

            subSavedFolder = newFileDownloadCreateDir.NodeDirChange(SaveFolder, subSavedFolder);

            PathHelper pathHelper = new PathHelper();

            // Pieces join as root, node folder, attribute folder, file name; separators are then
            // unified, e.g. a//b becomes a\\b after the first replace, a\b after the second, and
            // then uses the platform separator.
            localFile = pathHelper.GetWithBackslash(pathHelper.GetWithBackslash(SaveFolder)) + subSavedFolder + SavedFolder + fileName;

            //处理路径分隔符
            localFile = localFile.Replace("/", "\\").Replace("\\\\", "\\").Replace('\\', Path.DirectorySeparatorChar);


            //修改_DOWNLOADING_时
            String localFile_temp = localFile.Replace("_DOWNLOADING_", "");
            // A queued download whose LocalFile contains this path, with or without the
            // _DOWNLOADING_ marker, counts as a clash; only the first clash is handled.
            int DownloadCount = DownloadManager.Instance.Downloads.Count;
            for (int i = 0; i < DownloadCount; i++)
            {
                string localFilePreDown = DownloadManager.Instance.Downloads[i].LocalFile;
                if (localFilePreDown.Contains(localFile_temp) || localFilePreDown.Contains(localFile))
                {
                    // The tag goes before the last _DOWNLOADING_ and keeps the extension: with
                    // edition text v2, lesson_DOWNLOADING_.mp4 becomes
                    // lesson(v2)_DOWNLOADING_.mp4; an empty edition uses the add time instead. The
                    // path must contain the marker and a dot here, or Substring throws.
                    localFile = localFile.Substring(0, localFile.LastIndexOf("_DOWNLOADING_")) + "(" + (SmartDownModelFromDown.Course.Edition.ContentText.Equals("") ? SmartDownModelFromDown.Course.AddTime : SmartDownModelFromDown.Course.Edition.ContentText) + ")_DOWNLOADING_" + localFile.Substring(localFile.LastIndexOf("."));
                    break;
                }
            }


            // UrlDecode turns each plus sign into a space, so paths containing one skip decoding
            // entirely, percent escapes included.
            if (localFile.Contains("+"))
            {
                return EnsureInsideFolder(rootFolder, localFile);
            }
            return EnsureInsideFolder(rootFolder, HttpUtility.UrlDecode(localFile));
        }

        /// <summary>
        /// Resolves both paths and requires the target to start with the root plus a separator,
        /// ignoring case: with root C:\Save, C:\Save\..\x resolves to C:\x and throws, and the
        /// trailing separator keeps C:\Save2\a from passing. An empty root means the current
        /// directory. The path is returned as given, not resolved.
        /// </summary>
        private static string EnsureInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Download path is outside the save folder: " + path);
            }
            return path;
        }
    }
}
