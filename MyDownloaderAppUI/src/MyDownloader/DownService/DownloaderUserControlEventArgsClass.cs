/*
 * Defines the EventArgs payloads sent with download events: a total-rate text, a data-update tip,
 * a total count, a string-to-string dictionary and a finished SmartDownModel. Each class stores
 * the value given to its constructor and exposes it through a property. Only
 * DownloaderUserControlEventArgs lets that value be replaced afterwards.
 */
using System;
using System.Collections.Generic;
using common;

namespace MyDownloader.DownService
{
    public class DownloadTotalRateEventArgs : EventArgs
    {
        private string totalRate;
        public DownloadTotalRateEventArgs(string totalRate)
        {
            this.totalRate = totalRate;
        }
        public string TotalRate
        {
            get { return totalRate; }
        }
    }
    public class DownloadDataUpdateTipEventArgs : EventArgs
    {
        private string dataUpdateTip;
        public DownloadDataUpdateTipEventArgs(string dataUpdateTip)
        {
            this.dataUpdateTip = dataUpdateTip;
        }
        public string DataUpdateTip
        {
            get { return dataUpdateTip; }
        }
    }
    public class DownloadTotalCountEventArgs : EventArgs
    {
        private int totalCount;
        public DownloadTotalCountEventArgs(int totalCount)
        {
            this.totalCount = totalCount;
        }
        public int TotalCount
        {
            get { return totalCount; }
        }
    }
    public class DownloaderUserControlEventArgs : EventArgs
    {
        private Dictionary<string, string> downloaderUserControlHashtable;
        public DownloaderUserControlEventArgs(Dictionary<string, string> hashtable)
        {
            // Goes through the property setter, so the stored dictionary is the caller's own
            // instance, not a copy; later changes by the caller are visible to handlers.
            this.DownloaderUserControlHashtable = hashtable;
        }
        public Dictionary<string, string> DownloaderUserControlHashtable
        {
            get { return downloaderUserControlHashtable; }
            set { downloaderUserControlHashtable = value; }
        }
        /// <summary>
        /// 已删除文件的Id（字典的键）
        /// </summary>
        public List<string> DeleteFileIdList
        {
            // Builds a new list of the current keys on each call, so changing the returned list
            // does not touch the dictionary. A null dictionary makes this throw
            // NullReferenceException.
            get { return new List<string>(downloaderUserControlHashtable.Keys); }
        }
    }
    /// <summary>
    /// Carries the course whose download has finished, for the download log.
    /// </summary>
    public class UpDownInfoEventArgs : EventArgs
    {
        private SmartDownModel smartdown;
        public UpDownInfoEventArgs(SmartDownModel smartdown)
        {
            this.smartdown = smartdown;
        }
        public SmartDownModel Smartdown
        {
            get { return smartdown; }
        }
    }
}
