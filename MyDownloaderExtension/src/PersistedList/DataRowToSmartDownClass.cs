/*
 * Holds one DownloadItem and one DepressionNode together through two plain read-write properties.
 * Neither value is checked, so each stays null until a caller assigns it.
 */
using GARRANIXDepressLibrary;
using static MyDownloader.Extension.PersistedList.PersistedListExtension;

namespace MyDownloader.Extension.PersistedList
{
    public class DataRowToSmartDownClass
    {
        private DownloadItem downloadItemModel;
        public DownloadItem DownloadItemModel
        {
            get { return downloadItemModel; }
            set { downloadItemModel = value; }
        }
        private DepressionNode depressionNodeModel;
        public DepressionNode DepressionNodeModel
        {
            get { return depressionNodeModel; }
            set { depressionNodeModel = value; }
        }
    }
}
