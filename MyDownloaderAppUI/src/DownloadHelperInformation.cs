/*
 * Holds one machine-and-disk entry: the machine and disk names, a string-keyed dictionary of
 * SmartDownModel items, a stored count and a flag, all as plain get/set properties. The two name
 * getters turn a null field into an empty string and keep it, so a null assigned through a setter
 * reads back as "".
 */
using System.Collections.Generic;
using common;

namespace MyDownloader.App.UI
{
    public class DownloadHelperInformation
    {
        //机器名
        private string machineName;
        public string MachineName
        {
            get
            {
                // The empty string is stored, not just returned, so later reads skip this check.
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

        //机器磁盘名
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

        /// <summary>
        /// The dictionary exists from construction, but the setter accepts null and no getter
        /// replaces it, unlike the name properties.
        /// </summary>
        private Dictionary<string, SmartDownModel> downloadHelpDictionary = new Dictionary<string, SmartDownModel>() ;

        public Dictionary<string, SmartDownModel> DownloadHelpDictionary
        {
            get
            {
                return downloadHelpDictionary;
            }
            set
            {
                downloadHelpDictionary = value;
            }
        }

        /// <summary>
        /// This count is stored on its own; nothing in this class updates it when
        /// DownloadHelpDictionary changes, so it only matches the dictionary if callers keep it in
        /// step.
        /// </summary>
        private int downloadHelpDictionaryCount;

        public int DownloadHelpDictionaryCount
        {
            get
            {
                return downloadHelpDictionaryCount;
            }
            set
            {
                downloadHelpDictionaryCount = value;
            }
        }

        /// <summary>
        /// 磁盘已经不在
        /// </summary>
        private bool isDiskUninstall;
        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        public bool IsDiskUninstall
        {
            get
            {
                return isDiskUninstall;
            }
            set
            {
                isDiskUninstall = value;
            }
        }
    }
}
