/*
 * Finds downloads whose local file has gone missing and tries to find them again by swapping the
 * first three characters of the path for another drive root. It also unpacks finished downloads
 * through GARRANIXDepressLibrary. CheckDepressQuick and CheckDepress start a background thread,
 * while depressBeforeSyn and the public ChangeHardDiskLetter run inline, and all of them walk the
 * shared DownloadManager.Instance.Downloads list. A new location is looked up before unpacking, so
 * the unpack step sees the updated LocalFile. CheckDepressAction does the unpacking, and the
 * downloaders it handles are collected and written back in one call to
 * PersistedListSaveClass.AddUpdateDownloadListItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyDownloader.Core;

namespace MyDownloader.App.UI
{
    public class CheckDepressQuickClass
    {
        public List<string> depressList = new List<string>();
        /// <summary>
        /// Replaced with DownloadGlobalStaticClass.diskLetterList each time the private
        /// ChangeHardDiskLetter runs, so a value set here beforehand does not last.
        /// </summary>
        public List<string> diskLetterList = new List<string>();
        public CheckDepressQuickClass()
        {
        }
        /// <summary>
        /// 解压过程中，尽快进行解压
        /// </summary>
        /// <param name="sourceId"></param>
        public void CheckDepressQuick(List<string> sourceIdList)
        {
            // An empty list starts no thread. The worker receives this same list object and
            // removes ids from it as it handles them, so the caller's list shrinks while the
            // thread runs.
            if (sourceIdList.Count > 0)
            {
                System.Threading.Thread thread = new System.Threading.Thread(CheckDepressQuickThread);//创建线程
                thread.Start(sourceIdList);//启动线程
            }
        }
        /// <summary>
        /// For each download it checks the requested ids. A matching download with a missing file
        /// is moved to a new path first. If it is also finished, it is unpacked, its id is removed
        /// and the download is queued for saving.
        /// </summary>
        private void CheckDepressQuickThread(object o)
        {
            bool isNeedSave = false;
            List<Downloader> saveDlList = new List<Downloader>();//解压完毕，需要更新下载队列文件
            try
            {
                List<string> sourceIdList = (List<string>)o;
                for (int i = 0; i < DownloadManager.Instance.Downloads.Count; i++)
                {
                    Downloader dl = DownloadManager.Instance.Downloads[i];
                    for (int n = 0; n < sourceIdList.Count; n++)
                    {
                        // The new path is looked up before the finished check, so a moved file
                        // already has its new LocalFile when it is unpacked. If no drive holds the
                        // file, LocalFile stays unchanged.
                        if (sourceIdList[n].Equals(dl.SourceId) && !System.IO.File.Exists(dl.LocalFile.ToString()))
                        {
                            string newDirectory = ChangeHardDiskLetter(dl.LocalFile.ToString());
                            if (!newDirectory.Equals(""))
                            {
                                dl.LocalFile = newDirectory;
                            }
                        }
                        // Finished means IsFinished equals the string "1" and Progress is at least
                        // 100; both must hold.
                        if (sourceIdList[n].Equals(dl.SourceId) && dl.IsFinished == "1" && dl.Progress >= 100)
                        {
                            this.CheckDepressAction(dl);
                            // Removing the id means each id unpacks at most one download. The
                            // break right after leaves the inner loop, so the shifted indexes are
                            // not visited again.
                            sourceIdList.RemoveAt(n);
                            isNeedSave = true;
                            saveDlList.Add(dl);
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception ends the scan early, but the downloads collected so far are still
                // saved below.
                ex.ToString();
            }
            if (isNeedSave && saveDlList.Count > 0)
            {
                PersistedListSaveClass pd = new PersistedListSaveClass();
                pd.AddUpdateDownloadListItem(saveDlList);
            }
        }

        /// <summary>
        /// 解压过程中，进行同步时再做解压inform 专用
        /// </summary>
        /// <returns></returns>
        public bool depressBeforeSyn(string idOrUrl, bool isId)
        {
            // Matches a download by SourceId when isId is true, or else by comparing idOrUrl with
            // URLDESOperClass.EncryptString of the download URL, so a URL must be passed in that
            // encrypted form. Returns true when no exception occurs, even if nothing matched. Any
            // exception returns false and nothing is saved.
            try
            {
                bool isNeedSave = false;
                List<Downloader> saveDlList = new List<Downloader>();//解压完毕，需要更新下载队列文件
                for (int i = 0; i < DownloadManager.Instance.Downloads.Count; i++)
                {
                    Downloader dl = DownloadManager.Instance.Downloads[i];
                    common.URLDESOperClass desAction = new common.URLDESOperClass();
                    if (((isId && idOrUrl.Equals(dl.SourceId)) || (!isId && idOrUrl.Equals(desAction.EncryptString(dl.ResourceLocation.URL)))) && !System.IO.File.Exists(dl.LocalFile.ToString()))
                    {
                        string newDirectory = ChangeHardDiskLetter(dl.LocalFile.ToString());
                        if (!newDirectory.Equals(""))
                        {
                            dl.LocalFile = newDirectory;
                        }
                    }
                    if (((isId && idOrUrl.Equals(dl.SourceId)) || (!isId && idOrUrl.Equals(desAction.EncryptString(dl.ResourceLocation.URL)))) && dl.IsFinished == "1" && dl.Progress >= 100)
                    {
                        this.CheckDepressAction(dl);
                        isNeedSave = true;
                        saveDlList.Add(dl);
                        // Stops at the first finished match, so at most one download is unpacked
                        // and saved per call.
                        break;
                    }
                }
                if (isNeedSave && saveDlList.Count > 0)
                {
                    PersistedListSaveClass pd = new PersistedListSaveClass();
                    pd.AddUpdateDownloadListItem(saveDlList);
                }
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 解压过程中，检测硬盘是否改变，根据情况进行解压更新
        /// </summary>
        /// <param name="sourceId"></param>
        public void CheckDepress(List<string> sourceIdList)
        {
            // As in CheckDepressQuick, an empty list starts no thread, and the worker receives the
            // list object itself.
            if (sourceIdList.Count > 0)
            {
                System.Threading.Thread thread = new System.Threading.Thread(CheckDepressThread);//创建线程
                thread.Start(sourceIdList);//启动线程
            }
        }
        private void CheckDepressThread(object o)
        {
            List<string> sourceIdList = (List<string>)o;
            List<Downloader> saveDlList = new List<Downloader>();//解压改变盘符磁盘的过程文件
            bool isNeedSave = false;
            // Scans the whole download list. A finished download (IsFinished "1", Progress at
            // least 100) whose file is missing gets a new path looked up.
            for (int i = 0; i < DownloadManager.Instance.Downloads.Count; i++)
            {
                Downloader dl = DownloadManager.Instance.Downloads[i];
                if (dl.IsFinished == "1" && dl.Progress >= 100 && !System.IO.File.Exists(dl.LocalFile.ToString()))
                {
                    string newLocalFile = ChangeHardDiskLetter(dl.LocalFile.ToString());
                    // Unpacking and saving happen only when a new location was found. A finished
                    // download whose file still exists is not touched here.
                    if (!newLocalFile.Equals(""))
                    {
                        dl.LocalFile = newLocalFile;
                        CheckDepressAction(dl);
                        saveDlList.Add(dl);
                        isNeedSave = true;
                    }
                }
            }
            if (isNeedSave && saveDlList.Count > 0)
            {
                PersistedListSaveClass pd = new PersistedListSaveClass();
                pd.AddUpdateDownloadListItem(saveDlList);
            }
        }
        /// <summary>
        /// 检测源文件的解压条件，并进行解压
        /// </summary>
        /// <param name="dl"></param>
        private void CheckDepressAction(Downloader dl)
        {
            // Unpacking runs only when DownLoadedOpen is the string "0"; any other value returns
            // without doing anything.
            if (dl.DownLoadedOpen.Equals("0"))
            {
                // Copies the download's descriptive fields into a SmartDownModel, which is passed
                // to the unpacker together with the file.
                common.SmartDownModel pattern = new common.SmartDownModel();
                pattern.Course = new common.Course();
                pattern.Node1 = dl.NodeMachine;
                pattern.Node2 = dl.NodeFunction;
                pattern.Course.FileName = dl.FileName;
                pattern.Course.FileSize = dl.SmartFileSize;
                pattern.Course.Id = dl.SourceId;
                pattern.Course.ExtName = dl.Extendname;
                pattern.Course.School = dl.School;
                pattern.Course.TeacherName = dl.Teacher;
                pattern.Course.ISBN = dl.ISBN;
                pattern.Course.Pic = dl.PicPath;
                pattern.MachinePath = dl.MachinePath;
                pattern.Course.Content = new common.CourseContent();
                pattern.Course.Content.ContentText = dl.FileInformation;
                pattern.Course.Edition = new common.CourseContent();
                pattern.Course.Edition.ContentText = dl.Edtion;
                pattern.Course.AddTime = dl.FileNetUpdateTime;
                pattern.Course.Url = dl.ResourceLocation.URL;
                string node1 = "";
                string node2 = "";
                if (pattern != null)
                {
                    node1 = (pattern.Node1 == null ? "" : pattern.Node1.ToString());
                    node2 = (pattern.Node2 == null ? "" : pattern.Node2.ToString());
                }
                // The machine type list is looked up by the two node values, with null nodes
                // turned into empty strings. A null result skips unpacking.
                common.MachineExtNamePath paths = new common.MachineExtNamePath();
                List<common.MachineType> mulPath = paths.LoadSavedList(node1, node2);
                paths = null;
                // Exceptions from reading the list or from unpacking are swallowed, so the callers
                // still queue the download for saving after a failed unpack.
                try
                {
                    if (mulPath != null)
                    {
                        List<string> extNameList = new List<string>();
                        // Collects each ExtName under every machine type's module lists once, in
                        // first-seen order; for example, modules with ".a", ".b", ".a" give [".a",
                        // ".b"].
                        for (int j = 0; j < mulPath.Count; j++)
                        {
                            for (int p = 0; p < mulPath[j].MachineTypeList.Count; p++)
                            {
                                for (int q = 0; q < mulPath[j].MachineTypeList[p].ModileList.Count; q++)
                                {
                                    string depresstxt = mulPath[j].MachineTypeList[p].ModileList[q].ExtName;
                                    if (!extNameList.Contains(depresstxt))
                                    {
                                        extNameList.Add(depresstxt);
                                    }
                                }
                            }
                        }
                        if (pattern != null)
                        {
                            GARRANIXDepressLibrary.DepressInterface.Depress(dl.LocalFile.ToString(), extNameList, pattern, dl.MachineIds, dl.MachinePath, "", "");
                        }
                        extNameList = null;
                    }
                }
                catch (System.Exception ex)
                {
                }
                mulPath = null;
            }
        }
        /// <summary>
        /// 取得下载文件的新的路径
        /// </summary>
        /// <returns></returns>
        private string ChangeHardDiskLetter(string fileDirectoryName)
        {
            // Returns the first existing path built by swapping drive roots. It returns "" when
            // the input is empty, shorter than three characters, or when no candidate exists.
            if (fileDirectoryName.Equals(""))
            {
                return "";
            }
            diskLetterList = MyDownloader.DownService.DownloadGlobalStaticClass.diskLetterList;
            string newDirectoryName = fileDirectoryName;
            // Each pass takes the first three characters of the current, already rewritten path
            // and replaces every occurrence of them with the first three characters of the next
            // entry. For example, "D:\a\f.zip" with entries "E:\" and "F:\" tries "E:\a\f.zip",
            // then "F:\a\f.zip". An entry shorter than three characters makes Substring throw.
            for (int n = 0; n < diskLetterList.Count; n++)
            {
                if (newDirectoryName.Length >= 3)
                {
                    string strold = newDirectoryName.Substring(0, 3);
                    string strnew = diskLetterList[n].Substring(0, 3);
                    newDirectoryName = newDirectoryName.Replace(strold, strnew);
                    if (System.IO.File.Exists(newDirectoryName))
                    {
                        return newDirectoryName;
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Unlike the private overload, every candidate here is built from the original path and
        /// the caller's diskList, and nothing is saved to disk. For "D:\x\f.rar" with diskList
        /// "E:\" and "G:\", it tries "E:\x\f.rar", then "G:\x\f.rar", and keeps the first that
        /// exists.
        /// </summary>
        public void ChangeHardDiskLetter(List<string> sourceIdList, List<string> diskList)
        {
            for (int i = 0; i < DownloadManager.Instance.Downloads.Count; i++)
            {
                Downloader dl = DownloadManager.Instance.Downloads[i];
                for (int n = 0; n < sourceIdList.Count; n++)
                {
                    if (sourceIdList[n].Equals(dl.SourceId) && !System.IO.File.Exists(dl.LocalFile.ToString()))
                    {
                        string newDirectory = dl.LocalFile.ToString();
                        string strold = newDirectory.Substring(0, 3);
                        for (int j = 0; j < diskList.Count; j++)
                        {
                            string strnew = diskList[j].Substring(0, 3);
                            newDirectory = dl.LocalFile.ToString().Replace(strold, strnew);
                            if (System.IO.File.Exists(newDirectory))
                            {
                                DownloadManager.Instance.Downloads[i].LocalFile = newDirectory;
                                break;
                            }
                        }
                        // The id is removed whether or not a drive matched, so each id is handled
                        // once per call and the caller's list shrinks.
                        sourceIdList.RemoveAt(n);
                        break;
                    }
                }
            }
        }
    }
}
