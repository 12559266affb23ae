/*
 * Groups two SmartDownModel lists, DownList and AllDiskDownList, with the machine and disk names
 * they belong to. Every getter fills a null backing field on first read, with a new empty list or
 * an empty string, and keeps it, so callers can add items or compare names without null checks.
 */
using System.Collections.Generic;
using common;

namespace MyDownloader.App.UI
{
    public class DownloadHelperListClass
    {
        private List<SmartDownModel> downList;
        public List<SmartDownModel> DownList
        {
            get
            {
                // Because the new list is stored before it is returned, items added through
                // DownList go into the kept list rather than a throwaway one.
                if (downList == null)
                {
                    downList = new List<SmartDownModel>();
                }
                return downList;
            }
            set
            {
                downList = value;
            }
        }

        /// <summary>
        /// A separate list; nothing here copies DownList items into it or keeps the two in step.
        /// </summary>
        private List<SmartDownModel> allDiskDownList;
        public List<SmartDownModel> AllDiskDownList
        {
            get
            {
                if (allDiskDownList == null)
                {
                    allDiskDownList = new List<SmartDownModel>();
                }
                return allDiskDownList;
            }
            set
            {
                allDiskDownList = value;
            }
        }


        private string machineName;
        public string MachineName
        {
            get
            {
                if (machineName == null)
                {
                    machineName = "";
                }
                return machineName;
            }
            set
            {
                machineName = value;
            }
        }

        private string machineDiskName;
        public string MachineDiskName
        {
            get
            {
                if (machineDiskName == null)
                {
                    machineDiskName = "";
                }
                return machineDiskName;
            }
            set
            {
                machineDiskName = value;
            }
        }
    }
}
