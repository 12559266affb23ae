/*
 * Gives the UI one place to save, update, remove and back up download records through
 * PersistedListExtension. The work is done by creating a new PersistedListExtension(0), making one
 * call on it and swallowing any exception; only the close-time save and backup log theirs through
 * Trace.TraceError. Several variants hand that work to a new Thread and return at once, so the
 * caller gets no result, no error and no ordering between two such saves. Removal lists raised by
 * an extension are re-raised through this class's PipeDownloaderRemoved event.
 */
using System;
using MyDownloader.Core;
using System.Collections.Generic;
using MyDownloader.Extension;
using MyDownloader.Extension.PersistedList;
using common;
using System.Windows.Forms;
using System.Threading;
using System.Xml;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// PersistedList
    /// </summary>
    public class PersistedListSaveClass
    {
        public PersistedListSaveClass()
        {
        }
        /// <summary>
        /// 删除相关任务时，删除此次监听事件
        /// </summary>
        public event EventHandler<PersistedPipeEventArgs> PipeDownloaderRemoved;

        #region 保存数据到AccessDB数据库

        /// <summary>
        /// 定时保存数据到AccessDB数据库
        /// </summary>
        public void persistedListSave()
        {
            // A fresh extension object is made for each call; this class keeps no persistence
            // state of its own between calls.
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                persistedList.PersistListSaves();
            }catch(Exception){}                      
        }

        /// <summary>
        /// 关闭应用程序时，保存数据到AccessDB数据库
        /// </summary>
        public void PersistListSavesForCloseSoft()
        {
            // Both steps use one extension instance, and the save always runs before the backup.
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                persistedList.PersistListSavesForCloseSoft();
            }
            catch (Exception ex) { System.Diagnostics.Trace.TraceError(ex.ToString()); }
            // The backup runs even if the save threw.
            try
            {
                persistedList.BackupAccessDB();
            }
            catch (Exception ex) { System.Diagnostics.Trace.TraceError(ex.ToString()); }
        }

        /// <summary>
        /// 从AccessDB数据库移除数据
        /// </summary>
        /// <param name="localFile"></param>
        public void RemoveDownloadItem(string localFile)
        {
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                persistedList.RemoveDownloadItemForEDBC(localFile);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns as soon as the thread starts. The delegate captures the caller's list itself, so
        /// changes the caller makes to it afterwards can be seen by the worker. Threads made with
        /// new Thread are foreground, so a pending removal keeps the process alive until it ends.
        /// </summary>
        public void RemoveDownloadItem(List<string> localFileList)
        {
            ThreadStart childref = new ThreadStart(delegate { this.RemoveDownloadItemThread(localFileList); });
            Thread childThread = new Thread(childref);
            childThread.Start();
        }

        private void RemoveDownloadItemThread(object o)
        {
            // The as cast gives null for any other argument type; the delegate above always passes
            // a List<string>.
            List<string> list = o as List<string>;
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                persistedList.RemoveDownloadItemListForEDBC(list);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 保存数据到AccessDB数据库
        /// </summary>
        /// <param name="d"></param>
        public void AddUpdateDownloadItem(Downloader d)
        {
            // The single-item save runs on its own foreground thread and the caller does not wait
            // for it.
            ThreadStart childref = new ThreadStart(delegate { this.AddUpdateDownloadItemThread(d); });
            Thread childThread = new Thread(childref);
            childThread.Start();
        }

        /// <summary>
        /// 批量保存数据到AccessDB数据库
        /// </summary>
        /// <param name="dList"></param>
        public void AddUpdateDownloadListItem(List<Downloader> dList)
        {
            // Runs on the caller's thread and returns only after the extension call ends, unlike
            // AddUpdateDownloadItemList, which makes the same call on a new thread.
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                persistedList.AddUpdateDownloadItemForEDBCList(dList);
            }
            catch (Exception) { }
        }

        public void AddUpdateDownloadItemThread(object o)
        {
            Downloader d = o as Downloader;
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                persistedList.AddUpdateDownloadItemForEDBC(d);
            }
            catch (Exception) { }
        }

        public void AddUpdateDownloadItemList(List<Downloader> dList)
        {
            // Same extension call as AddUpdateDownloadListItem, but started on a new thread so the
            // caller returns at once.
            ThreadStart childref = new ThreadStart(delegate { this.AddUpdateDownloadItemListThread(dList); });
            Thread childThread = new Thread(childref);
            childThread.Start();
        }

        private void AddUpdateDownloadItemListThread(object o)
        {
            List<Downloader> list = o as List<Downloader>;
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                persistedList.AddUpdateDownloadItemForEDBCList(list);
            }
            catch (Exception) { }
        }

        /// <summary>
        ///  继续下载、暂停转移垃圾箱
        /// </summary>
        /// <param name="dList"></param>
        public void AddUpdateDownloadItemListForResumeRemoveToRub(List<Downloader> dList)
        {
            // Started on its own thread like the other list saves; the caller gets no signal when
            // it finishes.
            ThreadStart childref = new ThreadStart(delegate { this.AddUpdateDownloadItemListForResumeRemoveToRubThread(dList); });
            Thread childThread = new Thread(childref);
            childThread.Start();
        }

        private void AddUpdateDownloadItemListForResumeRemoveToRubThread(object o)
        {
            List<Downloader> dList = o as List<Downloader>;
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                persistedList.AddUpdateDownloadItemForEDBCListForResumeRemoveToRub(dList);
            }
            catch (Exception) { }
        }

        #endregion

        #region 从Access数据库加载数据

        public void LoadPersisteObjectsFromPipe(string pipeFilePath)
        {
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                // Subscribing here routes any removal list this extension raises through
                // p_PipeDownloaderRemoved to this class's own event.
                persistedList.PipeDownloaderRemoved += new System.EventHandler<PersistedPipeEventArgs>(p_PipeDownloaderRemoved);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 删除相关任务时，删除此次监听事件
        /// </summary>
        private void p_PipeDownloaderRemoved(object sender, PersistedPipeEventArgs e)
        {
            // Only the list is passed on; subscribers see this object, not the extension, as the
            // sender.
            OnPipeDownloaderRemoved(e.DownLoaderList);
        }
        #endregion

        #region 更新访问数据库

        /// <summary>
        /// 批量更新记录
        /// </summary>
        /// <param name="downloaderUpdateList"></param>
        public void UpdateDownloadItemList(List<Downloader> downloaderUpdateList)
        {
            // Synchronous; the caller waits for the update, and errors are swallowed.
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                persistedList.UpdateDownloadItemListForEDBC(downloaderUpdateList);
            }
            catch (Exception) { }
        }

        public void UpdateDownloadItemListThread(List<Downloader> downloaderUpdateList)
        {
            // The cast to object is what selects UpdateDownloadItemList(Object); without it the
            // List<Downloader> overload would be chosen, which makes the same extension call.
            ThreadStart childref = new ThreadStart(delegate { this.UpdateDownloadItemList((object)downloaderUpdateList); });
            Thread childThread = new Thread(childref);
            childThread.Start();
        }


        public void UpdateDownloadItemList(Object o)
        {
            // A non-list argument arrives here as null and is passed on as such.
            List<Downloader> downloaderUpdateList = o as List<Downloader>;
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                persistedList.UpdateDownloadItemListForEDBC(downloaderUpdateList);
            }
            catch (Exception) { }
        }

        #endregion

        protected void OnPipeDownloaderRemoved(List<Downloader> dList)
        {
            // The event is raised only when something is subscribed.
            if (PipeDownloaderRemoved != null)
            {
                PipeDownloaderRemoved(this, new PersistedPipeEventArgs(dList));
            }
        }

        public void SaveDataFromXMLToAccess(XmlNode downNode)
        {
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                // Synchronous; any failure while saving the XML node is swallowed, so the caller
                // cannot tell whether it was stored.
                persistedList.SaveDataFromXMLToAccess(downNode);
            }
            catch (Exception) { }
        }

        public void UpdateMachineIdsForNewMachine(List<UpdateMachineIds> updateMachineIdsList)
        {
            PersistedListExtension persistedList = new PersistedListExtension(0);
            try
            {
                // Synchronous like the XML import; errors are swallowed.
                persistedList.UpdateMachineIdsForNewMachine(updateMachineIdsList);
            }
            catch (Exception) { }
        }
    }
}
