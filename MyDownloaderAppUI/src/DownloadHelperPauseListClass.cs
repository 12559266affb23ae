/*
 * Holds one SmartDownModel list with the machine and disk names it is tied to. Each getter
 * replaces a null backing field with a new empty list or an empty string and stores it, so even a
 * null set through a setter reads back as empty and callers can add to DownList at once.
 */
using System.Collections.Generic;
using common;

namespace MyDownloader.App.UI
{
    public class DownloadHelperPauseListClass
    {
        private List<SmartDownModel> downList;
        public List<SmartDownModel> DownList
        {
            get
            {
                // Storing the new list means later reads return this same instance.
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
    }
}
