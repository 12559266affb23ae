/*
 * Bundles a string-keyed row, a SearchFileNameLib object and two strings behind plain read-write
 * properties. MachinePaths and SourceIds start as empty strings, not null, while Row and
 * SearchFileNameLibModel stay null until assigned.
 */
using System.Collections.Generic;
using common;


namespace MyDownloader.Extension.PersistedList
{
    public class SearchSmartDown
    {
        private Dictionary<string, string> row;
        public Dictionary<string, string> Row
        {
            get { return row; }
            set { row = value; }
        }
        private SearchFileNameLib searchFileNameLib;
        public SearchFileNameLib SearchFileNameLibModel
        {
            get { return searchFileNameLib; }
            set { searchFileNameLib = value; }
        }
        private string machinePaths="";
        public string MachinePaths
        {
            get { return machinePaths; }
            set { machinePaths = value; }
        }

        private string sourceIds = "";
        public string SourceIds
        {
            get { return sourceIds; }
            set { sourceIds = value; }
        }
    }
}
