/*
 * Holds the inputs for a new-download dialog: the URL, a SmartDownModel, a modal flag and a
 * Rubbish string, all as plain get/set properties with no validation.
 */
using common;

namespace MyDownloader.App.UI
{
   public class NewFileDownloadClass
    {
        #region 新的dialog 下载属性
        private string newDownLoadUrl;  //url
        private SmartDownModel newDownLoadSmartDownModel; //是否下载model
        private bool modal;
        public bool Modal
        {
            get { return modal; }
            set { modal = value; }
        }
        public string NewDownLoadUrl
        {
            get { return newDownLoadUrl; }
            set { newDownLoadUrl = value; }
        }
        public SmartDownModel NewDownLoadSmartDownModel
        {
            get { return newDownLoadSmartDownModel; }
            set { newDownLoadSmartDownModel = value; }
        }
        private string rubbish;

        public string Rubbish
        {
            get { return rubbish; }
            set { rubbish = value; }
        }
        #endregion
    }
}
